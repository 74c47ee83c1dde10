/*
 * General extension methods: membership tests, dictionary accumulation and lookup with integer
 * validation, composition of query expressions, integer comparisons of enum values, property
 * copying between objects and a short assembly-qualified type name. Each method stands alone and
 * keeps no state.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Plus;

namespace System
{
    public static class CoreExtensions
    {

        /// <summary>
        /// 擴充方法，檢查是否在 params 中
        /// </summary>
        /// <typeparam name="T">種類</typeparam>
        /// <param name="source">檢查的值</param>
        /// <param name="args">目標集合</param>
        /// <returns>是否有存在</returns>
        public static bool Exists<T>(this T source, params T[] args)
        {
            // A null params array means no candidates, so false; source itself must not be null,
            // since Equals is called on it.
            if (args == null)
                return false;

            foreach (var action in args)
            {
                if (source.Equals(action))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 加入等量數值
        /// </summary>
        public static void TryAdd<TKey>(this IDictionary<TKey, int> source, TKey key, int value)
        {
            // Accumulates rather than overwrites: with {a: 2}, TryAdd(a, 3) leaves a at 5; a
            // missing key starts at value.
            if (source.ContainsKey(key))
            {
                source[key] += value;
            }
            else
            {
                source.Add(key, value);
            }
        }

        /// <summary>
        /// Returns defaultValue when the dictionary is null, the key is missing or its value is
        /// null; any other value must parse as an int that passes the checks below, or an
        /// ArgumentException is thrown.
        /// </summary>
        public static int TryGetIntValue(this IDictionary<string, string> source, string key, int defaultValue, bool zeroAllowed, int maxValueAllowed)
        {
            if (source == null)
                return defaultValue;

            string item;
            if (source.TryGetValue(key, out item))
            {
                if (item == null)
                    return defaultValue;

                // Halt if the user has provided an invalid integer.
                int result;
                // Non-numeric text and numbers outside the Int32 range both fail TryParse; the
                // message chosen depends only on zeroAllowed.
                if (!int.TryParse(item, out result))
                {
                    if (zeroAllowed)
                        throw new ArgumentException("Value_must_be_non_negative_integer");
                    throw new ArgumentException("Value_must_be_positive_integer");
                }

                // Halt if the user has provided a negative integer.
                if (zeroAllowed && result < 0)
                {
                    throw new ArgumentException("Value_must_be_non_negative_integer");
                }

                // Halt if the user has provided a non-positive integer.
                if (!zeroAllowed && result <= 0)
                {
                    // With zeroAllowed false, "0" is rejected here; with zeroAllowed true, "0" is
                    // returned and "-1" throws at the check above.
                    throw new ArgumentException("Value_must_be_positive_integer");
                }

                // Ensure the value doesn't exceed the maximum allowed.
                if (maxValueAllowed > 0 && result > maxValueAllowed)
                {
                    // A maxValueAllowed of 0 or less disables the cap; with a cap of 100, "150"
                    // throws here while "100" is returned.
                    throw new ArgumentException("Value_too_big");
                }

                return result;
            }
            return defaultValue;
        }

        public static string TryGetValue(this IDictionary<string, string> source, string key, string defaultValue)
        {
            if (source == null)
                return defaultValue;

            string item;
            if (source.TryGetValue(key, out item))
            {
                // A key present with a null value returns null, not defaultValue.
                return item;
            }

            return defaultValue;
        }


        public static IQueryable<T> Combine<T>(this IQueryable<T> source, IEnumerable<Expression<Func<IQueryable<T>, IQueryable<T>>>> exprs) where T : class
        {
            var result = source.AsQueryable();
            if (exprs != null)
            {
                foreach (var expr in exprs)
                {
                    if (expr != null)
                    {
                        // Each expression is compiled on every call and applied to the running
                        // query in list order, so later transforms see the output of earlier ones;
                        // null entries are skipped.
                        result = expr.Compile().Invoke(result);
                    }
                }
            }

            return result;
        }

        public static IQueryable<T> Combine<T>(this IQueryable<T> source, IEnumerable<Expression<Func<T, bool>>> exprs) where T : class
        {
            var result = source.AsQueryable();
            if (exprs != null)
            {
                foreach (var expr in exprs)
                {
                    if (expr != null)
                    {
                        // Chained Where calls, so an item must satisfy every non-null predicate; a
                        // null or empty list returns the query unfiltered.
                        result = result.Where(expr);
                    }
                }
            }

            return result;
        }

        public static bool Contrains(this Enum source, Enum target)
        {
            // True when the two values share at least one set bit, e.g. 5 & 4 = 4 gives true,
            // while a zero target always gives false; values must fit in Int32 or Convert.ToInt32
            // throws OverflowException.
            return (Convert.ToInt32(source) & Convert.ToInt32(target)) > 0;
        }

        public static bool EqualsValue(this Enum source, Enum target)
        {
            return Convert.ToInt32(source) == Convert.ToInt32(target);
        }

        public static bool EqualsValue(this Enum source, int target)
        {
            return Convert.ToInt32(source) == target;
        }

        public static bool EqualsValue(this int source, Enum target)
        {
            return source == Convert.ToInt32(target);
        }

        public static bool EqualsValue(this int? source, Enum target)
        {
            // A null source compares unequal to every enum value, so the result is false.
            return source == Convert.ToInt32(target);
        }

        public static object Inject(this object source, object value, Dictionary<string, string> maps = null)
        {

            // Copies each property of value onto the source property of the same name, or of the
            // name maps gives for it; properties with no match on source (GetProperty returns
            // null) are skipped.
            foreach (var item in PropertyHelper.GetProperties(value))
            {
                var name = item.Name;
                if (maps != null && maps.ContainsKey(item.Name))
                {
                    name = maps[item.Name];
                }

                var prop = PropertyHelper.GetProperty(source, name);

                if (prop != null)
                {
                    prop.SetValue(item.GetValue());
                }
            }
            // Returns source itself so calls can be chained.
            return source;
        }
            

        public static string GetAssemblyQualifiedShortName(this Type type)
        {
            // Builds "FullName,FileName" from the assembly's file on disk, e.g. type Lib.Foo
            // loaded from Lib.Core.dll gives "Lib.Foo,Lib.Core"; no version, culture or key is
            // included.
            return type.FullName + "," + System.IO.Path.GetFileNameWithoutExtension(type.Assembly.Location);
        }
    }
}
