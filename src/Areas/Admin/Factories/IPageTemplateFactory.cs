using MelveVo.Plugin.Misc.CMSManager.Models.Admin;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

/// <summary>
/// Represents the page template model factory interface
/// </summary>
public partial interface IPageTemplateFactory
{
    /// <summary>
    /// Prepare page template search model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page template search model</returns>
    Task<PageTemplateSearchModel> PreparePageTemplateSearchModelAsync(PageTemplateSearchModel searchModel);

    /// <summary>
    /// Prepare paged info page template list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page template list model</returns>
    Task<PageTemplateListModel> PreparePageTemplateListModelAsync(PageTemplateSearchModel searchModel);
}
