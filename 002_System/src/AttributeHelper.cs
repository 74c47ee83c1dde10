/*
 * Reads attributes from enum values and members, and tests whether types or members carry a given
 * set of attribute types. GetAttribute results are cached in a static two-level dictionary, per
 * attribute type and then per enum value or MemberInfo, including null when the attribute is
 * absent. Reads and writes of that cache take a lock. The HasAttribute overloads reduce an
 * instance, an expression or a member to a MemberInfo, then compare exact attribute types in
 * CompareAttributies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System
{
    public static class AttributeHelper
    {
        /// <summary>
        /// The outer key is the requested attribute type, and the inner key is the boxed enum value
        /// or the MemberInfo.
        /// </summary>
        static Dictionary<Type, Dictionary<object, Attribute>> cache;

        static AttributeHelper()
        {
            cache = new Dictionary<Type, Dictionary<object, Attribute>>();
        }

        /// <summary>
        /// Scans non-GAC assemblies whose full name starts with a fixed prefix. A type is kept only
        /// if it carries every listed attribute, counting inherited attributes.
        /// </summary>
        public static IEnumerable<Type> FindAssignTypes(params Type[] vaildAttrs)
        {
            var list = new List<Type>();
            var assemblies = Reflector.GetAssemblies(false, x => x.FullName.StartsWith("Tallalia."));
            foreach (var asm in assemblies)
            {
                Type[] types = asm.GetTypes();
                foreach (Type type in types)
                {
                    if (HasAttribute(type, vaildAttrs))
                    {
                        list.Add(type);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// A null type or key counts as a miss, so nothing is looked up for it.
        /// </summary>
        static bool GetCache(Type type, object key, out Attribute value)
        {
            if (type == null || key == null)
            {
                value = null;
                return false;
            }
            else
            {
                lock (cache)
                {
                    Dictionary<object, Attribute> typeCache = null;
                    if (!cache.TryGetValue(type, out typeCache))
                    {
                        value = null;
                        return false;
                    }
                    else
                    {
                        return typeCache.TryGetValue(key, out value);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the inner dictionary the first time an attribute type is stored.
        /// </summary>
        static void SetCache(Type type, object key, Attribute attr)
        {
            lock (cache)
            {
                Dictionary<object, Attribute> typeCache = null;
                if (!cache.TryGetValue(type, out typeCache))
                {
                    typeCache = new Dictionary<object, Attribute>();
                    cache.Add(type, typeCache);
                }

                typeCache[key] = attr;
            }
        }

        #region 取特性
        /// <summary>
        /// 取得列舉值的Attribute
        /// </summary>
        /// <param name="value">列舉列</param>
        public static T GetAttribute<T>(Enum value) where T : Attribute
        {
            Attribute ret = null;
            // The enum value itself is the cache key, so each distinct value is resolved by
            // reflection only once.
            if (!GetCache(typeof(T), value, out ret))
            {
                Type type = value.GetType();
                // The field is found by the value's ToString(). For a [Flags] enum with A=1 and
                // B=2, the value 3 prints as "A, B", no field has that name, and the
                // ArgumentException is thrown.
                FieldInfo field = type.GetField(value.ToString());
                if (field == null)
                {
                    throw new ArgumentException("Type:" + type.FullName + "沒有" + value.ToString());
                }
                ret = (Attribute)(field.GetCustomAttributes(typeof(T), true)).FirstOrDefault();
                // A missing attribute is cached as null, so later calls return null without
                // reflecting again.
                SetCache(typeof(T), value, ret);
            }

            return (T)ret;
        }

        /// <summary>
        /// 取得型別的Attribute
        /// </summary>
        /// <param name="type">型別</param>
        public static T GetAttribute<T>(MemberInfo type) where T : Attribute
        {
            Attribute ret = null;
            if (!GetCache(typeof(T), type, out ret))
            {
                // inherit is true, so attributes inherited from base types or overridden members
                // are included.
                ret = (Attribute)(type.GetCustomAttributes(typeof(T), true)).FirstOrDefault();
                SetCache(typeof(T), type, ret);
            }

            return (T)ret;
        }

        /// <summary>
        /// 取得列舉值的Attribute
        /// </summary>
        /// <param name="value">列舉列</param>
        public static IEnumerable<T> GetAttributes<T>(Enum value) where T : Attribute
        {
            // Not cached. An undefined or combined value has no field, and GetCustomAttributes
            // then throws NullReferenceException.
            Type type = value.GetType();
            FieldInfo field = type.GetField(value.ToString());
            return field.GetCustomAttributes(typeof(T), true).Cast<T>();
        }

        /// <summary>
        /// 取得方法的 Attribute
        /// </summary>
        /// <param name="type">方法的 MemberInfo</param>
        public static IEnumerable<T> GetAttributes<T>(MemberInfo type) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), true).Cast<T>();
        }
        #endregion

        /// <summary>
        /// 確認型別是否具有某些 Attribute
        /// </summary>
        /// <param name="instance">物件實體</param>
        /// <param name="vaildAttrs">標記檢查的 Attribute</param>
        public static bool HasAttribute(object instance, params Type[] vaildAttrs)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance is null");
            }

            return HasAttribute(instance.GetType(), vaildAttrs);
        }

        /// <summary>
        /// 確認型別是否具有某些 Attribute
        /// </summary>
        /// <param name="expr">物件實體</param>
        /// <param name="vaildAttrs">標記檢查的 Attribute</param>
        public static bool HasAttribute<T>(Expression<Action<T>> expr, params Type[] vaildAttrs)
        {
            // A method-call body yields its MethodInfo. GetMemberInfo returns null for a body that
            // is no member, call, conversion or parameter, and the MemberInfo overload then throws
            // NullReferenceException.
            MemberInfo member = GetMemberInfo(expr.Body);
            return HasAttribute(member, vaildAttrs);
        }

        /// <summary>
        /// 確認屬性或方法是否具有某些 Attribute
        /// </summary>
        /// <param name="expr">物件實體</param>
        /// <param name="vaildAttrs">標記檢查的 Attribute</param>
        public static bool HasAttribute<T>(Expression<Func<T, object>> expr, params Type[] vaildAttrs)
        {
            MemberInfo member = GetMemberInfo(expr.Body);
            return HasAttribute(member, vaildAttrs);
        }

        /// <summary>
        /// 確認屬性或方法是否具有某些 Attribute
        /// </summary>
        /// <param name="member">屬性或方法的 MemberInfo</param>
        /// <param name="vaildAttrs">標記檢查的 Attribute</param>
        public static bool HasAttribute(MemberInfo member, params Type[] vaildAttrs)
        {
            var allAttrs = member.GetCustomAttributes(true);
            return CompareAttributies(vaildAttrs, allAttrs);
        }

        /// <summary>
        /// Every requested type must appear exactly among the actual attribute types, so subclasses
        /// of a requested attribute do not count. An empty vaildAttrs returns true. For example,
        /// requesting {A, B} when only A is present returns false.
        /// </summary>
        public static bool CompareAttributies(Type[] vaildAttrs, object[] actualAttrIns)
        {
            Type[] allAttrTypes = actualAttrIns.Select(x => x.GetType()).ToArray();

            bool isOk = true;
            foreach (Type type in vaildAttrs)
            {
                if (!allAttrTypes.Contains(type))
                {
                    isOk = false;
                }
            }

            return isOk;
        }

        /// <summary>
        /// 從Expression中取出MemberInfo
        /// </summary>
        static MemberInfo GetMemberInfo(Expression expr)
        {
            switch (expr.NodeType)
            {
                case ExpressionType.MemberAccess:
                    return ((MemberExpression)expr).Member;
                case ExpressionType.Call:
                    return ((MethodCallExpression)expr).Method;
                case ExpressionType.Convert:
                    return GetMemberInfo(((UnaryExpression)expr).Operand);
                default:
                    // For a lambda such as x => x, the body is the parameter itself, and its Type,
                    // which is a MemberInfo, is returned.
                    if (expr.NodeType == ExpressionType.Parameter)
                    {
                        return expr.Type;
                    }
                    break;
            }

            return null;
        }
    }
}
