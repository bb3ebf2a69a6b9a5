/*
 * Links one CMS page to one manufacturer id, with a DisplayOrder for each link.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageManufacturer : BaseEntity
    {
        public int PageId { get; set; }
        public int ManufacturerId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
