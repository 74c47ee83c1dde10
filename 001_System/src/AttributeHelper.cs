/*
 * Reads custom attributes from types, members and enum values, and tests whether members carry a
 * required set of attribute types. Single-attribute lookups are memoised in a two-level dictionary
 * through GetCache and SetCache. The plural GetAttributes methods and the HasAttribute family
 * always read fresh. The expression overloads first turn a lambda body into a MemberInfo, and
 * FindAssignTypes applies the same test to every type in the selected assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Plus;
using System.Reflection;

namespace System
{
    public static class AttributeHelper
    {
        /// <summary>
        /// The outer key is the requested attribute type and the inner key is the enum value or
        /// MemberInfo. A null entry records that the attribute was absent, so that miss is not
        /// looked up again.
        /// </summary>
        private static Dictionary<Type, Dictionary<object, Attribute>> cache;

        static AttributeHelper()
        {
            cache = new Dictionary<Type, Dictionary<object, Attribute>>();
        }

        public static IEnumerable<Type> FindAssignTypes(params Type[] vaildAttrs)
        {
            var list = new List<Type>();
            // Only assemblies whose full name starts with the fixed prefix are scanned; a type is
            // kept when it carries every listed attribute.
            foreach (var asm in Reflectior.GetAssemblies(false, x => x.FullName.StartsWith("Tallalia.")))
            {
                foreach (var type in asm.GetTypes())
                {
                    // A Type argument binds to the MemberInfo overload rather than the object one,
                    // so the type's own attributes are checked.
                    if (AttributeHelper.HasAttribute(type, vaildAttrs))
                    {
                        list.Add(type);
                    }
                }
            }

            return list;
        }


        private static bool GetCache(Type type, object key, out Attribute value)
        {
            // A null type or key counts as a miss.
            if (type == null || key == null)
            {
                value = null;
                return false;
            }
            lock (cache)
            {
                Dictionary<object, Attribute> typeCache = null;
                if (!cache.TryGetValue(type, out typeCache))
                {
                    value = null;
                    return false;
                }
                return typeCache.TryGetValue(key, out value);
            }
        }

        private static void SetCache(Type type, object key, Attribute attr)
        {
            Dictionary<object, Attribute> typeCache;
            // The lock on the outer dictionary makes sure the inner dictionary for a new attribute
            // type is created once.
            lock (cache)
            {
                typeCache = null;
                if (!cache.TryGetValue(type, out typeCache))
                {
                    typeCache = new Dictionary<object, Attribute>();
                    cache.Add(type, typeCache);
                }
                typeCache[key] = attr;
            }

        }
        public static T GetAttribute<T>(Enum value) where T : Attribute
        {
            Attribute attribute = null;
            if (!GetCache(typeof(T), value, out attribute))
            {
                Type type = value.GetType();
                // The enum value is resolved to its field by name. An undefined or combined flags
                // value, such as (Color)99 whose name is "99", has no field and throws
                // ArgumentException.
                FieldInfo field = type.GetField(value.ToString());
                if (field == null)
                    throw new ArgumentException("Type:" + type.FullName + "沒有" + value.ToString());
                // Inherited attributes are included and only the first match is kept; when none is
                // found the result is null.
                attribute = field.GetCustomAttributes(typeof(T), true).FirstOrDefault() as T;
                SetCache(typeof(T), value, attribute);
            }

            return (T)attribute;
        }

        public static T GetAttribute<T>(MemberInfo type) where T : Attribute
        {
            Attribute attribute = null;
            if (!GetCache(typeof(T), type, out attribute))
            {

                attribute = type.GetCustomAttributes(typeof(T), true).FirstOrDefault() as T;
                SetCache(typeof(T), type, attribute);

            }

            return (T)attribute;
        }


        public static IEnumerable<T> GetAttributes<T>(Enum value) where T : Attribute
        {
            Type type = value.GetType();
            // Uncached; returns every matching attribute, possibly none.
            return type.GetField(value.ToString()).GetCustomAttributes(typeof(T), true).Cast<T>();
        }

        public static IEnumerable<T> GetAttributes<T>(MemberInfo type) where T : Attribute
        {

            return type.GetCustomAttributes(typeof(T), true).Cast<T>();
        }


        #region HasAttribute
        public static bool HasAttribute(object instance, params Type[] vaildAttrs)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance is null");
            }

            return HasAttribute(instance.GetType(), vaildAttrs);
        }

        public static bool HasAttribute<T>(Expression<Action<T>> expr, params Type[] vaildAttrs)
        {
            MemberInfo member = GetMemberInfo(expr.Body);
            return HasAttribute(member, vaildAttrs);
        }

        public static bool HasAttribute<T>(Expression<Func<T, object>> expr, params Type[] vaildAttrs)
        {
            MemberInfo member = GetMemberInfo(expr.Body);
            return HasAttribute(member, vaildAttrs);
        }

        public static bool HasAttribute(MemberInfo member, params Type[] vaildAttrs)
        {
            object[] actual = member.GetCustomAttributes(true);
            return CompareAttributies(vaildAttrs, actual);
        }

        public static bool CompareAttributies(Type[] vaildAttrs, object[] actualAttrIns)
        {
            // Runtime types must match exactly, so a subclass of a required attribute does not
            // count. Required [A, B] against actual [A] gives false, and an empty required list
            // gives true.
            Type[] actual = actualAttrIns.Select(x => x.GetType()).ToArray();
            var ok = true;
            foreach (Type attr in vaildAttrs)
            {
                if (!actual.Contains(attr))
                    ok = false;
            }
            return ok;
        }

        #endregion

        /// <summary>
        /// A parameter body maps to the parameter's type, member access to the member, a call to
        /// the method, and a conversion, such as a boxed value-type property, to what it converts.
        /// Any other body gives null, and HasAttribute then throws NullReferenceException.
        /// </summary>
        static MemberInfo GetMemberInfo(Expression expr)
        {
            switch (expr.NodeType)
            {
                case ExpressionType.Parameter:
                    return expr.Type;
                case ExpressionType.MemberAccess:
                    return (expr as MemberExpression).Member;
                case ExpressionType.Call:
                    return (expr as MethodCallExpression).Method;
                case ExpressionType.Convert:
                    return GetMemberInfo((expr as UnaryExpression).Operand);
                default:
                    return null;
            }
        }

    }
}
