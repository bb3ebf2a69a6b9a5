/*
 * A named view path for rendering pages of one page type. PageType casts PageTypeId in both
 * directions without checking that the value is a defined member.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageTemplate : BaseEntity
    {
        public int PageTypeId { get; set; }
        public string Name { get; set; }
        public string ViewPath { get; set; }
        public int DisplayOrder { get; set; }

        public PageType PageType
        {
            get => (PageType)PageTypeId;
            set => PageTypeId = (int)value;
        }
    }
}
