/*
 * Collection helpers: joining items into a delimited string by their own text, a DataRow column, a
 * named property or a selector; cutting a sequence into batches, either eagerly into lists or
 * lazily through SplitEnumerableWarpper handed to a callback; and adding a range to any
 * ICollection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Data;

namespace System
{
    public static class IterateExtensions
    {
        /// <summary>
        /// 合併成以 "," 為分隔符號的字串，並且可以選擇性的加上以哪個property來當作轉字串依據
        /// </summary>
        public static string Join(this IEnumerable source, string propertyName = null, string separator = ",")
        {
            if (source == null)
                return null;
            // True when no property name is given, in which case every item is appended through
            // its own ToString.
            bool isSelect = propertyName == null;

            StringBuilder sb = new StringBuilder();
            PropertyDescriptor propertyDesc = null;
            Type type = null;
            foreach (var x in source)
            {
                // Null items are skipped along with their separator, so [1, null, 2] joins to
                // "1,2".
                if (x == null)
                    continue;

                if (x is string || isSelect)
                {
                    sb.Append(x);
                }
                else if (x is DataRow)
                    sb.Append(((DataRow)x)[propertyName]);
                else
                {
                    #region 很花時間的程式碼
                    // The property descriptor is looked up only when the item type differs from
                    // the previous item's, so a run of same-typed items reuses it; a type lacking
                    // the property throws InvalidOperationException.
                    var currentType = x.GetType();
                    if (type != currentType)
                    {
                        type = currentType;
                        propertyDesc = TypeDescriptor.GetProperties(x)[propertyName];
                        if (propertyDesc == null)
                        {
                            throw new InvalidOperationException(String.Format("{0} Property {1} Not Exist.", type, propertyName));
                        }
                    }
                    #endregion
                    sb.Append(propertyDesc.GetValue(x));
                }
                sb.Append(separator);
            }
            // Every item is followed by a separator, so the last one is cut off; an empty result
            // stays "" and a null separator appends nothing, so there is nothing to cut.
            return separator != null && sb.Length != 0 ? sb.ToString(0, sb.Length - separator.Length) : sb.ToString();
        }


        /// <summary>
        /// 合併成以 "," 為分隔符號的字串，並且可以選擇性的加上以哪個property來當作轉字串依據
        /// </summary>
        public static string Join<T>(this IEnumerable<T> source, Func<T, object> property = null, string separator = ",")
        {
            if (source == null)
                return null;
            bool isSelect = property == null;

            StringBuilder sb = new StringBuilder();
            foreach (var x in source)
            {
                if (x == null)
                    continue;
                if (x is string || isSelect)
                {
                    sb.Append(x.ToString());
                }
                else
                {
                    // Strings are always appended as themselves, even when a selector is given.
                    sb.Append(property(x));
                }

                sb.Append(separator);
            }
            return separator != null && sb.Length != 0 ? sb.ToString(0, sb.Length - separator.Length) : sb.ToString();
        }

        /// <summary>
        /// 分割 IEnumerable ，無法進行延遲，依據 batch 指定數量來將整個集合切割為每份 batch 個
        /// </summary>
        public static IList<IEnumerable<T>> Split<T>(this IEnumerable<T> list, int batch)
        {
            // Batch sizes below 1 throw; a null list gives an empty result.
            if (batch < 1)
                throw new InvalidOperationException("無法操作將集合切割為 N 個個數為 " + batch + " 個子集合");

            List<IEnumerable<T>> localList = new List<IEnumerable<T>>();
            if (list != null)
            {
                List<T> newList = null;
                int i = 0;
                foreach (var item in list)
                {
                    // A new list starts at every multiple of batch, e.g. five items with batch 2
                    // give [a, b], [c, d], [e].
                    if (i++ % batch == 0)
                    {
                        newList = new List<T>();
                        localList.Add(newList);
                    }
                    newList.Add(item);
                }
            }
            return localList;
        }

        /// <summary>
        /// 分割 IEnumerable , 可進行延遲，依據 batch 指定數量來將整個集合切割為每份 batch 個
        /// </summary>
        public static void Split<T>(this IEnumerable<T> list, int batch, Action<IEnumerable<T>> action)
        {
            if (list == null)
                return;
            if (batch < 1)
                throw new ArgumentException("無法操作將集合切割為 N 個個數為 " + batch + " 個子集合");
            if (action == null)
                throw new ArgumentNullException("action");
            // The source is enumerated once; each batch handed to action is a live view over this
            // one enumerator, valid only during that call, and the enumerator is disposed when the
            // loop ends.
            using (var enumerator = list.GetEnumerator())
            {
                SplitEnumerableWarpper<T> splitEnumerable = new SplitEnumerableWarpper<T>(enumerator, batch);
                // The loop stops when the source runs out or when action reads nothing from a
                // batch; if action reads only part of one, the next batch begins at the first
                // unread item.
                while (splitEnumerable.Next())
                {
                    action(splitEnumerable);
                }
            }
        }

        public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> target)
        {
            // target must not be null; each item goes through source.Add in order.
            foreach (var item in target)
            {
                source.Add(item);
            }
        }
    }
}
