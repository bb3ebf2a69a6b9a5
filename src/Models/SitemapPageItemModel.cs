/*
 * Holds one page's name and search-engine name for a sitemap entry.
 */
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models
{
    public record SitemapPageItemModel
    {
        public string Name { get; set; }

        public string SeName { get; set; }
    }
}
