/*
 * Holds one language's values for a page's text and meta fields. LanguageId says which language
 * the other values belong to, so an edit form can carry one such entry per language.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public class PageLocalizedModel : ILocalizedLocaleModel
{
    #region Properties

    /// <summary>
    /// Required by ILocalizedLocaleModel so each localized entry can be matched to its language.
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// Each label is looked up from the locale resource under the given key, not taken from the
    /// property name, so labels can be translated.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Name")]
    public string Name { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.Author")]
    public string Author { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.ShortDescription")]
    public string ShortDescription { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.FullDescription")]
    public string FullDescription { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.MetaKeywords")]
    public string MetaKeywords { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.MetaDescription")]
    public string MetaDescription { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.MetaTitle")]
    public string MetaTitle { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Page.Fields.SeName")]
    public string SeName { get; set; }

    #endregion
}
