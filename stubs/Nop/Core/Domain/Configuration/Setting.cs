// Stand-in for nopCommerce 4.90 (served by no package registry): a stored setting.
namespace Nop.Core.Domain.Configuration;

public class Setting : BaseEntity
{
    public string Name { get; set; }
    public string Value { get; set; }
    public int StoreId { get; set; }
}
