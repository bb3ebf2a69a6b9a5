/*
 * Page-related helpers. Four Find methods scan an in-memory list for the first record that matches
 * both an entity id and a page id, and return null if none does. CanAddParentPageIdsAsync walks
 * pages through IPageService to test a proposed parent id. GetPageGroupBreadCrumbAsync climbs the
 * ParentPageId chain to build a localized trail. ParseTags turns the comma-separated Tags string
 * into trimmed entries.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

public static class CMSManagerExtensions
{
    public static CMSPageProduct FindPageProduct(this IList<CMSPageProduct> source, int productId, int pageId)
    {
        foreach (var product in source)
            if (product.ProductId == productId && product.PageId == pageId)
                return product;

        return null;
    }
    
    public static CMSPageCategory FindPageCategory(this IList<CMSPageCategory> source, int categoryId, int pageId)
    {
        foreach (var category in source)
            if (category.CategoryId == categoryId && category.PageId == pageId)
                return category;

        return null;
    }
    
    public static CMSPageManufacturer FindPageManufacturer(this IList<CMSPageManufacturer> source, int manufacturerId, int pageId)
    {
        foreach (var manufacturer in source)
            if (manufacturer.ManufacturerId == manufacturerId && manufacturer.PageId == pageId)
                return manufacturer;

        return null;
    }
    
    public static CMSPageGroup FindPageGroup(this IList<CMSPageGroup> source, int groupId, int pageId)
    {
        foreach (var group in source)
            if (group.GroupId == groupId && group.PageId == pageId)
                return group;

        return null;
    }
    
    /// <summary>
    /// Depth-first check. For each page returned with page.Id as the third filter argument, it
    /// fails if that page's Id equals parentPageId, and otherwise repeats the check on that page. A
    /// match at any depth yields false; an empty result yields true.
    /// </summary>
    public static async Task<bool> CanAddParentPageIdsAsync(this IPageService pageService, CMSPage page, int parentPageId)
    {
        var pages = await pageService.GetAllPagesAsync("", 0, page.Id, 0, 0, 0, 0, 0, int.MaxValue - 1, 0, null, false);
        foreach (var p in pages)
        {
            if (p.Id == parentPageId)
                return false;

            if (!await CanAddParentPageIdsAsync(pageService, p, parentPageId))
                return false;
        }

        return true;
    }
    
    public static async Task<string> GetPageGroupBreadCrumbAsync(this CMSPage page, IPageService pageService, ILocalizationService localizationService)
    {
        // Example: page C has parent B, and B's parent A has ParentPageId 0. The result is "A >> B
        // >> C", because each step puts the higher name in front.
        var breadCrumb = string.Empty;

        //prevent cyclic references (add 10 limit)
        int i = 0;
        // The counter caps the walk at 10 pages so a parent loop cannot spin forever. A deleted
        // page or a null parent lookup also ends it, leaving the names gathered so far.
        while (page != null && !page.Deleted && i < 10)
        {
            i++;
            var locPageName = await localizationService.GetLocalizedAsync(page, x => x.Name);
           
            if (string.IsNullOrEmpty(breadCrumb))
                breadCrumb = locPageName;
            else
                breadCrumb = $"{locPageName} >> {breadCrumb}";

            if (page.ParentPageId > 0)
                page = await pageService.GetPageByIdAsync(page.ParentPageId); 
            else
                page = null;

        }

        return breadCrumb;
    }
    
    /// <summary>
    /// Example: Tags "news, ,sale " splits into "news", " " and "sale ". The blank entry is dropped
    /// and the rest are trimmed, giving ["news", "sale"]. Null or empty Tags gives an empty array.
    /// </summary>
    public static string[] ParseTags(this CMSPage page)
    {
        if (page is null)
            throw new ArgumentNullException(nameof(page));
        
        var list = new List<string>();
        if (!string.IsNullOrEmpty(page.Tags))
        {
        var tags = page.Tags.Split([','], StringSplitOptions.RemoveEmptyEntries);
        
        foreach (var tag in tags)
            if (!String.IsNullOrWhiteSpace(tag))
                list.Add(tag.Trim());
            
        }
        return  list.ToArray();
    }
}
