// Stand-in for nopCommerce 4.90 (served by no package registry): store logo model.
using Nop.Web.Framework.Models;

namespace Nop.Web.Models.Common;

public record LogoModel : BaseNopModel
{
    public string StoreName { get; set; }
    public string LogoPath { get; set; }
}
