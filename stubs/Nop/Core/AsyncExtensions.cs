// Stand-in for nopCommerce 4.90 (served by no package registry): async helpers over queries and sequences.
using Nop.Core;

namespace System.Linq;

/// <summary>
/// Every method here runs the query synchronously and returns an already completed task, unlike
/// nopCommerce, whose versions await the LinqToDB async query methods.
/// </summary>
public static class AsyncIQueryableExtensions
{
    public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source) => Task.FromResult(source.ToList());
    public static Task<T[]> ToArrayAsync<T>(this IQueryable<T> source) => Task.FromResult(source.ToArray());
    public static Task<T> FirstAsync<T>(this IQueryable<T> source) => Task.FromResult(source.First());
    public static Task<T> FirstAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.First(predicate));
    public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source) => Task.FromResult(source.FirstOrDefault());
    public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.FirstOrDefault(predicate));
    public static Task<bool> AnyAsync<T>(this IQueryable<T> source) => Task.FromResult(source.Any());
    public static Task<bool> AnyAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.Any(predicate));
    public static Task<int> CountAsync<T>(this IQueryable<T> source) => Task.FromResult(source.Count());

    public static Task<IPagedList<T>> ToPagedListAsync<T>(this IQueryable<T> source, int pageIndex, int pageSize, bool getOnlyTotalCount = false)
    {
        pageSize = Math.Max(pageSize, 1);
        var count = source.Count();
        var items = getOnlyTotalCount ? new List<T>()
            : source.Skip((int)Math.Min((long)pageIndex * pageSize, int.MaxValue)).Take(pageSize).ToList();
        return Task.FromResult<IPagedList<T>>(new PagedList<T>(items, pageIndex, pageSize, count));
    }
}

public static class AsyncIEnumerableExtensions
{
    public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
    {
        foreach (var item in source)
            yield return await selector(item);
    }

    public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
    {
        await foreach (var item in source)
            yield return await selector(item);
    }
}
