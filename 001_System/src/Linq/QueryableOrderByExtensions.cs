/*
 * Adds OrderBy, OrderByDescending, ThenBy and ThenByDescending to IQueryable<T> for a sort key
 * given as a dotted property path or as a MemberExpression instead of a typed lambda. Both forms
 * end in the private ApplyOrderBy that takes a MemberExpression. It rebuilds a Func<T, TKey>
 * lambda around the expression, finds the matching generic method on Queryable, closes it over T
 * and the key type, and invokes it. The provider therefore sees the same call a written lambda
 * would produce.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace System.Linq
{
    public static class QueryableOrderByExtensions
    {
        /// <summary>
        /// Holds the open generic Queryable method for each OrderMethod; it is filled lazily and
        /// never cleared.
        /// </summary>
        private static IDictionary<OrderMethod, MethodInfo> methodCache = new ConcurrentDictionary<OrderMethod, MethodInfo>();
        private static object _mutex_IQueryableCache = new object();

        private static IOrderedQueryable<T> ApplyOrderBy<T>(IQueryable<T> source, string property, OrderMethod orderMethod)
        {

            // Each segment is a property of the previous segment's type, so "ParentCategory.Name"
            // on Product builds x.ParentCategory.Name. An unknown or empty segment leaves pi null,
            // and Expression.Property throws.
            string[] props = property.Split('.');
            Type type = typeof(T);
            MemberExpression propertyExpression = null;
            foreach (string prop in props)
            {
                // use reflection (not ComponentModel) to mirror LINQ
                PropertyInfo pi = type.GetProperty(prop);
                if (propertyExpression == null)
                {
                    // The first segment roots the chain in a new parameter named x of type T.
                    propertyExpression = Expression.Property(Expression.Parameter(type, "x"), pi);
                }
                else
                {
                    propertyExpression = Expression.Property(propertyExpression, pi);
                }

                type = pi.PropertyType;
            }

            return ApplyOrderBy<T>(source, propertyExpression, orderMethod);
        }

        private static IOrderedQueryable<T> ApplyOrderBy<T>(this IQueryable<T> source, MemberExpression propertyExpression, OrderMethod orderMethod)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            Type type = typeof(T);
            var propertyType = propertyExpression.Type;

            // Walks down nested member accesses to the innermost expression, which must be a
            // lambda parameter. A chain rooted in a captured variable or constant fails the cast.
            Expression root = propertyExpression.Expression;
            while (root is MemberExpression)
            {
                root = ((MemberExpression)root).Expression;
            }
            var param = (ParameterExpression)root;
            // The key type is the member's own type, so an int property gives Func<T, int> with no
            // boxing. The root parameter must be of type T, or Expression.Lambda throws.
            var delegateType = typeof(Func<,>).MakeGenericType(type, propertyType);
            var lambda = Expression.Lambda(delegateType, propertyExpression, new ParameterExpression[] { param });

            if (!methodCache.ContainsKey(orderMethod))
            {
                lock (_mutex_IQueryableCache)
                {
                    // Checked again inside the lock so that concurrent first calls add the entry
                    // only once.
                    if (!methodCache.ContainsKey(orderMethod))
                    {
                        // The filter keeps the overload that takes only the source and key
                        // selector, because the comparer overload has three parameters.
                        // OrderMethod member names must equal the Queryable method names.
                        methodCache.Add(orderMethod, typeof(Queryable).GetMethods()
                        .Single(method =>
                            method.Name == orderMethod.ToString()
                            && method.IsGenericMethodDefinition
                            && method.GetGenericArguments().Length == 2
                            && method.GetParameters().Length == 2));
                    }
                }
            }

            MethodInfo openMethod = methodCache[orderMethod];

            var genericMethod = openMethod.MakeGenericMethod(type, propertyType);

            // ThenBy and ThenByDescending take IOrderedQueryable, so the invoke throws
            // ArgumentException unless the source is already ordered. The OrderBy methods accept
            // any IQueryable.
            return (IOrderedQueryable<T>)genericMethod.Invoke(null, new object[] { source, lambda });
        }

        /// <summary>
        /// Builds the Queryable OrderBy expression using the property 
        /// expression
        /// </summary>
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, MemberExpression property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.OrderBy);
        }

        /// <summary>
        /// Builds the Queryable OrderBy expression using a dotted
        /// property value (e.g. ParentCategory.Name)
        /// </summary>
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source,  string property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.OrderBy);
        }

        /// <summary>
        /// Builds the Queryable OrderByDescending expression using the 
        /// property expression
        /// </summary>
        public static IOrderedQueryable<T> OrderByDescending<T>( this IQueryable<T> source,MemberExpression property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.OrderByDescending);
        }

        /// <summary>
        /// Builds the Queryable OrderByDescending expression using a dotted
        /// property value (e.g. ParentCategory.Name)
        /// </summary>
        public static IOrderedQueryable<T> OrderByDescending<T>(this IQueryable<T> source, string property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.OrderByDescending);
        }

        /// <summary>
        /// Builds the Queryable ThenBy expression using the 
        /// property expression
        /// </summary>
        public static IOrderedQueryable<T> ThenBy<T>(this IQueryable<T> source, MemberExpression property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.ThenBy);
        }

        /// <summary>
        /// Builds the Queryable ThenBy expression using a dotted
        /// property value (e.g. ParentCategory.Name)
        /// </summary>
        public static IOrderedQueryable<T> ThenBy<T>(this IQueryable<T> source, string property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.ThenBy);
        }

        /// <summary>
        /// Builds the Queryable ThenByDescending expression using the 
        /// property expression
        /// </summary>
        public static IOrderedQueryable<T> ThenByDescending<T>(this IQueryable<T> source, MemberExpression property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.ThenByDescending);
        }

        /// <summary>
        /// Builds the Queryable ThenByDescending expression using a dotted
        /// property value (e.g. ParentCategory.Name)
        /// </summary>
        public static IOrderedQueryable<T> ThenByDescending<T>(this IQueryable<T> source, string property)
        {
            return ApplyOrderBy<T>(source, property, OrderMethod.ThenByDescending);
        }

        private enum OrderMethod
        {
            OrderBy,
            OrderByDescending,
            ThenBy,
            ThenByDescending
        }
    }


    /// <summary>
    /// Used by QueryOption, where None is the default direction.
    /// </summary>
    public enum OrderDirections
    {
        /// <summary>
        /// 預設值
        /// </summary>
        None,

        /// <summary>
        /// 漸增
        /// </summary>
        Ascending,

        /// <summary>
        /// 漸減
        /// </summary>
        Descending

    }
}
