/*
 * Carries what a list view shows for one page: name and SeName, author, short description,
 * picture, date, comment count and whether comments are allowed, tags, and an optional page count.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Models.Media;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represent a page overview model
/// </summary>
public record PageOverviewModel : BaseNopEntityModel
{
    #region Properties

    public string SeName { get; set; }

    public string Name { get; set; }

    public string Author { get; set; }

    public string ShortDescription { get; set; }

    public PictureModel PictureModel { get; set; }

    public DateTime DateUserTimeZone { get; set; }

    public int NumberOfComments { get; set; }

    public bool AllowComments { get; set; }

    public IList<string> Tags { get; set; }

    public int? NumberOfPages { get; set; }

    #endregion
}
