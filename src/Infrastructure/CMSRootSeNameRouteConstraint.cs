/*
 * Route constraint that lets a slug route match only when the slug resolves to a URL record whose
 * entity name equals the plugin's page entity name, compared case-insensitively. For example, a
 * slug owned by a product record fails and the route is skipped.
 */
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Data;
using Nop.Services.Seo;
using System;

namespace MelveVo.Plugin.Misc.CMSManager.Infrastructure;

public class CMSRootSeNameRouteConstraint : IRouteConstraint
{
    public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
    {
        // Link generation is never blocked, so URLs can be built without a database lookup.
        if (routeDirection == RouteDirection.UrlGeneration) return true;
        if (httpContext == null || values == null) return false;

        if (!values.TryGetValue(routeKey, out var objSlug) || objSlug == null) return false;
        var slug = objSlug.ToString();
        if (string.IsNullOrEmpty(slug)) return false;

        var urlRecordService = httpContext.RequestServices?.GetService<IUrlRecordService>();
        if (urlRecordService == null) return false;

        // The async lookup is awaited synchronously because Match must return a plain bool.
        var urlRecord = urlRecordService.GetBySlugAsync(slug).GetAwaiter().GetResult();

        return urlRecord != null && string.Equals(urlRecord.EntityName, CMSManagerDefaults.EntityName, StringComparison.InvariantCultureIgnoreCase);
    }
}
