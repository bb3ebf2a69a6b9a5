// Stand-in for nopCommerce 4.90 (served by no package registry): menus and menu items.
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;

namespace Nop.Core.Domain.Menus;

public enum MenuType
{
    Main = 10,
    Footer = 20
}

public enum MenuItemType
{
    StandardPage = 10,
    Url = 20,
    TopicPage = 30,
    Category = 40,
    Manufacturer = 50,
    Product = 60
}

public class Menu : BaseEntity, ILocalizedEntity, IAclSupported, IStoreMappingSupported
{
    public string Name { get; set; }
    public int MenuTypeId { get; set; }
    public MenuType MenuType { get => (MenuType)MenuTypeId; set => MenuTypeId = (int)value; }
    public int DisplayOrder { get; set; }
    public bool Published { get; set; }
    public bool SubjectToAcl { get; set; }
    public bool LimitedToStores { get; set; }
}

public class MenuItem : BaseEntity, ILocalizedEntity, IAclSupported, IStoreMappingSupported
{
    public int MenuId { get; set; }
    public int ParentId { get; set; }
    public int MenuItemTypeId { get; set; }
    public MenuItemType MenuItemType { get => (MenuItemType)MenuItemTypeId; set => MenuItemTypeId = (int)value; }
    public string Title { get; set; }
    public string Url { get; set; }
    public string RouteName { get; set; }
    public int? EntityId { get; set; }
    public string CssClass { get; set; }
    public int DisplayOrder { get; set; }
    public bool Published { get; set; }
    public bool SubjectToAcl { get; set; }
    public bool LimitedToStores { get; set; }
}
