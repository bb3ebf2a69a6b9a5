// Stand-in for nopCommerce 4.90 (served by no package registry): AutoMapper entity/model/settings mapping.
using AutoMapper;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Web.Areas.Admin.Infrastructure.Mapper;
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;

public static class MappingExtensions
{
    /// <summary>
    /// Null sources go straight to AutoMapper here, while nopCommerce's MappingExtensions reject
    /// them with ArgumentNullException first; a missing Init throws InvalidOperationException.
    /// </summary>
    private static IMapper Mapper => AutoMapperConfiguration.Mapper
        ?? throw new InvalidOperationException("AutoMapperConfiguration.Init was not called");

    public static TModel ToModel<TModel>(this BaseEntity entity) where TModel : BaseNopEntityModel =>
        Mapper.Map<TModel>(entity);

    public static TModel ToModel<TEntity, TModel>(this TEntity entity, TModel model)
        where TEntity : BaseEntity where TModel : BaseNopEntityModel => Mapper.Map(entity, model);

    public static TEntity ToEntity<TEntity>(this BaseNopEntityModel model) where TEntity : BaseEntity =>
        Mapper.Map<TEntity>(model);

    public static TEntity ToEntity<TEntity, TModel>(this TModel model, TEntity entity)
        where TEntity : BaseEntity where TModel : BaseNopEntityModel => Mapper.Map(model, entity);

    public static TModel ToSettingsModel<TModel>(this ISettings settings) where TModel : BaseNopModel, ISettingsModel =>
        Mapper.Map<TModel>(settings);

    public static TSettings ToSettings<TSettings, TModel>(this TModel model, TSettings settings)
        where TSettings : class, ISettings, new() where TModel : BaseNopModel, ISettingsModel => Mapper.Map(model, settings);
}
