// Stand-in for nopCommerce 4.90 (served by no package registry): shared query filter of ACL and store mapping.
using System.Linq.Expressions;

namespace Nop.Services;

internal static class MappingFilter
{
    /// <summary>e => !e.{flagProperty} || allowedIds.Contains(e.Id), over the entity's own properties so that linq2db maps them.</summary>
    public static IQueryable<TEntity> Where<TEntity>(IQueryable<TEntity> query, string flagProperty, List<int> allowedIds)
    {
        var e = Expression.Parameter(typeof(TEntity), "e");
        var flag = Expression.Property(e, typeof(TEntity).GetProperty(flagProperty)!);
        var id = Expression.Property(e, typeof(TEntity).GetProperty("Id")!);
        var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { typeof(int) }, Expression.Constant(allowedIds), id);
        return query.Where(Expression.Lambda<Func<TEntity, bool>>(Expression.OrElse(Expression.Not(flag), contains), e));
    }
}
