/*
 * Collects query settings for a TModel query without running anything: filter lambdas, include
 * lambdas, one ordering, an optional subtype restriction, paging numbers and tracking flags.
 * Ordering and subtype can only be set through OrderBy and OfType. The lists are created once by
 * the constructor and filled by adding to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System.Linq
{
    public class QueryOption<TModel>
        where TModel : class
    {
        private MemberExpression orderbyExpression;
        private OrderDirections orderDirection;
        private string orderbyProperty;
        private Type limitType;
        private List<Expression<Func<TModel, bool>>> wheres;

        private List<Expression<Func<TModel, object>>> includes;
        private int page;
        private int take;
        private bool isNoAttech;
        private bool isNoTracking;
        private bool usePagedList;

        public QueryOption()
            : this(false)
        {

        }

        /// <summary>
        /// Wheres and Includes start empty and can never be replaced or set to null; IsNoTracking
        /// starts false.
        /// </summary>
        public QueryOption(bool usePagedList)
        {
            this.UsePagedList = usePagedList;
            this.Wheres = new List<Expression<Func<TModel, bool>>>();
            this.Includes = new List<Expression<Func<TModel, object>>>();
            this.IsNoTracking = false;
        }


        public MemberExpression OrderbyExpression
        {
            get { return orderbyExpression; }
            private set { orderbyExpression = value; }
        }

        public OrderDirections OrderDirection
        {
            get { return orderDirection; }
            private set { orderDirection = value; }
        }


        public string OrderbyProperty
        {
            get { return orderbyProperty; }
            private set { orderbyProperty = value; }
        }

        public Type LimitType
        {
            get { return limitType; }
            private set { limitType = value; }
        }

        public List<Expression<Func<TModel, bool>>> Wheres
        {
            get { return wheres; }
            private set { wheres = value; }
        }

        public List<Expression<Func<TModel, object>>> Includes
        {
            get { return includes; }
            private set { includes = value; }
        }
        /// <summary>
        /// Page and Take have no range check, so zero or negative values are stored as given.
        /// </summary>
        public int Page
        {
            get { return page; }
            set { page = value; }
        }

        public int Take
        {
            get { return take; }
            set { take = value; }
        }

        public bool IsNoAttech
        {
            get { return isNoAttech; }
            set { isNoAttech = value; }
        }

        public bool IsNoTracking
        {
            get { return isNoTracking; }
            set { isNoTracking = value; }
        }

        public bool UsePagedList
        {
            get { return usePagedList; }
            set { usePagedList = value; }
        }

        /// <summary>
        /// Only a plain member access such as x =&gt; x.Name is accepted; a method call or
        /// arithmetic body throws ArgumentException. The stored expression keeps the lambda's
        /// parameter at its root, which QueryableOrderByExtensions requires.
        /// </summary>
        public void OrderBy<TResult>(Expression<Func<TModel, TResult>> orderby, OrderDirections direction = OrderDirections.None)
        {
            if (orderby == null)
            {
                throw new ArgumentNullException("orderby");
            }

            if (!(orderby.Body is MemberExpression))
            {
                throw new ArgumentException("必需是MemberExpression");
            }
            this.OrderbyExpression = (MemberExpression)orderby.Body;
            this.OrderDirection = direction;

        }
        /// <summary>
        /// Stores a property name, and the string ordering extensions accept dotted paths. Setting
        /// one form of ordering does not clear the other, so both can be set at once.
        /// </summary>
        public void OrderBy<TResult>(string orderby, OrderDirections direction = OrderDirections.None)
        {
            this.OrderbyProperty = orderby;
            this.OrderDirection = direction;

        }

        /// <summary>
        /// Records only the subtype; nothing is filtered here.
        /// </summary>
        public void OfType<TSubModel>() where TSubModel : TModel
        {
            LimitType = typeof(TSubModel);
        }

        /// <summary>
        /// Matching uses only the final member name, so x =&gt; x.Owner.Name and x =&gt; x.Name
        /// count as the same include. A value-type property boxed to object has a conversion body
        /// instead of a member access. Passed as the argument it throws, and stored entries of that
        /// form never match.
        /// </summary>
        public bool HasInclude(Expression<Func<TModel, object>> include)
        {
            var body = include.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("非支援格式");
            }

            var propertyName = body.Member.Name;

            return Includes.Any(x =>
            {
                var s = x.Body as MemberExpression;
                if (s == null)
                {
                    return false;
                }

                return s.Member.Name == propertyName;
            });
        }
    }
}
