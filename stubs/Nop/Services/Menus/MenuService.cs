// Stand-in for nopCommerce 4.90 (served by no package registry): menus and menu items.
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Menus;

public interface IMenuService
{
    Task<IList<Menu>> GetAllMenusAsync(MenuType? menuType = null, int storeId = 0, bool showHidden = false);
    Task<IList<MenuItem>> GetAllMenuItemsAsync(int menuId = 0, int parentMenuItemId = 0, int storeId = 0, bool showHidden = false);
    Task<MenuItem> GetMenuItemByIdAsync(int menuItemId);
    Task InsertMenuItemAsync(MenuItem menuItem);
    Task UpdateMenuItemAsync(MenuItem menuItem);
    Task DeleteMenuItemAsync(MenuItem menuItem);
}

public class MenuService : IMenuService
{
    private readonly IRepository<Menu> _menuRepository;
    private readonly IRepository<MenuItem> _menuItemRepository;
    private readonly IRepository<StoreMapping> _storeMappingRepository;

    public MenuService(IRepository<Menu> menuRepository, IRepository<MenuItem> menuItemRepository, IRepository<StoreMapping> storeMappingRepository)
    {
        _menuRepository = menuRepository;
        _menuItemRepository = menuItemRepository;
        _storeMappingRepository = storeMappingRepository;
    }

    private IEnumerable<T> InStore<T>(IEnumerable<T> items, int storeId) where T : Nop.Core.BaseEntity, IStoreMappingSupported
    {
        if (storeId == 0)
            return items;
        var name = typeof(T).Name;
        var mapped = _storeMappingRepository.Table.Where(sm => sm.EntityName == name && sm.StoreId == storeId).Select(sm => sm.EntityId).ToList();
        return items.Where(i => !i.LimitedToStores || mapped.Contains(i.Id));
    }

    public Task<IList<Menu>> GetAllMenusAsync(MenuType? menuType = null, int storeId = 0, bool showHidden = false)
    {
        var menus = _menuRepository.Table.ToList().Where(m => (showHidden || m.Published) && (!menuType.HasValue || m.MenuType == menuType.Value));
        return Task.FromResult<IList<Menu>>(InStore(menus, storeId).OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToList());
    }

    public Task<IList<MenuItem>> GetAllMenuItemsAsync(int menuId = 0, int parentMenuItemId = 0, int storeId = 0, bool showHidden = false)
    {
        var items = _menuItemRepository.Table.ToList().Where(i => (menuId == 0 || i.MenuId == menuId)
            && (parentMenuItemId == 0 || i.ParentId == parentMenuItemId) && (showHidden || i.Published));
        return Task.FromResult<IList<MenuItem>>(InStore(items, storeId).OrderBy(i => i.DisplayOrder).ThenBy(i => i.Id).ToList());
    }

    public async Task<MenuItem> GetMenuItemByIdAsync(int menuItemId) => menuItemId == 0 ? null : await _menuItemRepository.GetByIdAsync(menuItemId);

    public async Task InsertMenuItemAsync(MenuItem menuItem) => await _menuItemRepository.InsertAsync(menuItem);

    public async Task UpdateMenuItemAsync(MenuItem menuItem) => await _menuItemRepository.UpdateAsync(menuItem);

    public async Task DeleteMenuItemAsync(MenuItem menuItem)
    {
        ArgumentNullException.ThrowIfNull(menuItem);
        foreach (var child in _menuItemRepository.Table.Where(i => i.ParentId == menuItem.Id).ToList())
            await DeleteMenuItemAsync(child);
        await _menuItemRepository.DeleteAsync(menuItem);
    }
}
