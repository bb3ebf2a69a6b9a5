// Stand-in for nopCommerce 4.90 (served by no package registry): stores and store mappings.
using Nop.Core.Domain.Localization;

namespace Nop.Core.Domain.Stores;

public interface IStoreMappingSupported
{
    bool LimitedToStores { get; set; }
}

public class Store : BaseEntity, ILocalizedEntity
{
    public string Name { get; set; }
    public string Url { get; set; }
    public bool SslEnabled { get; set; }
    public string Hosts { get; set; }
    public int DefaultLanguageId { get; set; }
    public int DisplayOrder { get; set; }
}

public class StoreMapping : BaseEntity
{
    public int EntityId { get; set; }
    public string EntityName { get; set; }
    public int StoreId { get; set; }
}
