// Stand-in for nopCommerce 4.90 (served by no package registry): web framework events.
using Microsoft.AspNetCore.Routing;
using Nop.Core.Domain.Seo;
using Nop.Web.Framework.Menu;

namespace Nop.Web.Framework.Events;

public class GenericRoutingEvent
{
    public GenericRoutingEvent(RouteValueDictionary values, UrlRecord urlRecord)
    {
        RouteValues = values;
        UrlRecord = urlRecord;
    }

    public RouteValueDictionary RouteValues { get; }
    public UrlRecord UrlRecord { get; }
    public bool StopProcessing { get; set; }
}

public class AdminMenuCreatedEvent
{
    public AdminMenuCreatedEvent(AdminMenuItem rootMenuItem) => RootMenuItem = rootMenuItem;

    public AdminMenuItem RootMenuItem { get; }
}
