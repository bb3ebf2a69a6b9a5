// Stand-in for nopCommerce 4.90 (served by no package registry): the static AutoMapper configuration.
using System.Reflection;
using AutoMapper;

namespace Nop.Web.Areas.Admin.Infrastructure.Mapper;

public interface IOrderedMapperProfile
{
    int Order { get; }
}

public static class AutoMapperConfiguration
{
    public static IMapper Mapper { get; private set; }
    public static MapperConfiguration MapperConfiguration { get; private set; }

    public static void Init(MapperConfiguration config)
    {
        MapperConfiguration = config;
        Mapper = config.CreateMapper();
    }

    public static void Init(params Assembly[] assemblies)
    {
        var profiles = assemblies.SelectMany(a => a.GetTypes())
            .Where(t => typeof(IOrderedMapperProfile).IsAssignableFrom(t) && typeof(Profile).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => (IOrderedMapperProfile)Activator.CreateInstance(t)).OrderBy(p => p.Order).Cast<Profile>().ToList();
        Init(new MapperConfiguration(cfg => profiles.ForEach(cfg.AddProfile)));
    }
}
