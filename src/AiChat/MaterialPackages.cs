/*
 * Three static flows move a LectureFolder's media to and from package archives. ImportAsync
 * extracts archive entries whose file names match the folder's downloadable entries into its
 * archive directory. SaveAsync writes the folder into a user-chosen .loads file through WriteZip.
 * DeleteSelected removes downloaded files after a confirmation. File work runs on Task.Run, and
 * each flow reports its outcome in a dialog or notice after awaiting it.
 */
namespace AiChat;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Forms;
using App;
using Dialogs;
using Admissions;
using App.Navigation;

internal class MaterialPackages
{
    public static async Task ImportAsync(LectureFolder source)
    {
        var title = "Upload Succeed";

        // When there is nothing to match, no file dialog opens and the user is told to pick
        // another package.
        var filesArray = source.DownloadableEntries(true);
        if (filesArray.Count == 0)
        {
            ControlFactory.ShowMessageDialog($"Unable to read any media files from package {source.Name},please change some other one.", title, "", null, null);
            return;
        }

        // 要提取的文件名列表
        var allowFiles = new List<string>();
        foreach (var item in filesArray)
        {
            allowFiles.Add(item.LocalFileName());
        }
        var packageFolder = source.ArchiveFilesPath();

        // 文件保存目录
        if (!Directory.Exists(packageFolder))
        {
            // The directory is created before the file dialog, so it exists even if the user
            // cancels.
            Directory.CreateDirectory(packageFolder);
        }

        OpenFileDialog o = new()
        {
            Filter = StringTable.GetPackageFilter()
        };

        if (o.ShowDialog() != DialogResult.OK)
        {
            return;
        }
        
        string _zipFile = o.FileName;

        var result = await Task.Run(() =>
        {
            int end = 0;
            // 使用FileStream读取ZIP文件
            using (FileStream fileStream = new FileStream(_zipFile, FileMode.Open, FileAccess.Read))
            using (ZipArchive archive = new ZipArchive(fileStream, ZipArchiveMode.Read))
            {
                // 遍历压缩包中的所有文件
                foreach (var entry in archive.Entries)
                {
                    // 检查当前文件是否在要提取的文件列表中
                    if (allowFiles.Contains(entry.Name))
                    {
                        // Only the entry's file name is used. Matching entries in different
                        // archive folders therefore land on the same path, and the later one
                        // overwrites the earlier because File.Create truncates.
                        string destinationPath = Path.Combine(packageFolder, entry.Name);

                        // 提取文件
                        using (Stream entryStream = entry.Open())
                        using (FileStream outputStream = File.Create(destinationPath))
                        {
                            entryStream.CopyTo(outputStream);
                            end++;
                        }
                    }
                }
            }
            
            // end counts written entries, so an archive that repeats a name counts it twice. With
            // 2 matches among 5 allowed names, the text reads "extracted 2 of 5 media files".
            if (end == 0)
            {
                return new ParameterBag(false, $"Unable to extract any media files from package {source.Name} ,please change some other one.", null);
            }
            else
            {
                var fileSuffix = end > 1 ? "s" : "";
                var totalCountString = allowFiles.Count;
                
                return new ParameterBag(false, $"We have extracted {end} of {totalCountString} media file{fileSuffix} from package {source.Name}.", null);
            }
        });
        
        // Only the result's text is used, so both branches end in the same kind of dialog.
        ControlFactory.ShowMessageDialog(result.GetText(), title, "", null, null);
    }

    public static async Task SaveAsync(LectureFolder item)
    {
        var filename = item.Name;
        
        SaveFileDialog saveFileDialog = new()
        {
            Filter = StringTable.GetPackageFilter(),
            FileName = filename + StringTable.GetPackageFileSuffix()
        };

        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
            return;
        }

        var newPachageFilename = saveFileDialog.FileName;
        // The suffix is added when it is missing, so a name typed without it still produces a
        // .loads file.
        if (!newPachageFilename.EndsWith(".loads"))
        {
            newPachageFilename = newPachageFilename+".loads";
        }
        
        
        Func<bool> ex = () =>
        {
            try
            {
                // 检查是否已存在压缩文件
                if (File.Exists(newPachageFilename))
                {
                    // Deleting first means OpenOrCreate starts from an empty file. Otherwise a
                    // shorter archive would leave the old file's trailing bytes behind.
                    File.Delete(newPachageFilename);
                }
                using (FileStream zipToOpen = new FileStream(newPachageFilename, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    return item.WriteZip(zipToOpen);
                }
            }
            catch
            {

                // Any exception, from the stream or from WriteZip, becomes false and is reported
                // as the restore-requirement message.
                return false;
            }
        };
        
        var isSuccess =  await Task.Run(ex);

        if (isSuccess)
        {
            NoticeDialog.ShowNotice(StringTable.GetBuildPackageTitle(), item.Name + StringTable.GetPackageCreatedSuffix());
        }
        else
        {
            ControlFactory.ShowMessageDialog("At least one of the media files used in package " + item.Name + " does not meet the restore requirement , please change some other.", StringTable.GetBuildPackageTitle(), "", null, null);    
        }
    }

    public static void DeleteSelected(LectureFolder item)
    {
        var s = "Create Package";
        var result = item.Entries;
        var strings = new List<string>();
        long s1 = 0;
        foreach (var materialPackageItem in result)
        {
            // Only file-kind entries that are not flagged remote-missing are collected, and their
            // FileSize values are summed for the prompt's size estimate.
            if (materialPackageItem.IsFileKind()&&!materialPackageItem.IsRemoteMissing())
            {
                strings.Add(materialPackageItem.ArchivePath());
                s1 += materialPackageItem.File.FileSize;
            }
           
        }


        if (strings.Count == 0)
        {
            ControlFactory.ShowMessageDialog(StringTable.GetNoDownloadedFilesPrefix() + item.Name + " does not meet the restore requirement , please change some other.", s, "", null, null);
            return;
        }
        // Captures the collected paths, so the confirmation callback deletes exactly the files
        // counted in the prompt.
        void deleteFiles()
        {
            foreach (var path in strings)
            {
	            File.Delete(path);
            }
        }
        var count = strings.Count;
        var suffix = count > 1 ? "s" : "";
        var capacityString = TextNormalizer.FormatFileSize(s1);
        
        // Deletion happens only when the Remove button's callback runs, and the finished notice
        // waits for the worker deletion to complete.
        ControlFactory.ShowMessageDialog($"Remove {count} downloaded media file{suffix} from package {item.Name} (about {capacityString}) ?", s, "Remove", async (_)=>
        {
            await Task.Run(deleteFiles);
            NoticeDialog.ShowNotice(StringTable.GetRemoveFinishedTitle(), $"Removed {count} media file{suffix} from package {item.Name} successfully.");
        }, null);
    
    }
}
