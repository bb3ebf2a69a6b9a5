// Stand-in for nopCommerce 4.90 (served by no package registry): generic attributes of entities, and the misc plugin kind.
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Plugins;

namespace Nop.Services.Common;

public interface IGenericAttributeService
{
    Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default);
}

public class GenericAttributeService : IGenericAttributeService
{
    private readonly IRepository<GenericAttribute> _genericAttributeRepository;

    public GenericAttributeService(IRepository<GenericAttribute> genericAttributeRepository) => _genericAttributeRepository = genericAttributeRepository;

    public Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default)
    {
        ArgumentNullException.ThrowIfNull(entity);
        var keyGroup = entity.GetType().Name;
        var value = _genericAttributeRepository.Table.Where(ga => ga.EntityId == entity.Id && ga.KeyGroup == keyGroup && ga.StoreId == storeId)
            .ToList().FirstOrDefault(ga => ga.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase))?.Value;
        return Task.FromResult(string.IsNullOrEmpty(value) ? defaultValue : SettingService.ConvertFromString<TPropType>(value));
    }
}

/// <summary>A plugin of the Misc group.</summary>
public interface IMiscPlugin : IPlugin
{
}
