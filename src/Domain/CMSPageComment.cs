/*
 * A customer's comment on a CMS page, with its text and UTC creation time. It is deleted together
 * with its page.
 */
using System;
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageComment : BaseEntity
    {
        public int PageId { get; set; }
        public int CustomerId { get; set; }
        public string CommentText { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}
