using MelveVo.Plugin.Misc.CMSManager.Infrastructure;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager
{
    /// <summary>
    /// Registers the root, search, tag and old-address routes that sit under the add-on's root
    /// section name.
    /// </summary>
    public class RouteProvider : BaseRouteProvider, IRouteProvider
    {
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            var lang = GetLanguageRoutePattern();
            lang = lang + "/";
            // The root segment must pass CMSRootSeNameRouteConstraint, so root, search and tag
            // addresses only match under that section name.
            var constraint = new RouteValueDictionary() { { "rootSeName", new CMSRootSeNameRouteConstraint() } };
            //root page
            endpointRouteBuilder.MapControllerRoute(CMSManagerDefaults.RootRouteName,
                 lang + "{rootSeName}",
                 new { controller = "CMSManager", action = "RootPage" }, constraint);

            //search
            endpointRouteBuilder.MapControllerRoute("CMSManagerSearch",
                 lang + "{rootSeName}/search",
                 new { controller = "CMSManager", action = "Search" }, constraint);

            endpointRouteBuilder.MapControllerRoute("CMSManagerByTag",
               lang + "{rootSeName}/tag/{tag}",
               new { controller = "CMSManager", action = "PageByTag" }, constraint);


            // Old article and article-group addresses go to RedirectPageDetails, which takes the
            // old SeName.
            endpointRouteBuilder.MapControllerRoute("ArticlePostOld",
                lang + "article/{SeName}", new { controller = "CMSManager", action = "RedirectPageDetails" });

            endpointRouteBuilder.MapControllerRoute("ArticleGroupPostOld",
                lang + "articlegroup/{SeName}", new { controller = "CMSManager", action = "RedirectPageDetails" });
        }
        /// <summary>
        /// Priority 1 registers these routes ahead of the catch-all in RouteProviderSEO.
        /// </summary>
        public int Priority => 1;
    }
}
