/*
 * Static helpers that read a zip archive from the caller's stream with DotNetZip and either
 * extract it all, copy out one entry, or test whether an entry exists. Each disposes the archive
 * object before returning.
 */
using System;
using System.Linq;
using System.IO;
using Ionic.Zip;

namespace System.Helpers
{
    public static class ZipHelper
    {
        public static void Extract(Stream zipStream, string targetPath)
        {
            using (var zip = ZipFile.Read(zipStream))
            {
                zip.ExtractAll(targetPath);
            }
        }

        public static Stream OpenFile(Stream zipStream,string filePath)
        {
            using (var zip = ZipFile.Read(zipStream))
            {
                // Entry names are matched exactly and case-sensitively, so the path must be
                // written as it is stored in the archive.
                var file =zip.FirstOrDefault(x => x.FileName == filePath);
                if (file == null)
                {
                    throw new InvalidOperationException("找不到檔案:" + filePath);
                }

                 // The entry is copied into memory so the returned stream stays readable after the
                 // ZipFile is disposed.
                 var temp = new MemoryStream();
          
                 file.Extract(temp);
                 // Extraction leaves the position at the end, so it is reset for the caller.
                 temp.Position = 0;
                 return temp;
             }
        }

        public static bool HasFile(Stream zipStream, string file)
        {
            using (var zip = ZipFile.Read(zipStream))
            {
                var targetFile = zip.FirstOrDefault(x => x.FileName == file);
                if (targetFile == null)
                {
                    return false;
                }

                return true;
            }
        }


        public static bool HasPath(Stream zipStream, string path)
        {
            using (var zip = ZipFile.Read(zipStream))
            {
                // Only directory entries match here; a file with the same name does not.
                var targetDir = zip.FirstOrDefault(x => x.IsDirectory && x.FileName == path);
                if (targetDir == null)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
