/*
 * Fills ${name} and ${name:format} placeholders in a template file with values from a dictionary.
 * Transform loads the text through GetTemplate, which caches each file's contents under a key
 * built from folder and file name. It then replaces placeholders one at a time, from left to
 * right.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// 範本讀取處理類別包
    /// </summary>
    public class TemplateHelper
    {
        /// <summary>
        /// name runs up to } or :, and format is the optional text after the colon; ${total:n2}
        /// gives name total and format n2.
        /// </summary>
        public static Regex regex = new Regex(@"\$\{(?<name>[^}:]+)(?:\:(?<format>[^}]+?))?\}", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// 範本轉換
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string Transform(string templateName, IDictionary<string, object> datas)
        {
            // Reads from the Templates folder by default.
            return Transform("Templates", templateName, datas);
        }

        /// <summary>
        /// 範本轉換
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="templateName"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string Transform(string templatePath, string templateName, IDictionary<string, object> datas)
        {
            string template = GetTemplate(templatePath, templateName);

            var sb = new StringBuilder(template);
            Match m;
            int start = 0;
            while ((m = regex.Match(sb.ToString(), start)).Success)
            {
                var formatGroup = m.Groups["format"];
                object value;
                string strValue = null;
                // A name missing from datas, or a null value without a format, gives null, and
                // StringBuilder.Replace then removes the placeholder.
                if (datas.TryGetValue(m.Groups["name"].Value, out value))
                {
                    if (formatGroup.Success)
                    {
                        var format = new StringBuilder();
                        // The format is placed inside a composite format item, so ${price:n2} with
                        // 3.5 renders as 3.50 under the current culture.
                        format.AppendFormat("{0:" + formatGroup.Value + "}", value);
                        strValue = format.ToString();
                    }
                    else
                    {
                        strValue = value == null ? null : value.ToString();
                    }
                }
                sb.Replace(m.Value, strValue, m.Index, m.Length);
                // The search resumes after the inserted text, so values that themselves contain
                // ${...} are not expanded again. In "Hi ${who}!" with who = "Ann", the match at
                // index 3 becomes Ann, and the search restarts at 6.
                start = m.Index + (strValue ?? string.Empty).Length;
            }

            return sb.ToString();
        }

        public static string GetTemplate(string templatePath, string templateName)
        {
            var cacheId = "Template-" + templatePath + templateName;
            string template = Cacher.GetCache<string>(cacheId);
            // On a cache miss, the file at the path from FileHelper.GetPath is read as UTF-8 and
            // cached; a missing file throws an exception with the path in its message.
            if (template == null)
            {
                var path = FileHelper.GetPath(templatePath, templateName);
                if (File.Exists(path))
                {
                    template = File.ReadAllText(path, Encoding.UTF8);
                }
                else
                {
                    throw new System.Exception("範本檔遺失" + path);
                }
                Cacher.SetCache(cacheId, template);
            }

            return template;
        }
    }
}
