/*
 * Resolves view and static-file paths for the plugin, preferring a copy for the working theme and
 * falling back to defaults. Each method reads the working theme name, builds a static-cache key
 * from a shared key template, the theme name and the file, and on a cache miss checks candidate
 * paths in order, returning the first that exists. Results are cached per theme and file, so a
 * file added later is not seen until that cache entry is removed.
 */
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Themes;

namespace MelveVo.Plugin.Misc.CMSManager.Helpers;

public class ResolveViewPathHelper
{
    public static async Task<string> GetThemesPathAsync(string file)
    {
        // Adding the missing extension makes "Index" and "Index.cshtml" share one cache key and
        // one path.
        if (!file.EndsWith(".cshtml", StringComparison.InvariantCultureIgnoreCase))
            file += ".cshtml";

        var currentThemeName = await EngineContext.Current
            .Resolve<IThemeContext>()
            .GetWorkingThemeNameAsync();

        var cacheManager = EngineContext.Current.Resolve<Nop.Core.Caching.IStaticCacheManager>();

        var key = cacheManager.PrepareKeyForDefaultCache(
            ModelCacheEventConsumer.THEMES_PATH_CacheKey,
            currentThemeName,
            file);

        return await cacheManager.GetAsync(key, () =>
        {
            var fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();

            // Checks the site Themes folder, then the site Views folder, then the plugin's own
            // theme folder.
            var currentViewPath = $"/Themes/" + currentThemeName + "/Views/Plugin.Misc.CmsManager/" + file;
            if (fileProvider.FileExists(fileProvider.MapPath(currentViewPath)))
                return currentViewPath;

            currentViewPath = $"/Views/Plugin.Misc.CmsManager/" + file;
            if (fileProvider.FileExists(fileProvider.MapPath(currentViewPath)))
                return currentViewPath;

            currentViewPath = $"{PluginLog.Folder}/Themes/" + currentThemeName + "/Views/" + file;
            if (fileProvider.FileExists(fileProvider.MapPath(currentViewPath)))
                return currentViewPath;

            // This fallback is returned without checking that the file exists.
            return $"{PluginLog.Folder}/Views/" + file;
        });
    }

    public static async Task<string> GetThemesStyleAsync(string file)
    {
        var currentThemeName = await EngineContext.Current
            .Resolve<IThemeContext>()
            .GetWorkingThemeNameAsync();

        var cacheManager = EngineContext.Current.Resolve<Nop.Core.Caching.IStaticCacheManager>();

        var key = cacheManager.PrepareKeyForDefaultCache(
            ModelCacheEventConsumer.THEMES_PATH_CacheKey,
            currentThemeName,
            $"{PluginLog.SystemName}." + file);

        return await cacheManager.GetAsync(key, () =>
        {
            var fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();

            var currentViewPath = $"{PluginLog.Folder}/Themes/" + currentThemeName + "/wwwroot/" + file;
            if (fileProvider.FileExists(fileProvider.MapPath(currentViewPath)))
                return currentViewPath;

            // This fallback is also returned without an existence check.
            return $"{PluginLog.Folder}/" + file;
        });
    }
}
