/*
 * Collects the settings of one query over TModel: filter and include expressions, a sort key, a
 * sort direction, paging values, an optional subtype restriction and a named query. The sort key
 * is given either as a member expression or as a property name. The object only records these
 * choices; applying them is left to whatever reads the properties. New instances start with empty
 * filter and include lists, Enabled as the default status, and paging off unless requested.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace System.Linq
{
    public class QueryOption<TModel> where TModel : class
    {
        public QueryOption() : this(false) { }

        public QueryOption(bool usePagedList)
        {
            UsePagedList = usePagedList;

            DefaultQueryStatus = VisibleEntityStatus.Enabled;

            Wheres = new List<Expression<Func<TModel, bool>>>();
            Includes = new List<Expression<Func<TModel, object>>>();
        }

        public MemberExpression OrderbyExpression { get; private set; }

        public OrderDirections OrderDirection { get; private set; }

        public string NamedQuery { get; set; }

        public string OrderbyProperty { get; private set; }

        public Type LimitType { get; private set; }

        public List<Expression<Func<TModel, bool>>> Wheres { get; private set; }

        public List<Expression<Func<TModel, object>>> Includes { get; private set; }

        public int Page { get; set; }

        public int Take { get; set; }

        public VisibleEntityStatus DefaultQueryStatus { get; set; }

        public bool UsePagedList { get; set; }

        public void OrderBy<TResult>(Expression<Func<TModel, TResult>> orderby, OrderDirections direction = OrderDirections.None)
        {
            if (orderby == null)
            {
                throw new ArgumentNullException("orderby");
            }

            // Only a bare member access is accepted. x => x.Name passes, and x => x.Name.Length
            // passes on its outer member, but x => x.Name.ToUpper() throws.
            if (!(orderby.Body is MemberExpression))
            {
                throw new ArgumentException("必需是MemberExpression");
            }

            OrderbyExpression = (MemberExpression)orderby.Body;
            OrderDirection = direction;
        }

        public void OrderBy<TResult>(string orderby, OrderDirections direction = OrderDirections.None)
        {
            // Sets only the name-based key and keeps any expression set earlier, so both keys can
            // be populated. TResult cannot be inferred from a string, so callers must supply it
            // explicitly.
            OrderbyProperty = orderby;
            OrderDirection = direction;
        }

        public void OfType<TSubModel>() where TSubModel : TModel
        {
            // A later call replaces the earlier subtype.
            LimitType = typeof(TSubModel);
        }

        public bool HasInclude(Expression<Func<TModel, object>> include)
        {
            // A value-type member such as x => x.Count is boxed to object, which gives a Convert
            // node instead of a MemberExpression. Such a member is rejected here and skipped in
            // the list below.
            var memberExpression = include.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("非支援格式");
            }

            var propertyName = memberExpression.Member.Name;

            return Includes.Any(x =>
            {
                var xMemberExpression = x.Body as MemberExpression;
                if (xMemberExpression == null)
                {
                    return false;
                }

                // Matches on the member name only, so x => x.Customer.Orders counts as present
                // when x => x.Orders was included.
                return xMemberExpression.Member.Name == propertyName;

            });
        }
    }
}
