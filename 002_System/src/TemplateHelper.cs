/*
 * Fills text templates read from files: placeholders written as ${name} or ${name:format} are
 * replaced with values from a dictionary. Template text is fetched through Cacher before the file
 * is read. With caching on, edits to a file therefore appear only after the cached copy expires.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace System
{
    public class TemplateHelper
    {
        /// <summary>
        /// Uses "Templates" as the template path.
        /// </summary>
        public static string Transform(string templateName, IDictionary<string, object> datas)
        {
            return Transform("Templates", templateName, datas);
        }
        /// <summary>
        /// The name group stops at } or :, and the optional format runs to the next }, as in
        /// ${total:N2}.
        /// </summary>
        public static Regex regex = new Regex(@"\$\{(?<name>[^}:]+)(?:\:(?<format>[^}]+?))?\}", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        
        public static string Transform(string templatePath, string templateName, IDictionary<string, object> datas)
        {
            string template = GetTemplate(templatePath, templateName);
            var sb = new StringBuilder(template);
            Match match;
            int start = 0;
            while ((match = regex.Match(sb.ToString(), start)).Success)
            {
                var fGroup = match.Groups["format"];

                object value;
                string result = null;
                if (datas.TryGetValue(match.Groups["name"].Value, out value))
                {
                    if (fGroup.Success)
                    {
                        var stringBuilder = new StringBuilder();
                        // The format is applied as a composite format item, so ${price:N2} with
                        // 3.5 gives "3.50" in the current culture.
                        stringBuilder.AppendFormat("{0:" + fGroup.Value + "}", value);
                        result = stringBuilder.ToString();
                    }
                    else
                    {
                        result = value == null ? null : value.ToString();
                    }
                }
                // A placeholder with no entry in datas gets a null result and is removed from the
                // text.
                sb.Replace(match.Value, result, match.Index, match.Length);
                // Scanning resumes after the inserted text, so a value that itself contains ${...}
                // is not expanded again.
                start = match.Index + (result ?? string.Empty).Length;
            }
            return sb.ToString();
        }
        public static string GetTemplate(string templatePath, string templateName)
        {
            string cacheId = "Template-" + templatePath + templateName;
            string template = Cacher.GetCache<string>(cacheId);
            if (template == null)
            {
                string fileName = FileHelper.GetPath(templatePath, templateName);
                if (File.Exists(fileName) == true)
                {
                    template = File.ReadAllText(fileName, Encoding.UTF8);
                }
                else
                {
                    throw new Exception("範本檔遺失" + fileName);
                }
                // Uses the 60-second cache overload; a missing file throws before anything is
                // cached.
                Cacher.SetCache(cacheId, template);
            }
            return template;
        }
    }
}
