/*
 * Maps virtual or relative paths to physical ones. When running under a web host it uses
 * HostingEnvironment.MapPath; otherwise paths are resolved against the application base directory.
 * The static constructor builds the ".." regex. By reflection, it binds MapPath into a delegate
 * only when System.Web is already loaded and IsHosted is true, and MapPath picks its branch from
 * whether that delegate exists.
 */
using System.Text.RegularExpressions;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json;

namespace System
{
    public static class PathHelper
    {

        delegate string MapPathDelegate(string virtualPath);



        static MapPathDelegate webMapPath;

        /// <summary>
        /// Matches ".." anywhere in the path, optionally after slashes; "a/../b" matches, and "./a"
        /// does not.
        /// </summary>
        public static Regex pathVaildRegex;

        static PathHelper()
        {
            pathVaildRegex = new Regex(@"[\/]*[.]{2}", RegexOptions.Compiled | RegexOptions.CultureInvariant);
            MapPathInitialize();
        }

        /// <summary>
        /// 路徑映射
        /// </summary>
        /// <param name="path">路徑</param>
        public static string MapPath(string path)
        {
            if (webMapPath == null)
            {
                // A blank path returns the base directory. Otherwise "~/data/x.txt" becomes
                // "data\x.txt", is combined with the base directory and normalized by
                // FileInfo.FullName.
                if(string.IsNullOrWhiteSpace(path))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    if(path.StartsWith("~"))
                    {
                        path = path.Remove(0, 1);
                    }
                    path = path.Replace("/", @"\");

                    if(path.StartsWith(@"\"))
                    {
                        path = path.Substring(1);
                    }

                    return new IO.FileInfo(IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)).FullName;
                }
            }
            else
            {
                // Only paths starting with "..\" are combined with the site root, so they can step
                // above it. All other paths go to the host's MapPath unchanged.
                if (path.StartsWith(@"..\"))
                {
                    var root = webMapPath("~/");
                    return new IO.FileInfo(IO.Path.Combine(root, path)).FullName;
                }
                else
                {
                    return webMapPath(path);
                }
            }
        }

        public static bool IsRelativePath(string path)
        {
            return pathVaildRegex.IsMatch(path);
        }

        static void MapPathInitialize()
        {
            // This runs once, from the static constructor, and only sees assemblies loaded by
            // then.
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName.StartsWith("System.Web, "));
            if (asm == null)
            {
                return;
            }

            var hostingType = asm.GetType("System.Web.Hosting.HostingEnvironment");
            var hosted = Reflector.GetProperty<bool>(hostingType, "IsHosted");
            if (!hosted)
            {
                return;
            }

            var mapPathMethod = Reflector.GetMethod(hostingType, "MapPath", null, new[] { typeof(string) });
            webMapPath = Delegate.CreateDelegate(typeof(MapPathDelegate), mapPathMethod) as MapPathDelegate;
        }
    }
}
