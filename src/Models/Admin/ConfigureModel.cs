/*
 * Carries the CMS manager plugin's settings between the admin configuration form and the settings
 * it edits. Each labelled property takes its caption from a localized resource key, and most
 * settings have a matching boolean recording whether the value is overridden for the store in
 * ActiveStoreScopeConfiguration. Locales holds the per-language entries, and the license fields at
 * the end travel alongside the editable settings.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents plugin configuration model
/// </summary>
public record ConfigureModel : BaseNopModel, ISettingsModel, ILocalizedModel<ConfigureLocalizedModel>
{
    #region Ctor
    public ConfigureModel()
    {
        // Starting with an empty list means code that adds to or enumerates Locales on a new model
        // meets no null, but the public setter can still replace it, null included.
        Locales = new List<ConfigureLocalizedModel>();
    }
    #endregion

    #region Properties
    /// <summary>
    /// ISettingsModel requires this property. It holds the store scope the form is editing, and
    /// every _OverrideForStore flag below refers to that scope.
    /// </summary>
    public int ActiveStoreScopeConfiguration { get; set; }
    
    /// <summary>
    /// None of the root page texts has an override flag, so this model carries one value for each
    /// of them whatever the store scope.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.RootPageTitle")]
    public string RootPageTitle { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.RootPageDescription")]
    public string RootPageDescription { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.RootPageMetaKeywords")]
    public string RootPageMetaKeywords { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.RootPageMetaDescription")]
    public string RootPageMetaDescription { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.RootPageMetaTitle")]
    public string RootPageMetaTitle { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.RootSeName")]
    public string RootSeName { get; set; }

    public IList<ConfigureLocalizedModel> Locales { get; set; }

    /// <summary>
    /// Like the root page fields, this flag and SerialNumber have no override partner.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.showDebugInfo")]
    public bool showDebugInfo { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.SerialNumber")]
    public string SerialNumber { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.PageSize")]
    public int PageSize { get; set; }
    /// <summary>
    /// Each X_OverrideForStore pairs with the property X above it. True means X is kept for the
    /// active store scope instead of falling back to the shared value. False is the default when
    /// the form posts nothing.
    /// </summary>
    public bool PageSize_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.ThumbPictureSize")]
    public int ThumbPictureSize { get; set; }
    public bool ThumbPictureSize_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.CharsInSmallDescription")]
    public int CharsInSmallDescription { get; set; }
    public bool CharsInSmallDescription_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.IncludeInTopMenu")]
    public bool IncludeInTopMenu { get; set; }
    /// <summary>
    /// This has no display name and no override flag. As an int, it stays 0 when no value is bound.
    /// </summary>
    public int TopMenuItemId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.ProductDetailsPageSize")]
    public int ProductDetailsPageSize { get; set; }
    public bool ProductDetailsPageSize_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.ProductPagePagesPerPage")]
    public int ProductPagePagesPerPage { get; set; }
    public bool ProductPagePagesPerPage_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.Enabled")]
    public bool Enabled { get; set; }
    public bool Enabled_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.PageSearchTermMinimumLength")]
    public int PageSearchTermMinimumLength { get; set; }
    public bool PageSearchTermMinimumLength_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.SearchInBodyByDefault")]
    public bool SearchInBodyByDefault { get; set; }
    public bool SearchInBodyByDefault_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.EnablePagesOnHomePage")]
    public bool EnablePagesOnHomePage { get; set; }
    public bool EnablePagesOnHomePage_OverrideForStore { get; set; }

    /// <summary>
    /// Like PageSize and ProductDetailsPageSize, this is a plain int with no range check in the
    /// model, so zero or negative values pass through binding unchanged.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.HomePageCMSPagesPerPage")]
    public int HomePageCMSPagesPerPage { get; set; }
    public bool HomePageCMSPagesPerPage_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.ShowNumberOfPagesInTheCategoryTree")]
    public bool ShowNumberOfPagesInTheCategoryTree { get; set; }
    public bool ShowNumberOfPagesInTheCategoryTree_OverrideForStore { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.IncludeParentPathInPageUrl")]
    public bool IncludeParentPathInPageUrl { get; set; }
    public bool IncludeParentPathInPageUrl_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.IncludeRootSeNameInPageUrl")]
    public bool IncludeRootSeNameInPageUrl { get; set; }
    public bool IncludeRootSeNameInPageUrl_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.IncludeInHtmlSitemap")]
    public bool IncludeInHtmlSitemap { get; set; }
    public bool IncludeInHtmlSitemap_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.IncludeHomePageInBreadcrumb")]
    public bool IncludeHomePageInBreadcrumb { get; set; }
    public bool IncludeHomePageInBreadcrumb_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.ShowGroupedPagesOnRootPage")]
    public bool ShowGroupedPagesOnRootPage { get; set; }
    public bool ShowGroupedPagesOnRootPage_OverrideForStore { get; set; }
    
    /// <summary>
    /// This is also an int without bounds. Any limit on the count has to be enforced where the
    /// value is used.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.NumberOfTags")]
    public int NumberOfTags { get; set; }
    public bool NumberOfTags_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.AllowNotRegisteredUsersToLeaveComments")]
    public bool AllowNotRegisteredUsersToLeaveComments { get; set; }
    public bool AllowNotRegisteredUsersToLeaveComments_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.NotifyAboutNewBlogComments")]
    public bool NotifyAboutNewBlogComments { get; set; }
    public bool NotifyAboutNewBlogComments_OverrideForStore { get; set; }
    
    /// <summary>
    /// This setting has no override flag, unlike the comment and notification settings just above
    /// it.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.UseRichEditorInFullDescription")]
    public bool UseRichEditorInFullDescription { get; set; }

    /// <summary>
    /// StoreUrl is a bare string. The model applies no URL format check on binding.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Settings.StoreUrl")]
    public string StoreUrl { get; set; }

    /// <summary>
    /// These two carry license data rather than settings and have no display names or override
    /// flags. TrialPeriodEnd is a string, so whatever text is assigned passes through without date
    /// parsing.
    /// </summary>
    public LicenseStatus LicenseStatus { get; set; }
    public string TrialPeriodEnd { get; set; }
    #endregion
}
