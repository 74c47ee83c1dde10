/*
 * Describes a MIME type entity keyed by an int. FullName joins Category and Type with a slash, so
 * "text" and "html" give "text/html", and ToString returns that value.
 */
using System;
namespace System.Data
{
    /// <summary>
    /// 檔案內容稱
    /// </summary>
    public class Mime : Identifiable<int>
    {
        /// <summary>
        /// 大類別
        /// </summary>
        public virtual string Category { get; set; }
        /// <summary>
        /// 類別
        /// </summary>
        public virtual string Type { get; set; }
        /// <summary>
        /// 副檔名
        /// </summary>
        public virtual string Extensions { get; set; }

        public virtual string FullName
        {
            get
            {
                return Category + "/" + Type;
            }
        }

        public override string ToString()
        { return this.FullName; }
    }
}
