/*
 * Keeps the plugin's display strings in one static name-to-text table and writes it through
 * nopCommerce's localization service. Installing writes every entry, and updating repeats the
 * install exactly. Uninstalling removes the listed names and then every resource under a prefix
 * the caller gives. The service comes from EngineContext because a static class has no constructor
 * injection, so these methods need the engine to be running. The same table drives both writing
 * and deleting, so a name added to it is installed and later removed with no other change.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Misc.CMSManager;

/// <summary>
/// Installs, updates and removes the locale resources the plugin reads
/// </summary>
public static class InstallLocaleResources
{
    #region Fields

    /// <summary>
    /// Keys are resource names and values are English texts. Because the initializer uses the
    /// indexer form, a repeated key would silently keep only its last value rather than throw as
    /// Add would. Values holding {0} or {1} are composite format strings, so callers must supply
    /// that many arguments. The Enums.&lt;full type name&gt;.&lt;member&gt; keys follow the names
    /// nopCommerce's enum localization builds from an enum's type and value. Renaming PageType or
    /// PageSortingEnum, moving them to another namespace or renaming a member changes the names
    /// looked up, and those entries would then stop matching.
    /// </summary>
    private static readonly Dictionary<string, string> _resources = new()
    {
        //admin menu and configuration
        ["Plugins.MelveVo.CMSManager.Admin.Menu.Header"] = "CMS Manager",
        ["Plugins.MelveVo.CMSManager.Admin.Menu.Pages"] = "Pages",
        ["Plugins.MelveVo.CMSManager.Admin.Menu.Templates"] = "Page templates",
        ["Plugins.MelveVo.CMSManager.Admin.Menu.Comments"] = "Page comments",
        ["Plugins.MelveVo.CMSManager.Admin.Menu.Configure"] = "Configuration",
        ["CMSManager.Configuration.Saved"] = "The settings have been saved.",
        ["CMSManager.Configuration.Info.UpdateMenuRootSeNameUnchanged"] = "The root SEO name \"{0}\" is not available, \"{1}\" is used.",
        ["MelveVo.CMSManager.Admin.Configuration.ExtendTrialSucsess"] = "The trial period has been extended.",
        ["Plugins.ZENDATRA.CMSManager.RootPageTitle.Default"] = "Pages",
        ["MelveVoCMSManager.Pages"] = "Pages",

        //settings
        ["Admin.MelveVo.CMSManager.Settings.Enabled"] = "Enabled",
        ["Admin.MelveVo.CMSManager.Settings.RootPageTitle"] = "Root page title",
        ["Admin.MelveVo.CMSManager.Settings.RootPageDescription"] = "Root page description",
        ["Admin.MelveVo.CMSManager.Settings.RootPageMetaKeywords"] = "Root page meta keywords",
        ["Admin.MelveVo.CMSManager.Settings.RootPageMetaDescription"] = "Root page meta description",
        ["Admin.MelveVo.CMSManager.Settings.RootPageMetaTitle"] = "Root page meta title",
        ["Admin.MelveVo.CMSManager.Settings.RootSeName"] = "Root SEO name",
        ["Admin.MelveVo.CMSManager.Settings.showDebugInfo"] = "Show debug info",
        ["Admin.MelveVo.CMSManager.Settings.SerialNumber"] = "Serial number",
        ["Admin.MelveVo.CMSManager.Settings.StoreUrl"] = "Store URL",
        ["Admin.MelveVo.CMSManager.Settings.PageSize"] = "Page size",
        ["Admin.MelveVo.CMSManager.Settings.ThumbPictureSize"] = "Thumb picture size",
        ["Admin.MelveVo.CMSManager.Settings.CharsInSmallDescription"] = "Characters in short description",
        ["Admin.MelveVo.CMSManager.Settings.IncludeInTopMenu"] = "Include in top menu",
        ["Admin.MelveVo.CMSManager.Settings.ProductDetailsPageSize"] = "Pages on product details",
        ["Admin.MelveVo.CMSManager.Settings.ProductPagePagesPerPage"] = "Pages per page on product page",
        ["Admin.MelveVo.CMSManager.Settings.PageSearchTermMinimumLength"] = "Search term minimum length",
        ["Admin.MelveVo.CMSManager.Settings.SearchInBodyByDefault"] = "Search in body by default",
        ["Admin.MelveVo.CMSManager.Settings.EnablePagesOnHomePage"] = "Show pages on home page",
        ["Admin.MelveVo.CMSManager.Settings.HomePageCMSPagesPerPage"] = "Pages per page on home page",
        ["Admin.MelveVo.CMSManager.Settings.ShowNumberOfPagesInTheCategoryTree"] = "Show number of pages in the tree",
        ["Admin.MelveVo.CMSManager.Settings.IncludeParentPathInPageUrl"] = "Include parent path in page URL",
        ["Admin.MelveVo.CMSManager.Settings.IncludeRootSeNameInPageUrl"] = "Include root SEO name in page URL",
        ["Admin.MelveVo.CMSManager.Settings.IncludeInHtmlSitemap"] = "Include in HTML sitemap",
        ["Admin.MelveVo.CMSManager.Settings.IncludeHomePageInBreadcrumb"] = "Include home page in breadcrumb",
        ["Admin.MelveVo.CMSManager.Settings.ShowGroupedPagesOnRootPage"] = "Show grouped pages on root page",
        ["Admin.MelveVo.CMSManager.Settings.NumberOfTags"] = "Number of tags",
        ["Admin.MelveVo.CMSManager.Settings.AllowNotRegisteredUsersToLeaveComments"] = "Allow guests to leave comments",
        ["Admin.MelveVo.CMSManager.Settings.NotifyAboutNewBlogComments"] = "Notify about new comments",
        ["Admin.MelveVo.CMSManager.Settings.UseRichEditorInFullDescription"] = "Use rich editor in full description",

        //pages
        ["Admin.MelveVo.CMSManager.Page.Fields.PageType"] = "Page type",
        ["Admin.MelveVo.CMSManager.Page.Fields.Name"] = "Name",
        ["Admin.MelveVo.CMSManager.Page.Fields.Author"] = "Author",
        ["Admin.MelveVo.CMSManager.Page.Fields.ShortDescription"] = "Short description",
        ["Admin.MelveVo.CMSManager.Page.Fields.FullDescription"] = "Full description",
        ["Admin.MelveVo.CMSManager.Page.Fields.Parent"] = "Parent page",
        ["Admin.MelveVo.CMSManager.Page.Fields.Picture"] = "Picture",
        ["Admin.MelveVo.CMSManager.Page.Fields.MetaKeywords"] = "Meta keywords",
        ["Admin.MelveVo.CMSManager.Page.Fields.MetaDescription"] = "Meta description",
        ["Admin.MelveVo.CMSManager.Page.Fields.MetaTitle"] = "Meta title",
        ["Admin.MelveVo.CMSManager.Page.Fields.SeName"] = "SEO name",
        ["Admin.MelveVo.CMSManager.Page.Fields.Published"] = "Published",
        ["Admin.MelveVo.CMSManager.Page.Fields.AddToTopMenu"] = "Add to top menu",
        ["Admin.MelveVo.CMSManager.Page.Fields.IncludeInSitemap"] = "Include in sitemap",
        ["Admin.MelveVo.CMSManager.Page.Fields.HasPersonalTree"] = "Has own tree",
        ["Admin.MelveVo.CMSManager.Page.Fields.PageTemplate"] = "Page template",
        ["Admin.MelveVo.CMSManager.Page.Fields.AdminComment"] = "Admin comment",
        ["Admin.MelveVo.CMSManager.Page.Fields.AclCustomerRoles"] = "Customer roles",
        ["Admin.MelveVo.CMSManager.Page.Fields.LimitedToStores"] = "Limited to stores",
        ["Admin.MelveVo.CMSManager.Page.Fields.DateUtc"] = "Date",
        ["Admin.MelveVo.CMSManager.Page.Fields.AllowComments"] = "Allow comments",
        ["Admin.MelveVo.CMSManager.Page.Fields.Tags"] = "Tags",
        ["Admin.MelveVo.CMSManager.Page.Fields.ShowOnHomePage"] = "Show on home page",
        ["Admin.MelveVo.CMSManager.Page.Fields.DisplayOrder"] = "Display order",
        ["Admin.MelveVo.CMSManager.Page.List.SearchPageName"] = "Page name",
        ["Admin.MelveVo.CMSManager.Page.List.SearchPageType"] = "Page type",
        ["Admin.ContentManagement.Page.PageName"] = "[None]",
        ["MelveVo.CMSManager.Page.Name.Required"] = "Name is required.",
        ["MelveVo.CMSManager.Page.Date.Required"] = "Date is required.",
        ["Plugins.CMS.Page.Added"] = "The page has been added.",
        ["Plugins.CMS.Page.Updated"] = "The page has been updated.",
        ["Plugins.CMS.Page.Deleted"] = "The page has been deleted.",
        ["Plugins.CMS.LimitO 25.Error"] = "The free version allows up to 25 pages.",
        ["ActivityLog.AddNewPage"] = "Added a new page ('{0}')",
        ["ActivityLog.EditPage"] = "Edited a page ('{0}')",
        ["ActivityLog.DeletePage"] = "Deleted a page ('{0}')",

        //page templates
        ["Admin.MelveVo.CMSManager.PageTemplates.PageType"] = "Page type",
        ["Admin.MelveVo.CMSManager.PageTemplates.Name"] = "Name",
        ["Admin.MelveVo.CMSManager.PageTemplates.ViewPath"] = "View path",
        ["Admin.MelveVo.CMSManager.PageTemplates.DisplayOrder"] = "Display order",
        ["MelveVo.CMSManager.Template.Name.Required"] = "Name is required.",
        ["MelveVo.CMSManager.Template.ViewPath.Required"] = "View path is required.",

        //comments
        ["Admin.MelveVo.CMSManager.Comments.Fields.Page"] = "Page",
        ["Admin.MelveVo.CMSManager.Comments.Fields.Customer"] = "Customer",
        ["Admin.MelveVo.CMSManager.Comments.Fields.Comment"] = "Comment",
        ["Admin.MelveVo.CMSManager.Comments.Fields.CreatedOn"] = "Created on",
        ["MelveVo.CMSManager.Comments.CommentText"] = "Comment",
        ["MelveVo.CMSManager.Comments.CommentText.Required"] = "Enter a comment.",
        ["CMS.Comments.ActivityLog"] = "Added a page comment",
        ["CMS.Comments.CaptchaMessage"] = "The CAPTCHA answer is wrong.",
        ["CMS.Comments.OnlyRegisteredUsersLeaveComments"] = "Only registered customers can leave comments.",
        ["CMS.Comments.SuccessfullyAdded"] = "Your comment has been added.",
        ["Customer.Guest"] = "Guest",

        //public pages
        ["CMS.All"] = "All",
        ["CMS.Search"] = "Search",
        ["CMS.Search.SearchTermMinimumLengthIsNCharacters"] = "The search term must be at least {0} characters long.",
        ["MelveVo.CMSManager.PageDetails.OrderBy"] = "Sort by",
        ["MelveVo.CMSManager.Search.SearchTerm"] = "Search term",
        ["MelveVo.CMSManager.Search.Group"] = "Group",
        ["MelveVo.CMSManager.Search.IncludeSubGroups"] = "Include subgroups",
        ["MelveVo.CMSManager.Search.SearchInBody"] = "Search in body",
        ["MelveVo.CMSManager.Search.AdvancedSearch"] = "Advanced search",
        ["NopCMS.Default.Breadcrumb.Home"] = "Home",
        ["NopCMS.Default.Breadcrumb.Top"] = "Top",
        ["NopCMS.Default.Picture.TitleAttribute"] = "Picture of {0}",
        ["NopCMS.Default.Picture.AlternateTextAttribute"] = "Picture of {0}",

        //enums
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageType.SimplePage"] = "Simple page",
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageType.GroupedPage"] = "Grouped page",
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageSortingEnum.Default"] = "Position",
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageSortingEnum.PublishedDesc"] = "Newest first",
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageSortingEnum.PublishedAsc"] = "Oldest first",
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageSortingEnum.NameAsc"] = "Name: A to Z",
        ["Enums.MelveVo.Plugin.Misc.CMSManager.Domain.PageSortingEnum.NameDesc"] = "Name: Z to A"
    };

    #endregion

    #region Methods

    /// <summary>
    /// Adds the locale resources (or updates their values)
    /// </summary>
    public static async Task InstallAsync()
    {
        // The whole table is sent in one call with no language id. nopCommerce therefore applies
        // it to every language: missing names are added, and existing ones are replaced by the
        // table's value. Two effects follow. A store with a second language also gets these
        // English texts for it. Any text an admin edited for one of these names is reset to the
        // table's value each time install or update runs.
        await EngineContext.Current.Resolve<ILocalizationService>().AddOrUpdateLocaleResourceAsync(_resources);
    }

    /// <summary>
    /// Brings the locale resources up to date
    /// </summary>
    public static Task UpdateAsync() => InstallAsync();

    /// <summary>
    /// Deletes the locale resources of the plugin and those whose names start with the prefix
    /// </summary>
    /// <param name="prefix">Resource name prefix</param>
    public static async Task UnInstallAsync(string prefix)
    {
        // Resolved once and reused for both deletions below.
        var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
        // Removes every name in the table by exact match, for all languages. This includes names
        // outside the plugin's own naming, such as Customer.Guest, ActivityLog.AddNewPage and
        // Admin.ContentManagement.Page.PageName. ToList copies the keys into the list form this
        // overload takes.
        await localizationService.DeleteLocaleResourcesAsync(_resources.Keys.ToList());
        // This second pass removes every resource whose name starts with the given prefix,
        // catching names that are not in the table. Names already deleted by the exact-match pass
        // are simply not found again, so the order of the two calls does not change the result.
        // The caller chooses the prefix, so a shorter or broader one widens what is deleted.
        await localizationService.DeleteLocaleResourcesAsync(prefix);
    }

    #endregion
}
