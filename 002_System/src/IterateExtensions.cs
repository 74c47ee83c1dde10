/*
 * Collection helpers. Join concatenates items, or one member of each item, with a separator. Split
 * cuts a sequence into consecutive batches, either returned as a list or fed one at a time to an
 * action. AddRange and ToHashSet copy items between collections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Text;

namespace System
{
    public static class IterateExtensions
    {
        /// <summary>
        /// A null source returns null. Null items are skipped and add no separator, so {1, null, 3}
        /// gives "1,3". When propertyName is null, each item's own text is used. DataRows are read
        /// by column name. Other objects are read through a PropertyDescriptor, looked up again
        /// only when the item type changes, and a missing property throws.
        /// </summary>
        public static string Join(this IEnumerable source, string propertyName = null, string separator = ",")
        {
            if (source == null) { return null; }

            var isString = propertyName == null;
            var sb = new StringBuilder();
            PropertyDescriptor pd = null;
            Type lastType = null;

            foreach (var item in source)
            {
                if (item == null) { continue; }

                if (item is string || isString)
                {
                    sb.Append(item);
                }
                else if (item is DataRow)
                {
                    sb.Append(((DataRow)item)[propertyName]);
                }
                else
                {
                    var type = item.GetType();
                    if (lastType != type)
                    {
                        lastType = type;
                        pd = TypeDescriptor.GetProperties(item)[propertyName];
                        if (pd == null)
                        {
                            throw new InvalidOperationException("{0} Property {1} Not Exist.".FormatWith(lastType, propertyName));
                        }
                    }

                    sb.Append(pd.GetValue(item));
                }

                sb.Append(separator);
            }

            // Each appended item adds exactly one separator, so trimming separator.Length from the
            // end drops the last one: "a,b," becomes "a,b".
            if (separator != null && sb.Length != 0)
            {
                return sb.ToString(0, sb.Length - separator.Length);
            }
            else
            {
                return sb.ToString();
            }
        }

        public static string Join<T>(this IEnumerable<T> source, Func<T, object> property = null, string separator = ",")
        {
            if (source == null) { return null; }

            var isString = property == null;
            var sb = new StringBuilder();

            foreach (var item in source)
            {
                if (item == null) { continue; }

                if (item is string || isString)
                {
                    sb.Append(item.ToString());
                }
                else
                {
                    // property is required for items that are not strings; the string case and a
                    // null delegate bypass it.
                    sb.Append(property(item));
                }

                sb.Append(separator);
            }

            if (separator != null && sb.Length != 0)
            {
                return sb.ToString(0, sb.Length - separator.Length);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A new batch starts whenever the running index is a multiple of batch. For example, 5
        /// items with batch 2 give [[1,2],[3,4],[5]]. A null list gives an empty result.
        /// </summary>
        public static IList<IEnumerable<T>> Split<T>(this IEnumerable<T> list, int batch)
        {
            if (batch < 1)
            {
                throw new InvalidOperationException("無法操作將集合切割為 N 個個數為 " + batch + " 個子集合");
            }

            var result = new List<IEnumerable<T>>();
            if (list != null)
            {
                List<T> realList = null;
                int i = 0;
                foreach (var item in list)
                {
                    if (i++ % batch == 0)
                    {
                        realList = new List<T>();
                        result.Add(realList);
                    }

                    realList.Add(item);
                }
            }

            return result;
        }

        public static void Split<T>(this IEnumerable<T> list, int batch, Action<IEnumerable<T>> action)
        {
            // A null list returns before the batch and action checks are made.
            if (list == null) return;
            if (batch < 1)
            {
                throw new ArgumentException("無法操作將集合切割為 N 個個數為 " + batch + " 個子集合");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            using (var enumerator = list.GetEnumerator())
            {
                // The batches are produced by SplitEnumerableWarpper, which reads the single
                // enumerator, and each batch is handed to the action in turn.
                var wapper = new SplitEnumerableWarpper<T>(enumerator, batch);
                while (wapper.Next())
                {
                    action(wapper);
                }
            }
        }

        public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> target)
        {
            foreach (T item in target)
            {
                source.Add(item);
            }
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source){
            return new HashSet<T>(source);
        }

    }
}
