/*
 * Links one CMS page to one product id, with a DisplayOrder for each link.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageProduct : BaseEntity
    {
        public int PageId { get; set; }
        public int ProductId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
