using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Domain;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

public partial interface IPageModelFactory
{
    Task<PageSearchModel> PreparePageSearchModelAsync(PageSearchModel searchModel);
    Task<PageListModel> PreparePageListModelAsync(PageSearchModel searchModel);
    Task<PageModel> PreparePageModelAsync(PageModel model, CMSPage cmsPage, bool excludeProperties, IList<CMSPage> allGroupedPages = null);
    Task<PageProductListModel> PreparePageProductListModelAsync(PageProductSearchModel searchModel);
    Task<PageCategoryListModel> PreparePageCategoryListModelAsync(PageCategorySearchModel searchModel);
    Task<PageManufacturerListModel> PreparePageManufacturerListModelAsync(PageManufacturerSearchModel searchModel);
    Task<ChildSimplePageListModel> PrepareChildSimplePageListModelAsync(ChildSimplePageSearchModel searchModel);
    Task<ChildGroupedPageListModel> PrepareChildGroupedPageListModelAsync(ChildGroupedPageSearchModel searchModel);
    Task<ParentGroupedPageListModel> PrepareParentGroupedPageListModelAsync(ParentGroupedPageSearchModel searchModel);
    Task<AddPopUpPageModel> PrepareAddPopUpPageModelAsync(AddPopUpPageModel searchModel);
    Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel);
    Task<PageListModel> PreparePageListModelAsync(TabContentSearchModel searchModel);
}
