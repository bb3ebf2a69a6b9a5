/*
 * Builds the admin grid models for page templates. The search step sets the grid page size and
 * fills the page-type choices from the PageType enum. The list step loads the templates through
 * the template service, pages them by the search model's paging values, and maps each one to a
 * PageTemplateModel with a localized page-type name.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Services;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Models.Extensions;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

/// <summary>
/// Represents the page template model factory implementation
/// </summary>
public class PageTemplateFactory : IPageTemplateFactory
{
    #region Fields

    private readonly IPageTemplateService _pageTemplateService;
    private readonly ILocalizationService _localizationService;

    #endregion

    #region Ctor

    public PageTemplateFactory(IPageTemplateService pageTemplateService, ILocalizationService localizationService)
    {
        _pageTemplateService = pageTemplateService;
        _localizationService = localizationService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prepare page template search model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page template search model</returns>
    public virtual async Task<PageTemplateSearchModel> PreparePageTemplateSearchModelAsync(PageTemplateSearchModel searchModel)
    {
        // A null search model throws ArgumentNullException instead of returning a partly prepared
        // model.
        ArgumentNullException.ThrowIfNull(searchModel);

        searchModel.SetGridPageSize();
        // ToSelectListAsync(false) lists the PageType values without marking SimplePage, the value
        // it is called on, as selected.
        foreach (var item in await PageType.SimplePage.ToSelectListAsync(false))
            searchModel.AvailablePageTypes.Add(item);

        return searchModel;
    }

    /// <summary>
    /// Prepare paged info list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Info list model</returns>
    public virtual async Task<PageTemplateListModel> PreparePageTemplateListModelAsync(PageTemplateSearchModel searchModel)
    {
        ArgumentNullException.ThrowIfNull(searchModel);

        // The full template list is fetched first and then paged in memory using the search model;
        // for example, page 2 with size 10 over 25 templates yields templates 11 to 20.
        var templates = (await _pageTemplateService.GetAllPageTemplatesAsync(0)).ToPagedList(searchModel);

        // The grid gets the paging totals from templates. The lambda maps only the current page's
        // items, adding each template's PageType as localized text for the grid column.
        return await new PageTemplateListModel().PrepareToGridAsync(searchModel, templates, () => templates.SelectAwait(async x =>
        {
            var model = x.ToModel<PageTemplateModel>();
            model.PageTypeName = await _localizationService.GetLocalizedEnumAsync(x.PageType);
            return model;
        }));
    }
    #endregion
}
