/*
 * Entity for a CMS page row. It is the record that the product, category, manufacturer, group and
 * comment tables reference through PageId. Through the Nop interfaces it implements, it opts into
 * localization, URL slugs, store mapping and access control, and LimitedToStores and SubjectToAcl
 * are the flags those features check.
 */
using System;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Security;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPage : BaseEntity, ILocalizedEntity, ISlugSupported, IStoreMappingSupported, IAclSupported
    {
        public int PageTypeId { get; set; }
        public int PageTemplateId { get; set; }
        public int ParentPageId { get; set; }
        
        public string Name { get; set; }
        public string Author { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public int PictureId { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public bool Published { get; set; }
        public bool AddToTopMenu { get; set; }
        public string AdminComment { get; set; }
        public bool LimitedToStores { get; set; }
        public bool SubjectToAcl { get; set; }
        public DateTime DateUtc { get; set; }
        public bool AllowComments { get; set; }
        public int CommentCount { get; set; }
        public string Tags { get; set; }
        public bool IncludeInSitemap { get; set; }
        public bool ShowOnHomePage { get; set; }
        public bool HasPersonalTree { get; set; }
        public int DisplayOrder { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        /// <summary>
        /// A soft-delete flag on the row. The cascade deletes in the schema fire only when the row
        /// itself is removed.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// A typed view of PageTypeId. The casts do no range check, so an id with no matching
        /// PageType member reads back as an unnamed enum value.
        /// </summary>
        public PageType PageType
        {
            get => (PageType)PageTypeId;
            set => PageTypeId = (int)value;
        }
    }
}
