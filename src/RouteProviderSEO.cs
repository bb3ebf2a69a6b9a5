/*
 * Sends any language-prefixed path left unmatched to CMSManager's PageDetailsSlug action through
 * one catch-all route.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager
{
    public class RouteProviderSEO : BaseRouteProvider, IRouteProvider
    {
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            var lang = GetLanguageRoutePattern();
            lang = lang + "/";

            // The "**" catch-all takes the whole rest of the path, slashes included, so "a/b"
            // arrives as SeName "a/b".
            endpointRouteBuilder.MapControllerRoute("CMSPageDetails",
               lang + "{**SeName}",
               new { controller = "CMSManager", action = "PageDetailsSlug" });
        }
        /// <summary>
        /// Far below RouteProvider's Priority of 1.
        /// </summary>
        public int Priority => -1000100;
    }
}
