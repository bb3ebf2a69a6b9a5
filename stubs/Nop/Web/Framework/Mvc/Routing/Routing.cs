// Stand-in for nopCommerce 4.90 (served by no package registry): route providers, routing names and slug routing.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Nop.Core.Domain.Localization;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Framework.Events;

namespace Nop.Web.Framework.Mvc.Routing;

public interface IRouteProvider
{
    void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);
    int Priority { get; }
}

public abstract class BaseRouteProvider
{
    protected string GetLanguageRoutePattern() =>
        EngineContext.Current.Resolve<LocalizationSettings>().SeoFriendlyUrlsForLanguagesEnabled
            ? $"{{{NopRoutingDefaults.RouteValue.Language}:maxlength(2)}}"
            : string.Empty;
}

public static class NopRoutingDefaults
{
    public static class RouteValue
    {
        public const string Controller = "controller";
        public const string Action = "action";
        public const string Area = "area";
        public const string Language = "language";
        public const string SeName = "SeName";
        public const string CatalogSeName = "catalogSeName";
        public const string ViewMode = "viewmode";
    }

    public static class RouteName
    {
        public static class Common
        {
            public const string Home = "Homepage";
        }
    }
}

/// <summary>
/// Both are empty here, while nopCommerce's URL helper has methods that build entity and topic
/// URLs.
/// </summary>
public interface INopUrlHelper;

public class NopUrlHelper : INopUrlHelper;

public static class LocalizedUrlExtensions
{
    private static string WithoutPathBase(string url, PathString pathBase) =>
        pathBase.HasValue && url.StartsWith(pathBase.Value, StringComparison.OrdinalIgnoreCase) ? url[pathBase.Value.Length..] : url;

    public static string AddLanguageSeoCodeToUrl(this string url, PathString pathBase, bool isRawPath, Language language)
    {
        if (url == null || language == null)
            return url;
        var path = WithoutPathBase(url, pathBase);
        return $"{pathBase}/{language.UniqueSeoCode}{(path.StartsWith('/') ? path : "/" + path)}";
    }

    public static string RemoveLanguageSeoCodeFromUrl(this string url, PathString pathBase, bool isRawPath)
    {
        if (string.IsNullOrEmpty(url))
            return url;
        var path = WithoutPathBase(url, pathBase).TrimStart('/');
        var code = path.Split('/', '?')[0];
        var languages = EngineContext.Current.Resolve<ILanguageService>().GetAllLanguagesAsync(true).GetAwaiter().GetResult();
        if (!languages.Any(l => string.Equals(l.UniqueSeoCode, code, StringComparison.OrdinalIgnoreCase)))
            return url;
        path = path[code.Length..];
        return $"{pathBase}{(path.StartsWith('/') ? path : "/" + path)}";
    }
}

public class SlugRouteTransformer : DynamicRouteValueTransformer
{
    private readonly IUrlRecordService _urlRecordService;
    private readonly IEventPublisher _eventPublisher;

    public SlugRouteTransformer(IUrlRecordService urlRecordService, IEventPublisher eventPublisher)
    {
        _urlRecordService = urlRecordService;
        _eventPublisher = eventPublisher;
    }

    /// <summary>
    /// Only a GenericRoutingEvent handler that sets StopProcessing yields route values here;
    /// nopCommerce's transformer also routes its own entities, such as products and categories, to
    /// their controllers.
    /// </summary>
    public override async ValueTask<RouteValueDictionary> TransformAsync(HttpContext httpContext, RouteValueDictionary values)
    {
        if (values[NopRoutingDefaults.RouteValue.SeName] is not string slug || string.IsNullOrEmpty(slug))
            return null;
        var urlRecord = await _urlRecordService.GetBySlugAsync(slug);
        if (urlRecord == null)
            return null;
        var routingEvent = new GenericRoutingEvent(new RouteValueDictionary(values), urlRecord);
        await _eventPublisher.PublishAsync(routingEvent);
        return routingEvent.StopProcessing ? routingEvent.RouteValues : null;
    }
}
