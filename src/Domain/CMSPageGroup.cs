/*
 * Links a CMS page to a group id, with a DisplayOrder for each link.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageGroup : BaseEntity
    {
        public int PageId { get; set; }
        public int GroupId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
