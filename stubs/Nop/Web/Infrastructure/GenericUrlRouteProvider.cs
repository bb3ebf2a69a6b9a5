// Stand-in for nopCommerce 4.90 (served by no package registry): the slug route; GenericRoutingEvent consumers choose the action.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Web.Infrastructure;

public class GenericUrlRouteProvider : BaseRouteProvider, IRouteProvider
{
    public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder) =>
        endpointRouteBuilder.MapDynamicControllerRoute<SlugRouteTransformer>(GetLanguageRoutePattern() + $"/{{{NopRoutingDefaults.RouteValue.SeName}}}");

    public int Priority => -1000000;
}
