/*
 * A slug-supporting entity whose constructor sets Id to the fixed CMSManagerDefaults.RootEntityId,
 * so every new instance has the same id.
 */
using Nop.Core;
using Nop.Core.Domain.Seo;

namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class CMSPageRoot : BaseEntity, ISlugSupported
    {
        public CMSPageRoot()
        {
            Id = CMSManagerDefaults.RootEntityId;
        }
    }
}
