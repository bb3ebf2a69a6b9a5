// Stand-in for nopCommerce 4.90 (served by no package registry): admin customer model the plugin receives.
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Customers;

public record CustomerModel : BaseNopEntityModel
{
    public string Email { get; set; }
}
