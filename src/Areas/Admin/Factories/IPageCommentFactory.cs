using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

/// <summary>
/// Represents the page comment model factory interface
/// </summary>
public partial interface IPageCommentFactory
{
    /// <summary>
    /// Prepare page comment search model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page comment search model</returns>
    Task<PageCommentSearchModel> PreparePageCommentSearchModelAsync(PageCommentSearchModel searchModel);

    /// <summary>
    /// Prepare paged page comment list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page comment list model</returns>
    Task<PageCommentListModel> PreparePageCommentListModelAsync(PageCommentSearchModel searchModel);

    /// <summary>
    /// Prepare page comment model
    /// </summary>
    /// <param name="model">Page comment model</param>
    /// <param name="cmsPageComment">Page comment</param>
    /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
    /// <returns>Page comment model</returns>
    Task<PageCommentModel> PreparePageCommentModelAsync(PageCommentModel model,
        CMSPageComment cmsPageComment, bool excludeProperties);

    /// <summary>
    /// Prepare page comment search model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page comment search model</returns>
    Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel);

    /// <summary>
    /// Prepare paged page comment list model
    /// </summary>
    /// <param name="searchModel">Search model</param>
    /// <returns>Page comment list model</returns>
    Task<PageCommentListModel> PreparePageCommentListModelAsync(TabContentSearchModel searchModel);
}
