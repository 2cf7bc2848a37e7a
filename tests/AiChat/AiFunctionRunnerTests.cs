/*
 * Drives AiFunctionRunner with model replies built as tool-call lists. ModelReply builds one call
 * per function name, with ids call_0, call_1 and so on, round-trips it through JSON and wraps it
 * in a ChatMessage. Run hands that message's attachments to RunToolCalls and waits for the
 * completion callback's list of answers. The tests check that a known function is answered as a
 * tool message under its call id, and that a call naming no function gets no answer while the
 * other calls are answered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AiChat;
using App;
using Newtonsoft.Json;
using Xunit;

namespace Tests.AiChat
{
    public class AiFunctionRunnerTests
    {
        private static global::Chat.ChatMessage ModelReply(params string[] functionNames)
        {
            // Each call gets the id "call_" plus its index and an empty JSON object as its
            // arguments.
            var calls = new List<Dictionary<string, object>>();
            for (int i = 0; i < functionNames.Length; i++)
            {
                calls.Add(new Dictionary<string, object>
                {
                    [StringTable.twr()] = "call_" + i,
                    [StringTable.ulp()] = "function",
                    [StringTable.uls()] = new Dictionary<string, object>
                    {
                        [StringTable.stx()] = functionNames[i],
                        [StringTable.ult()] = "{}"
                    }
                });
            }
            // The reply is read back from JSON, as it arrives from the server.
            string json = JsonConvert.SerializeObject(new Dictionary<string, object> { [StringTable.vil()] = calls });
            // After the round trip, Newtonsoft gives the nested calls as JSON tokens rather than
            // the dictionaries built above.
            return new global::Chat.ChatMessage(JsonConvert.DeserializeObject<Dictionary<string, object>>(json));
        }

        private static List<global::Chat.ChatMessage> Run(global::Chat.ChatMessage reply)
        {
            // The callback runs on another thread; this lets the test thread block until it
            // delivers its results.
            var done = new TaskCompletionSource<List<global::Chat.ChatMessage>>();
            // The runner's completion comes back on the pool, not on a form context left by another test.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            // Only the result list is kept; the callback's second argument is not used.
            new AiFunctionRunner().RunToolCalls(reply.Attachments(), (results, action) => done.SetResult(results));
            // Fails the test if no callback arrives within ten seconds.
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        [Fact]
        public void A_tool_call_runs_the_named_function_and_its_answer_goes_back_under_the_call_id()
        {
            global::Chat.ChatMessage result = Assert.Single(Run(ModelReply("PracticeInfo")));

            Assert.True(result.IsTool());
            // The answer carries the id of the call it replies to.
            Assert.Equal("call_0", result.Annotation());
            // No licence is stored in a test run, so the function answers with its refusal.
            Assert.False(global::App.Navigation.AppState.IsRegistered);
            Assert.Equal(StringTable.ulv(), result.Name());
        }

        [Fact]
        public void A_call_naming_no_function_gets_no_answer_while_the_others_are_answered()
        {
            List<global::Chat.ChatMessage> results = Run(ModelReply("NoSuchTool", "PracticeInfo"));

            // The unknown first call (call_0) yields nothing, so the one answer is call_1's.
            global::Chat.ChatMessage result = Assert.Single(results);
            Assert.Equal("call_1", result.Annotation());
        }
    }
}
