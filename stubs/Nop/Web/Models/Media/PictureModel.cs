// Stand-in for nopCommerce 4.90 (served by no package registry): picture model.
using Nop.Web.Framework.Models;

namespace Nop.Web.Models.Media;

public record PictureModel : BaseNopModel
{
    public string ImageUrl { get; set; }
    public string FullSizeImageUrl { get; set; }
    public string Title { get; set; }
    public string AlternateText { get; set; }
}
