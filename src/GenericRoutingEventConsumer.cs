/*
 * Rewrites the route values of nopCommerce's generic slug routing so that category slugs and CMS
 * page slugs reach this plugin's controllers. The handler runs when the routing event is published
 * and matches the URL record's entity name without regard to case. It then fills in the
 * controller, action and slug values and sets StopProcessing to signal that the values were
 * handled here.
 */
using Nop.Services.Events;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Mvc.Routing;
using System;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.CMSManager
{
    public class GenericRoutingEventConsumer : IConsumer<GenericRoutingEvent>
    {
        #region Methods
        public Task HandleEventAsync(GenericRoutingEvent eventMessage)
        {
            if (eventMessage == null)
                return Task.CompletedTask;

            var urlRecord = eventMessage.UrlRecord;
            if (urlRecord == null)
                return Task.CompletedTask;

            var routeValues = eventMessage.RouteValues;

            if (routeValues == null)
                return Task.CompletedTask;

            switch (urlRecord.EntityName.ToLowerInvariant())
            {
                case "category":
                    // A category URL that already carries a non-empty catalog SE name is left as
                    // it is. Otherwise a slug such as phones goes to DirectoryCategories with
                    // SeName phones.
                    if (routeValues.TryGetValue(NopRoutingDefaults.RouteValue.CatalogSeName, out var catSeName) && !string.IsNullOrEmpty(catSeName?.ToString()))
                        break;

                    routeValues[NopRoutingDefaults.RouteValue.Controller] = "CMSManagerCategory";
                    routeValues[NopRoutingDefaults.RouteValue.Action] = "DirectoryCategories";
                    routeValues[NopRoutingDefaults.RouteValue.SeName] = urlRecord.Slug;

                    eventMessage.StopProcessing = true;
                    break;

                case "cmspage": //nameof(CMSPage), lower-cased as compared above
                    routeValues[NopRoutingDefaults.RouteValue.Controller] = "CMSManager";
                    routeValues[NopRoutingDefaults.RouteValue.Action] = "PageDetails";
                    // For example, slug about-us with EntityId 12 yields PageDetails with pageId
                    // 12 and SeName about-us.
                    routeValues["pageId"] = urlRecord.EntityId;
                    routeValues[NopRoutingDefaults.RouteValue.SeName] = urlRecord.Slug;

                    eventMessage.StopProcessing = true;
                    break;
            }

            return Task.CompletedTask;
        }
        #endregion Methods
    }
}
