/*
 * General extension methods: membership tests, counter accumulation, typed reads from string
 * dictionaries with range checks, chaining of LINQ queries and filters, integer comparison of enum
 * values, property-by-property copying between objects, and a short assembly-qualified type name.
 * The copying methods rely on PropertyHelper to list the source's properties and to find a
 * matching target property by name, each exposed through IPropertyAccessor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Plus;
namespace System
{
    /// <summary>
    /// <see cref="System"/>的流水號、<see cref="IComparable{T}"/>、<seealso cref="Linq"/>擴充函數
    /// </summary>
    public static class CoreExtensions
    {
        /// <summary>
        /// 此物件是否與指定的物件相等
        /// </summary>
        /// <typeparam name="T">相等型別</typeparam>
        /// <param name="source">來源物件</param>
        /// <param name="args">指定物件</param>
        /// <returns>是否與指定的物件相等</returns>
        public static bool Exists<T>(this T source, params T[] args)
        {
            // A null params array returns false. Each element is compared with source.Equals, so
            // matching follows the source type's own equality.
            if (args == null)
                return false;

            foreach (T item in args)
            {
                if (source.Equals(item))
                    return true;
            }
            return false;
        }

        public static void TryAdd<TKey>(this IDictionary<TKey, int> source, TKey key, int value)
        {
            // Accumulates rather than overwrites: with {"a": 2}, TryAdd("a", 3) leaves 5, and a
            // new key starts at the given value.
            if (source.ContainsKey(key) == true)
            {
                source[key] = source[key] + value;
            }
            else
            {
                source.Add(key, value);
            }
        }

        /// <summary>
        /// 嘗試取得<see cref="string"/>型別的<see cref="int"/>值
        /// </summary>
        /// <param name="source">IDictionary(string,string)</param>
        /// <param name="key">指定Key值名稱</param>
        /// <param name="defaultValue">預設值</param>
        /// <param name="zeroAllowed">是否大於或等於0</param>
        /// <param name="maxValueAllowed">最大值</param>
        public static int TryGetIntValue(this IDictionary<string, string> source, string key, int defaultValue, bool zeroAllowed, int maxValueAllowed)
        {
            // A null dictionary, a missing key or a null value all fall back to defaultValue; only
            // a present, non-null value is parsed and checked.
            if (source == null) return defaultValue;

            string value;
            if (source.TryGetValue(key, out value))
            {
                if (value == null) return defaultValue;

                //Convert the value.
                int rValue;
                if (!int.TryParse(value, out rValue))
                {
                    // The exception message states the rule that applies: with zeroAllowed, 0 and
                    // above are accepted; otherwise only 1 and above pass.
                    if (zeroAllowed)
                        throw new ArgumentException("Value_must_be_non_negative_integer");
                    throw new ArgumentException("Value_must_be_positive_integer");
                }

                //Check if Zero is allowed.
                if (zeroAllowed && rValue < 0)
                    throw new ArgumentException("Value_must_be_non_negative_integer");
                // Example: "0" throws when zeroAllowed is false and returns 0 when it is true. A
                // maxValueAllowed of 0 or less turns off the upper check; with a maximum of 10,
                // "11" throws Value_too_big.
                if (!zeroAllowed && rValue <= 0)
                    throw new ArgumentException("Value_must_be_positive_integer");

                //Check the upper bounds.
                if (maxValueAllowed > 0 && rValue > maxValueAllowed)
                    throw new ArgumentException("Value_too_big");

                //Return the value.
                return rValue;
            }

            //Key not found, return the default value.
            return defaultValue;
        }
        
        /// <summary>
        /// 嘗試取得<see cref="string"/>型別的<see cref="string"/>值
        /// </summary>
        /// <param name="source">IDictionary(string,string)</param>
        /// <param name="key">指定Key值名稱</param>
        /// <param name="defaultValue">預設值</param>
        public static string TryGetValue(this IDictionary<string, string> source, string key, string defaultValue)
        {
            if (source == null) return defaultValue;

            string value;
            // A key that is present with a null value returns null, not defaultValue.
            return source.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// 依序套用指定的查詢運算式，取得指定型別的<see cref="IQueryable{T}"/>
        /// </summary>
        /// <typeparam name="T">指定型別</typeparam>
        /// <param name="source">來源<see cref="IQueryable{T}"/></param>
        /// <param name="exprs">查詢運算式</param>
        /// <returns>指定型別的<see cref="IQueryable{T}"/></returns>
        public static IQueryable<T> Combine<T>(this IQueryable<T> source, IEnumerable<Expression<Func<IQueryable<T>, IQueryable<T>>>> exprs) where T : class
        {
            // Each expression is compiled and invoked on the current query, so it works as a
            // query-to-query step applied in list order. A null list or null entries are skipped,
            // leaving source as it is.
            IQueryable<T> query = source.AsQueryable<T>();
            if (exprs != null)
            {
                foreach (Expression<Func<IQueryable<T>, IQueryable<T>>> expr in exprs)
                {
                    if (expr != null)
                        query = expr.Compile().Invoke(query);
                }
            }
            return query;
        }

        /// <summary>
        /// 依序套用指定的篩選條件，取得指定型別的<see cref="IQueryable{T}"/>
        /// </summary>
        /// <typeparam name="T">指定型別</typeparam>
        /// <param name="source">來源<see cref="IQueryable{T}"/></param>
        /// <param name="exprs">篩選條件</param>
        /// <returns>指定型別的<see cref="IQueryable{T}"/></returns>
        public static IQueryable<T> Combine<T>(this IQueryable<T> source, IEnumerable<Expression<Func<T, bool>>> exprs) where T : class
        {
            // Chained Where calls combine the conditions with logical AND, and they stay
            // expression trees for the query provider to translate.
            IQueryable<T> query = source.AsQueryable<T>();
            if (exprs != null)
            {
                foreach (Expression<Func<T, bool>> expr in exprs)
                {
                    if (expr != null)
                        query = query.Where(expr);
                }
            }
            return query;
        }


        /// <summary>
        /// 判斷Enum型別，是否包含target.
        /// </summary>
        public static bool Contrains(this Enum source, Enum target)
        {
            // Flag test that is true when every bit of target is set in source. For example,
            // source 6 (0110) contains target 4 (0100) but not target 1 (0001); a target of 0 is
            // always contained.
            int value = Convert.ToInt32(target);
            return (Convert.ToInt32(source) & value) == value;

        }
        /// <summary>
        /// 判斷Enum型別，是否等於target.
        /// </summary>
        public static bool EqualsValue(this Enum source, Enum target)
        {
            // Underlying integers are compared, so values of different enum types that share a
            // number count as equal.
            return Convert.ToInt32(source) == Convert.ToInt32(target);
        }
        /// <summary>
        /// 判斷Enum型別，是否等於target.
        /// </summary>
        public static bool EqualsValue(this Enum source, int target)
        {
            return Convert.ToInt32(source) == target;
        }
        /// <summary>
        /// 判斷int，是否等於target.
        /// </summary>
        public static bool EqualsValue(this int source, Enum target)
        {
            return source == Convert.ToInt32(target);
        }
        /// <summary>
        /// 判斷Nullable&lt;Int32&gt;型別，是否等於target.
        /// </summary>
        public static bool EqualsValue(this int? source, Enum target)
        {
            // Lifted comparison: a null source is never equal to any target.
            return source == Convert.ToInt32(target);
        }

        /// <summary>
        /// Copies each property of value onto the property of source with the same name, or with
        /// the name that maps gives for it (maps runs from value's name to source's name).
        /// Properties with no counterpart are skipped, and source is returned so calls can be
        /// chained.
        /// </summary>
        public static object Inject(this object source, object value, Dictionary<string, string> maps = null)
        {
            foreach (IPropertyAccessor item in PropertyHelper.GetProperties(value))
            {
                string key;
                if (maps != null && maps.ContainsKey(item.Name))
                    key = maps[item.Name];
                else
                    key = item.Name;
                IPropertyAccessor property = PropertyHelper.GetProperty(source, key);
                if (property != null)
                {
                    property.SetValue(item.GetValue());
                }
            }
            return source;
        }

        /// <summary>
        /// 複製物件為新物件
        /// </summary>
        public static T Clone<T>(this T source) where T : class, new()
        {
            // A null source returns null. Properties are matched by name between source and the
            // new T, and any that T lacks are skipped.
            if (source == null)
                return default(T);
            T target = new T();
            foreach (IPropertyAccessor item in PropertyHelper.GetProperties(source))
            {
                string name = item.Name;
                IPropertyAccessor property = PropertyHelper.GetProperty(target, name);
                if (property != null)
                {
                    property.SetValue(item.GetValue());
                }
            }
            return target;
        }

        public static T Clone<T>(this object source, bool ifSameTypeNotClone = true) where T : class, new()
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // With ifSameTypeNotClone true, an object already of type T is returned itself instead
            // of being copied. A subclass of T is still copied, because the check is an exact type
            // match.
            if (source.GetType() == typeof(T))
            {
                if (ifSameTypeNotClone == true)
                {
                    return (T)source;
                }
            }
            T target = new T();
            foreach (IPropertyAccessor item in PropertyHelper.GetProperties(source))
            {
                string name = item.Name;
                IPropertyAccessor property = PropertyHelper.GetProperty(target, name);
                if (property != null)
                {
                    property.SetValue(item.GetValue());
                }
            }
            return target;
        }

        /// <summary>
        /// 取得型別完整的簡易名稱，它由指定型別的<see cref="Type.Assembly"/>輸出的檔名和<see cref="Type.FullName"/>組成
        /// </summary>
        /// <param name="type"><see cref="Type"/></param>
        /// <returns>型別完整的簡易名稱</returns>
        public static string GetAssemblyQualifiedShortName(this Type type)
        {
            // Example: a type My.Types.Bar loaded from a file Lib.dll gives "My.Types.Bar,Lib".
            // The assembly part is the file name without its extension, not the full assembly
            // name.
            return type.FullName + "," + System.IO.Path.GetFileNameWithoutExtension(type.Assembly.Location);
        }
    }
}
