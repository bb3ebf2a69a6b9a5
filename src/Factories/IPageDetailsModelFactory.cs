using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Models;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;

namespace MelveVo.Plugin.Misc.CMSManager.Factories;

/// <summary>
/// Represents the page details model factory
/// </summary>
public partial interface IPageDetailsModelFactory
{
    /// <summary>
    /// Prepare CMSManager template view path
    /// </summary>
    /// <param name="page">Page</param>
    /// <returns>CMSManager template view path</returns>
    Task<string> PreparePageTemplateViewPathAsync(CMSPage page);

    /// <summary>
    /// Prepare the page overview model
    /// </summary>
    /// <param name="pages">List of page</param>
    /// <param name="preparePictureModel">Whether to prepare the picture model</param>
    /// <param name="pageThumbPictureSize">Page thumb picture size (longest side); pass null to use the default value of media settings</param>
    /// <param name="descriptionCharSize">Page Description prepared for header</param>
    /// <returns>List of the page overview model</returns>
    Task<IEnumerable<PageOverviewModel>> PreparePageOverviewModelsAsync(IEnumerable<CMSPage> pages,
        bool preparePictureModel = true,
        int? pageThumbPictureSize = null, int? descriptionCharSize = null);

    /// <summary>
    /// Prepare the page navigation model
    /// </summary>
    /// <param name="pageId">Current page identifier</param>
    /// <param name="pages">List of all pages</param>
    /// <returns>Current page with filtered child pages</returns>
    Task<IList<PageNavigationItemModel>> PreparePageNavigationItemModelAsync(int pageId, IList<PageNavigationItemModel> result, IList<CMSPage> pages);

    /// <summary>
    /// Prepare the simple page details themes
    /// </summary>
    /// <param name="model">Page details model</param>
    /// <param name="page">Page</param>
    /// <returns>Page details model</returns>
    Task<SimplePageDetailsModel> PrepareSimplePageDetailsModelAsync(SimplePageDetailsModel model,
        CMSPage page,
        bool prepareComments = false);

    /// <summary>
    /// Prepare the grouped page details themes
    /// </summary>
    /// <param name="model">Page details model</param>
    /// <param name="page">Page</param>
    /// <returns>Page details model</returns>
    Task<GroupedPageDetailsModel> PrepareGroupedPageDetailsModelAsync(GroupedPageDetailsModel model,
        CMSPage page, PagePagingFilteringModel command);

    /// <summary>
    /// Prepare the page breadcrumb model
    /// </summary>
    /// <returns>Page breadcrumb model</returns>
    Task<PageBreadCrumbModel> PrepareListingBreadCrumbModelAsync(string currentName = null, string currentRouteName = null, object currentRouteValues = null);
}
