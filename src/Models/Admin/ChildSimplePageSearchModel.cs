/*
 * Carries a page identifier alongside the paging fields inherited from BaseSearchModel.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin
{
    public record ChildSimplePageSearchModel : BaseSearchModel
    {
        public int PageId { get; set; }
    }
}
