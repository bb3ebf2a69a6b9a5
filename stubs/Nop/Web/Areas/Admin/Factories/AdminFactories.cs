// Stand-in for nopCommerce 4.90 (served by no package registry): admin model factories the plugin calls.
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Factories;

public interface IBaseAdminModelFactory
{
    Task PrepareStoresAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null);
}

public interface IAclSupportedModelFactory
{
    Task PrepareModelCustomerRolesAsync<TModel>(TModel model, string entityName) where TModel : IAclSupportedModel;
}

public interface IStoreMappingSupportedModelFactory
{
    Task PrepareModelStoresAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreStoreMappings)
        where TModel : IStoreMappingSupportedModel where TEntity : BaseEntity, IStoreMappingSupported;
}

public interface ICategoryModelFactory
{
    Task<AddProductToCategorySearchModel> PrepareAddProductToCategorySearchModelAsync(AddProductToCategorySearchModel searchModel);
}

public class BaseAdminModelFactory : IBaseAdminModelFactory
{
    private readonly IStoreService _storeService;
    private readonly ILocalizationService _localizationService;

    public BaseAdminModelFactory(IStoreService storeService, ILocalizationService localizationService)
    {
        _storeService = storeService;
        _localizationService = localizationService;
    }

    public async Task PrepareStoresAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
    {
        ArgumentNullException.ThrowIfNull(items);
        foreach (var store in await _storeService.GetAllStoresAsync())
            items.Add(new SelectListItem { Value = store.Id.ToString(), Text = store.Name });
        if (withSpecialDefaultItem)
            items.Insert(0, new SelectListItem { Value = "0", Text = defaultItemText ?? await _localizationService.GetResourceAsync("Admin.Common.All") });
    }
}

public class AclSupportedModelFactory : IAclSupportedModelFactory
{
    private readonly ICustomerService _customerService;
    private readonly IRepository<AclRecord> _aclRecordRepository;

    public AclSupportedModelFactory(ICustomerService customerService, IRepository<AclRecord> aclRecordRepository)
    {
        _customerService = customerService;
        _aclRecordRepository = aclRecordRepository;
    }

    public async Task PrepareModelCustomerRolesAsync<TModel>(TModel model, string entityName) where TModel : IAclSupportedModel
    {
        ArgumentNullException.ThrowIfNull(model);
        model.SelectedCustomerRoleIds ??= new List<int>();
        if (model is BaseNopEntityModel { Id: > 0 } entityModel && !model.SelectedCustomerRoleIds.Any())
            model.SelectedCustomerRoleIds = _aclRecordRepository.Table
                .Where(acl => acl.EntityId == entityModel.Id && acl.EntityName == entityName)
                .Select(acl => acl.CustomerRoleId).Distinct().ToList();
        model.AvailableCustomerRoles = (await _customerService.GetAllCustomerRolesAsync(true)).Select(role => new SelectListItem
        {
            Text = role.Name,
            Value = role.Id.ToString(),
            Selected = model.SelectedCustomerRoleIds.Contains(role.Id)
        }).ToList();
    }
}

public class StoreMappingSupportedModelFactory : IStoreMappingSupportedModelFactory
{
    private readonly IStoreService _storeService;
    private readonly IStoreMappingService _storeMappingService;

    public StoreMappingSupportedModelFactory(IStoreService storeService, IStoreMappingService storeMappingService)
    {
        _storeService = storeService;
        _storeMappingService = storeMappingService;
    }

    public async Task PrepareModelStoresAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreStoreMappings)
        where TModel : IStoreMappingSupportedModel where TEntity : BaseEntity, IStoreMappingSupported
    {
        ArgumentNullException.ThrowIfNull(model);
        if (!ignoreStoreMappings && entity != null)
            model.SelectedStoreIds = (await _storeMappingService.GetStoresIdsWithAccessAsync(entity)).ToList();
        model.SelectedStoreIds ??= new List<int>();
        model.AvailableStores = (await _storeService.GetAllStoresAsync()).Select(store => new SelectListItem
        {
            Text = store.Name,
            Value = store.Id.ToString(),
            Selected = model.SelectedStoreIds.Contains(store.Id)
        }).ToList();
    }
}

public class CategoryModelFactory : ICategoryModelFactory
{
    public Task<AddProductToCategorySearchModel> PrepareAddProductToCategorySearchModelAsync(AddProductToCategorySearchModel searchModel)
    {
        ArgumentNullException.ThrowIfNull(searchModel);
        // This stub only sets the popup grid page size; nopCommerce also fills the search model's
        // category, manufacturer, store, vendor and product type lists.
        searchModel.SetPopupGridPageSize();
        return Task.FromResult(searchModel);
    }
}
