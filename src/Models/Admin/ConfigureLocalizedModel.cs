/*
 * Holds one language's values for the CMS root page settings: its title, description, meta
 * keywords, meta description, meta title and search engine name. Each label on the admin form
 * comes from a resource key.
 */
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public class ConfigureLocalizedModel : ILocalizedLocaleModel
{
    /// <summary>
    /// Ties these values to one language, as the ILocalizedLocaleModel contract requires.
    /// </summary>
    public int LanguageId { get; set; }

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
}
