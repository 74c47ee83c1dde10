/*
 * Resolves, creates, reads and writes files under one data directory, taken from the DataDirectory
 * app setting or defaulting to ~/App_Data. The static constructor maps that directory to a
 * physical path once. Every path helper goes through GetDirectory, which creates the target folder
 * if it is missing, so even lookups such as GetPath, Exists and ReadTxtFile can create directories
 * as a side effect. The save methods log IO failures and return false instead of throwing, while
 * blank arguments throw before any IO. Temp files go under a Temp subfolder, named with a minute
 * timestamp and a GUID.
 */
using System.Configuration;
using System.IO;
using System.Linq.Expressions;

using Common.Logging;

namespace System
{
    public static class FileHelper
    {
        public static ILog logger = LogManager.GetCurrentClassLogger();

        public static string DataDirectory { get; private set; }

        static FileHelper()
        {
            string appDir = ConfigurationManager.AppSettings["DataDirectory"];
            if (string.IsNullOrWhiteSpace(appDir))
            {
                appDir = "~/App_Data";
            }

            // Computed once per process, so changing the setting later has no effect on the paths
            // built here.
            DataDirectory = PathHelper.MapPath(appDir);
        }

        /// <summary>
        /// 獲得檔案所在路徑
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetPath(string fileName)
        {
            // Passes an empty string rather than null. GetDirectory then combines it with
            // DataDirectory, and Path.Combine returns DataDirectory unchanged.
            return GetPath(string.Empty, fileName);
        }

        /// <summary>
        /// 獲得檔案所在路徑
        /// </summary>
        /// <param name="subDir"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetPath(string subDir, string fileName)
        {
            var dir = GetDirectory(subDir);

            // If fileName is already rooted, Path.Combine returns it as is and DataDirectory plays
            // no part. SaveToTemp depends on this behaviour.
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// 建立檔案並回傳檔案串流
        /// </summary>
        /// <param name="subDir"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Stream CreateFile(string subDir, string fileName)
        {
            var path = GetPath(subDir, fileName);

            // File.Create overwrites an existing file. The caller owns the returned stream and
            // must dispose it.
            return File.Create(path);
        }

        /// <summary>
        /// 開啟檔案
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Stream OpenFile(string fileName)
        {
            // Opens read-only. A missing file throws FileNotFoundException rather than returning
            // null.
            return File.Open(GetPath(fileName), FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// 開啟檔案
        /// </summary>
        /// <param name="subDir"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Stream OpenFile(string subDir, string fileName)
        {
            return File.Open(GetPath(subDir, fileName), FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// 將文字存為檔案
        /// </summary>
        /// <param name="subDir"></param>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static bool SaveFile(string subDir, string fileName, string content)
        {
            // Whitespace-only content is rejected as well, so this overload cannot write an empty
            // file.
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(content))
            {
                throw new Exception("檔案路徑與欄位不得為空");
            }

            try
            {
                var path = GetPath(subDir, fileName);
                // Overwrites any existing file and writes UTF-8 without a byte order mark.
                File.WriteAllText(path, content);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("SaveFileError", ex);
            }

            return false;
        }

        /// <summary>
        /// 將串流存為檔案
        /// </summary>
        /// <returns></returns>
        public static bool SaveFile(string subDir, string fileName, Stream stream)
        {
            return SaveFileInternal(GetPath(subDir, fileName), stream);
        }

        /// <summary>
        /// 將串流存為檔案
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static bool SaveFile(string fileName, Stream stream)
        {
            return SaveFileInternal(GetPath(fileName), stream);
        }

        public static bool SaveFileInternal(string filePath, Stream stream)
        {
            if (string.IsNullOrWhiteSpace(filePath) || stream == null)
            {
                throw new Exception("檔案路徑與內容不得為空");
            }

            try
            {
                using (var writer = File.Create(filePath))
                {
                    // The stream is rewound so content the caller has already read is still copied
                    // in full. A non-seekable stream throws here; the catch turns that into false
                    // after File.Create has already left an empty file.
                    stream.Position = 0;

                    int readLength = 0;
                    byte[] buffer = new byte[4096];

                    // Copies in 4096-byte chunks until Read returns 0. The source stream is left
                    // open for the caller to dispose.
                    while ((readLength = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, readLength);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("SaveFileError", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 儲存檔案到暫存目錄
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static string SaveToTemp(Stream stream)
        {
            // Produces a relative path of the form Temp\<yyyyMMddHHmm>-<guid>; the GUID keeps
            // names unique within the same minute.
            string filePath = GetTempRelativePath();

            // SaveFile receives the full path and passes it through GetPath again, where
            // Path.Combine keeps the rooted path unchanged.
            if (!SaveFile(GetPath(filePath), stream))
            {
                return null;
            }

            // Returns the relative path, not the full one, so callers resolve it again with
            // GetPath. A null result means the save failed and was logged.
            return filePath;
        }

        public static bool Exists(string filePath)
        {
            // GetPath may create the data directory even when the file does not exist.
            string file = GetPath(filePath);
            return File.Exists(file);
        }

        public static bool ExistsDirectory(string dir)
        {
            // Unlike Exists, this check never creates a directory.
            string path = Path.Combine(DataDirectory, dir);
            return Directory.Exists(path);
        }

        public static string GetTempFullPath()
        {
            return GetPath(GetTempRelativePath());
        }

        public static string GetTempRelativePath()
        {
            // Called only to create the Temp folder; its return value is not needed.
            GetDirectory("Temp");

            return Path.Combine("Temp", DateTime.Now.ToString("yyyyMMddHHmm-") + Guid.NewGuid().ToString());
        }

        public static string GetDirectory(string subDir)
        {
            string dir;
            // null and an empty string both resolve to DataDirectory itself.
            if (subDir == null)
            {
                dir = DataDirectory;
            }
            else
            {
                dir = Path.Combine(DataDirectory, subDir);
            }

            if (!Directory.Exists(dir))
            {
                // Directory.CreateDirectory also creates any missing parent folders, so a nested
                // subDir such as a\b works.
                Directory.CreateDirectory(dir);
            }

            return dir;
        }

        /// <summary>
        /// 建立目錄
        /// </summary>
        /// <param name="subDir"></param>
        /// <returns></returns>
        public static void CreateDirectory(params string[] subDir)
        {
            if (subDir == null || subDir.Length == 0)
            {
                throw new Exception("檔案路徑不得為空");
            }

            // Joins the segments in order; for example, ("reports", "daily") becomes reports\daily
            // under the data directory.
            var dir = Path.Combine(subDir);

            string filePath = Path.Combine(DataDirectory, dir);

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
        }

        /// <summary>
        /// 讀文字檔
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ReadTxtFile(string type, string fileName)
        {
            string value = null;
            string filePath = GetPath(type, fileName);
            // A missing file yields null instead of an exception. The type argument is used as the
            // subfolder name, and GetPath creates that folder if it is absent.
            if (File.Exists(filePath))
            {
                value = File.ReadAllText(filePath);
            }
            return value;
        }
    }
}
