/*
 * Links one CMS page to one category id, with a DisplayOrder for each link.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageCategory : BaseEntity
    {
        public int PageId { get; set; }
        public int CategoryId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
