using System.Linq;
using System.Linq.Expressions;

namespace TestMaker.Framework.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Orders ascending by the named property; on a query that is already ordered it adds a
        /// tie-break instead of replacing the order.
        /// </summary>
        public static IQueryable<T> Sort<T>(this IQueryable<T> source, string propertyName)
        {
            var parameter = Expression.Parameter(typeof(T), "w");
            var property = Expression.Property(parameter, propertyName);
            var isOrdered = typeof(IOrderedQueryable<T>).IsAssignableFrom(source.Expression.Type);

            var call = Expression.Call(
                typeof(Queryable),
                isOrdered ? nameof(Queryable.ThenBy) : nameof(Queryable.OrderBy),
                new[] { typeof(T), property.Type },
                source.Expression,
                Expression.Quote(Expression.Lambda(property, parameter)));

            return source.Provider.CreateQuery<T>(call);
        }

        /// <summary>
        /// Counts every row before it skips and takes one page.
        /// </summary>
        public static IQueryable<T> Paginate<T>(this IQueryable<T> source, int skip, int take, out int total)
        {
            total = source.Count();

            return source.Skip(skip).Take(take);
        }
    }
}
