/*
 * Builds a practice session from the requested chapters and hands it to the UI through UIAction,
 * which AiFunctionRunner.RunToolCalls passes to its onComplete callback. Execute resolves the
 * content package, then the season bank, then one ExamRecord per distinct chapter, built either
 * from the chapter group's own settings or from matched questions. Any missing piece returns a
 * failed ParameterBag before UIAction is set.
 */
using App;
using App.Charts.Axes;
using App.Navigation;
using Admissions;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.take_test of ai_functions_file.json,
    /// Description: Prepares a practice test session from the requested chapters and hands it to the UI.
    /// </summary>
    class TakeTestAIFunction : BaseAIFunction
    {
        public override ParameterBag Execute()
        {
            var user = ParameterData[StringTable.use()].ToString();

            //Extract parameter data appropriately
            var contentName = ParameterData[StringTable.uin()].ToString();
            var season = ParameterData[StringTable.wra()].ToString();

            // Version and the item list are required; a non-numeric version makes Convert.ToInt32
            // throw, which GetResponse reports as its error message.
            var version = Convert.ToInt32(ParameterData[StringTable.umq()]);
            var itemNos = ListConverter.ToTypedList<Dictionary<string, object>>(ParameterData[StringTable.tjx()]);

            ////Extracts the test for serialization, cannot use default chapters
            ///of season, because it might be shuffled.
            List<ExamRecord> testList = new List<ExamRecord>();
            ExamCatalog ao = ExamCatalog.GetShared();
            // With exactly one section the content name is ignored; otherwise the name must match
            // a section or Execute fails.
            ContentPackage sfo = ao.Sections().Count == 1
                ? ao.FirstSection()
                : ao.FindSection(contentName);

            //Get the season based on name.
            if (sfo == null)
            {
                return new ParameterBag(false, StringTable.xlb(), null);
            }

            // An unknown season gives null here.
            ExamSection content = sfo.GetBank(season);
            if (content == null)
            {
                return new ParameterBag(false, StringTable.xkg(), null);
            }
            ////Get tests based on itemNo.
            var itemSfos = new List<string>();

            foreach(var iNo in itemNos)
            {
                var chapNo = iNo[StringTable.umv()].ToString();
                // Only the first entry for each chapter number is used; later entries with the
                // same chapter number are skipped.
                if(!itemSfos.Contains(chapNo))
                {
                    itemSfos.Add(chapNo);
                    // Each entry must carry count, bounds and topic keys, all read without an
                    // existence check.
                    var itemNoTest = Convert.ToInt32(iNo[StringTable.wqz()]);
                    var bounds = iNo[StringTable.xlc()].ToString();
                    var rn = iNo[StringTable.xld()].ToString();
                    var newChap = content.FindGroup(chapNo);
                    if (newChap == null)
                    {
                        return new ParameterBag(false, StringTable.xle()
                            + chapNo,
                            null);
                    }
                    // When bounds equals this StringTable value (ignoring case), the group
                    // returned by FindGroup is itself configured with the count and topic, and its
                    // chosen topics are cleared before the record is built from it.
                    if (bounds.Equals(StringTable.umw(), StringComparison.OrdinalIgnoreCase))
                    {
                        newChap.SetActiveCount(itemNoTest);
                        newChap.SetActiveTopic(rn);
                        newChap.SetChosenTopics(new List<string>());
                        testList.Add(new ExamRecord(newChap, true, true, false, false));
                        continue;
                    }

                    // Otherwise the record is built from the keys of the questions
                    // FindMatchingQuestions returns for this topic and count.
                    var resArr = newChap.FindMatchingQuestions(StringTable.vwj(), rn, itemNoTest, 0)
                        .Select(x => x.Key).ToList();
                    ////Invalid test by itemNos string.
                    if (resArr.Count == 0)
                    {
                        // An empty match fails the whole call and discards the records already
                        // built for earlier chapters.
                        return new ParameterBag(false,
                            StringTable.xlf() + chapNo,
                            null);
                    }

                    testList.Add(new ExamRecord(chapNo, content.IsReadOnly, resArr));
                }
            }

            // Reached only when the item list is empty, since each new chapter either adds a
            // record or returns.
            if (testList.Count == 0)
            {
                return new ParameterBag(false, StringTable.xlg(), null);
            }

            PracticeSession session =
                new PracticeSession(testList, version,
                ContentPackage.EXAM_MODES.Practice.ToString().ToUpper(), sfo.ContentName);

            // UIAction is set only on this success path; RunToolCalls keeps the last non-null
            // UIAction across all calls and passes it to onComplete.
            UIAction = new ExamSessionPresenter(session);

            return new ParameterBag(true, StringTable.xlh(),
                null);
        }

        public override string GetBusyMessage()
        {
            return StringTable.xli();
        }
    }
}
