/*
 * Holds a breadcrumb: an on/off flag, the list of trail items and a JSON-LD text.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a page breadcrumb model
/// </summary>
public record PageBreadCrumbModel : BaseNopModel
{
    #region Ctor

    /// <summary>
    /// Items starts as an empty list, so callers can add to it at once.
    /// </summary>
    public PageBreadCrumbModel()
    {
        Items = new List<BreadCrumbItem>();
    }

    #endregion

    #region Properties

    public bool Enabled { get; set; }

    public IList<BreadCrumbItem> Items { get; set; }

    public string JsonLd { get; set; }

    #endregion

    #region Nested classes

    /// <summary>
    /// Each item inherits Id from BaseNopEntityModel alongside its name and links.
    /// </summary>
    public record BreadCrumbItem : BaseNopEntityModel
    {
        public string Name { get; set; }

        public string SeName { get; set; }

        public string Url { get; set; }

        public string AbsoluteUrl { get; set; }
    }

    #endregion
}
