// Stand-in for nopCommerce 4.90 (served by no package registry): common entities and contracts.
namespace Nop.Core.Domain.Common;

public interface ISoftDeletedEntity
{
    bool Deleted { get; set; }
}

public class GenericAttribute : BaseEntity
{
    public int EntityId { get; set; }
    public string KeyGroup { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public int StoreId { get; set; }
    public DateTime? CreatedOrUpdatedDateUTC { get; set; }
}
