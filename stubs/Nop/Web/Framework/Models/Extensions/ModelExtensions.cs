// Stand-in for nopCommerce 4.90 (served by no package registry): grid helpers for list models.
using Nop.Core;

namespace Nop.Web.Framework.Models.Extensions;

public static class ModelExtensions
{
    public static IPagedList<T> ToPagedList<T>(this IList<T> list, BaseSearchModel searchModel) =>
        new PagedList<T>(list, searchModel.Page - 1, searchModel.PageSize);

    public static async Task<TListModel> PrepareToGridAsync<TListModel, TModel, TObject>(this TListModel listModel,
        BaseSearchModel searchModel, IPagedList<TObject> objectList, Func<IAsyncEnumerable<TModel>> dataFillFunction)
        where TListModel : BasePagedListModel<TModel> where TModel : BaseNopModel
    {
        ArgumentNullException.ThrowIfNull(listModel);
        var data = new List<TModel>();
        await foreach (var item in dataFillFunction())
            data.Add(item);
        listModel.Data = data;
        listModel.Draw = searchModel?.Draw;
        listModel.RecordsTotal = objectList?.TotalCount ?? 0;
        listModel.RecordsFiltered = listModel.RecordsTotal;
        return listModel;
    }
}
