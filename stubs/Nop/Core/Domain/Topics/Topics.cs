// Stand-in for nopCommerce 4.90 (served by no package registry): topics.
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;

namespace Nop.Core.Domain.Topics;

public class Topic : BaseEntity, ILocalizedEntity, ISlugSupported, IStoreMappingSupported, IAclSupported
{
    public string SystemName { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public bool IncludeInSitemap { get; set; }
    public bool IncludeInTopMenu { get; set; }
    public int DisplayOrder { get; set; }
    public bool Published { get; set; }
    public bool LimitedToStores { get; set; }
    public bool SubjectToAcl { get; set; }
}
