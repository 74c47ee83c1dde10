/*
 * Resolves file and folder paths beneath one root directory, creates folders on demand, and reads,
 * writes and opens files there. The root comes from the RootDirectory app setting, or "~/App_Data"
 * when blank, and is turned into a physical path once by MapPath when the class is first used.
 * Most path-building methods go through GetDirectory and GetPath, which create the target folder
 * if missing and pass the combined path to ensureInRoot, which throws ArgumentException for
 * anything resolving outside the root. The SaveFile overloads log write failures and return false.
 */
using Common.Logging;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace System
{
    public static class FileHelper
    {
        /// <summary>
        /// Shared logger used by the SaveFile overloads to record write failures.
        /// </summary>
        public static ILog logger = LogManager.GetCurrentClassLogger();
        // 不允許 .. 回朔資料夾
        public static Regex pathVaildRegex = new Regex(@"[\/]*[.]{2}", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Physical root path, fixed at type initialization; paths built by GetPath and
        /// GetDirectory must lie at or below it.
        /// </summary>
        public static readonly string RootDirectory;
        static FileHelper()
        {
            string dir = System.Configuration.ConfigurationManager.AppSettings["RootDirectory"];
            if (string.IsNullOrWhiteSpace(dir))
            {
                dir = "~/App_Data";
            }

            // A failure in MapPath here surfaces as a TypeInitializationException on the first use
            // of any FileHelper member.
            RootDirectory = MapPath(dir);
        }

        public static bool IsRelativePath(string path)
        {
            // True when the path contains two consecutive dots anywhere, optionally after slashes,
            // e.g. "a/../b" but also "name..txt".
            return pathVaildRegex.IsMatch(path);
        }

        /// <summary>
        /// 取得檔案存放實體位置
        /// </summary>
        /// <param name="fileName">檔案名稱</param>
        /// <returns></returns>
        public static string GetPath(string fileName)
        {
            // An empty subDir, unlike null, still goes through the root check and resolves to the
            // root itself, since Path.Combine(root, "") returns root.
            return GetPath(string.Empty, fileName);
        }

        public static string GetPath(string subDir, string fileName)
        {
            // Creates the subfolder as a side effect, even when the caller only wants a path.
            string basePath = GetDirectory(subDir);
            // If fileName is absolute, Path.Combine returns it unchanged, so the root check is
            // what rejects a file placed outside the root.
            return ensureInRoot(Path.Combine(basePath, fileName));
        }
        /// <summary>
        /// 建立檔案
        /// </summary>
        /// <param name="subDir">檔案路徑</param>
        /// <param name="fileName">檔案名稱</param>
        /// <returns></returns>
        public static Stream CreateFile(string subDir, string fileName)
        {
            string filePath = GetPath(subDir, fileName);
            // File.Create overwrites an existing file; the caller owns and must dispose the
            // returned stream.
            return System.IO.File.Create(filePath);
        }

        /// <summary>
        /// 開啟檔案處理
        /// </summary>
        /// <param name="fileName">檔案名稱</param>
        /// <returns></returns>
        public static Stream OpenFile(string fileName)
        {
            return File.Open(GetPath(fileName), FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// 開啟檔案處理
        /// </summary>
        /// <param name="subDir">檔案路徑</param>
        /// <param name="fileName">檔案名稱</param>
        /// <returns></returns>
        public static Stream OpenFile(string subDir, string fileName)
        {
            return File.Open(GetPath(subDir, fileName), FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// 儲存文字類型檔案
        /// </summary>
        /// <param name="subDir">檔案路徑</param>
        /// <param name="fileName">檔案名稱</param>
        /// <param name="content">檔案文字內容</param>
        /// <returns></returns>
        public static bool SaveFile(string subDir, string fileName, string content)
        {
            // Whitespace-only content is rejected too, so this overload cannot write an empty text
            // file; this check throws rather than returning false.
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(content))
            {
                throw new Exception("檔案路徑與欄位不得為空");
            }
            
            try
            {
                // Inside the try, so a path outside the root is logged and reported as false
                // instead of thrown.
                string filePath = GetPath(subDir, fileName);
                System.IO.File.WriteAllText(filePath, content);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("SaveFileError", ex);
                return false;
            }
        }

        /// <summary>
        /// 儲存非文字類型檔案
        /// </summary>
        /// <param name="subDir">檔案路徑</param>
        /// <param name="fileName">檔案名稱</param>
        /// <param name="ms">檔案內容</param>
        /// <returns></returns>
        public static bool SaveFile(string subDir, string fileName, Stream ms)
        {
            // GetPath runs before the called overload's try, so a path outside the root throws
            // ArgumentException here instead of returning false.
            return SaveFile(GetPath(subDir, fileName), ms);
        }
        /// <summary>
        /// 儲存非文字類型檔案
        /// </summary>
        /// <param name="filePath">檔案路徑</param>
        /// <param name="ms">檔案內容</param>
        /// <returns></returns>
        public static bool SaveFile(string filePath, Stream ms)
        {
            // filePath is used as given; only the overloads taking subDir pass it through GetPath
            // and its root check.
            if (string.IsNullOrWhiteSpace(filePath) || ms == null)
            {
                throw new Exception("檔案路徑與內容不得為空");
            }

            
            try
            {
                using (FileStream fs = System.IO.File.Create(filePath))
                {
                    // Rewinds so the whole stream is written even if it was already read; a
                    // non-seekable stream throws here and the method returns false.
                    ms.Position = 0;
                    int read = 0;
                    var buffer = new byte[1024 * 4]; /*4096*/

                    // Copies in 4096-byte blocks until Read returns 0, writing only the bytes
                    // actually read in the last, shorter block.
                    while ((read = ms.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, read);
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

        public static string SaveToTemp(Stream stream)
        {
            // Returns a path relative to the root, not a full path, or null when saving fails.
            string tempFile = GetTempRelativePath();

            if (!SaveFile(GetPath(tempFile), stream))
            {
                return null;
            }

            return tempFile;
        }

        public static string GetTempFullPath()
        {
            return GetPath(GetTempRelativePath());
        }

        public static string GetTempRelativePath()
        {
            // Called only for its side effect of creating the Temp folder under the root before
            // the name is handed out.
            GetDirectory("Temp");
            // The name is the current local time to the minute, a hyphen and a new GUID, so names
            // made in the same minute stay distinct.
            return Path.Combine("Temp", DateTime.Now.ToString("yyyyMMddHHmm-") + Guid.NewGuid().ToString());
        }

        /// <summary>
        /// 取得檔案存放資料夾，如果沒有資料夾就建立新的資料夾
        /// </summary>
        /// <param name="subDir">子資料夾</param>
        /// <returns></returns>
        public static string GetDirectory(string subDir)
        {
            string dir;
            // null means the root itself and skips the root check; any other value, including
            // empty, is combined with the root and checked.
            if (subDir == null)
            {
                dir = RootDirectory;
            }
            else
            {
                dir = ensureInRoot(Path.Combine(RootDirectory, subDir));
            }

            return createDirectory(dir);
        }

        /// <summary>
        /// 建立檔案目錄
        /// </summary>
        /// <param name="subDir">相對路徑</param>
        public static void CreateDirectory(params string[] subDir)
        {
            if (subDir == null || subDir.Length == 0)
            {
                throw new Exception("檔案路徑不得為空");
            }
            // Parts are joined in order; a rooted part discards the ones before it, and
            // ensureInRoot then rejects it if it lies outside the root.
            string path = Path.Combine(subDir);
            string dir = ensureInRoot(Path.Combine(RootDirectory, path));
            createDirectory(dir);
        }

        /// <summary>
        /// 確認路徑位於 RootDirectory 之下
        /// </summary>
        /// <param name="path">完整路徑</param>
        /// <returns></returns>
        private static string ensureInRoot(string path)
        {
            // Both sides are normalised with GetFullPath so ".." segments are resolved before
            // comparing; trailing separators are trimmed from the root so the prefix test below
            // adds exactly one.
            string root = Path.GetFullPath(RootDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path);
            // Accepts the root itself or anything starting with root plus a separator, ignoring
            // case; with root C:\Data, C:\Data\a passes but C:\Data2\a fails.
            if (!full.Equals(root, StringComparison.OrdinalIgnoreCase)
                && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("檔案路徑不得超出根目錄");
            }

            // Returns the caller's path as passed, not the normalised full path.
            return path;
        }

        /// <summary>
        /// 若無對應資料夾則建立一個
        /// </summary>
        /// <param name="dir">文件資料夾位置</param>
        /// <returns></returns>
        static string createDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                // Directory.CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(dir);
            }

            return dir;
        }


        /// <summary>
        /// 讀取文字格式的設順檔
        /// </summary>
        /// <param name="type">檔案種類，放在 RootFolder 下的</param>
        /// <param name="fileName">檔案名稱含副檔名</param>
        /// <returns>讀取所有檔案</returns>
        public static string ReadTxtFile(string type, string fileName)
        {
            // Returns null when the file is missing; building the path still creates the type
            // folder.
            string result = null;
            //設定檔路徑：從_rootDirectory下，取得_folder目錄，並定位出_fileName檔名 
            string filepath = GetPath(type, fileName);
            //檢查檔案是否存在 
            if (File.Exists(filepath))
            {
                result = File.ReadAllText(filepath);
            }

            return result;
        }

        public static string MapPath(string path)
        {
            // Uses System.Web only when that assembly is loaded and a current HttpContext exists,
            // both looked up by reflection.
            var system_Web = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(x => x.FullName.StartsWith("System.Web, ")
                    && Reflectior.GetProperty(x.GetType("System.Web.HttpContext"), "Current", false) != null);

            if (system_Web == null)
            {
                // Outside a web request a blank path maps to the application base directory.
                if (string.IsNullOrWhiteSpace(path))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }

                // Turns a virtual path like "~/App_Data" into "App_Data": the tilde and one
                // leading backslash are removed and forward slashes become backslashes, so it
                // combines under the base directory.
                if (path.StartsWith("~"))
                {
                    path = path.Remove(0, 1);
                }

                path = path.Replace("/", "\\");

                if (path.StartsWith("\\"))
                {
                    // 會返回 path\parent site 結構
                    path = path.Substring(1);
                }


                // FileInfo.FullName normalises the combined path, resolving any ".." segments.
                return new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)).FullName;
            }

            var httpContext = system_Web.GetType("System.Web.HttpContext");

            // HttpContext.Current
            object currentHttpContextObj = Reflectior.GetProperty(httpContext, "Current", false);

            // HttpContext.Current.Server
            if (path.StartsWith(@"..\"))
            {
                // Paths beginning with "..\" are resolved against the site root from
                // Server.MapPath("~/") and normalised through FileInfo; all other paths go to
                // Server.MapPath through dynamic dispatch.
                dynamic httpContextWeb = currentHttpContextObj;
                string parent = httpContextWeb.Server.MapPath("~/");

                return new FileInfo(Path.Combine(parent, path)).FullName;
            }
            else
            {
                dynamic httpContextWeb = currentHttpContextObj;
                return httpContextWeb.Server.MapPath(path) as string;
            }

        }
    }
}
