/*
 * Describes one CMS menu entry, a page group or a page, with nested children in
 * SubNavigationItems. Copying an entry with a with expression runs the protected constructor,
 * which copies the whole subtree instead of sharing child lists.
 */
using System.Linq;
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represent a navigation item for the CMS menu  
/// </summary>
public record PageNavigationItemModel : BaseNopEntityModel
{
    #region Ctor

    public PageNavigationItemModel()
    {
        SubNavigationItems = [];
    }

    /// <summary>
    /// Run by with expressions; the generated copy would otherwise share one SubNavigationItems
    /// list between original and copy.
    /// </summary>
    protected PageNavigationItemModel(PageNavigationItemModel original) : base(original)
    {
        Name = original.Name;
        ParentGroupId = original.ParentGroupId;
        SeName = original.SeName;
        NumberOfPages = original.NumberOfPages;
        IsGroup = original.IsGroup;
        IsActive = original.IsActive;
        CurrentPageId = original.CurrentPageId;
        SubNavigationItems = [];
        foreach (var item in original.SubNavigationItems.ToList())
        {
            // This with runs the same constructor for the child, so copying recurses through every
            // level.
            var copy = item with { };
            SubNavigationItems.Add(copy);
        }
    }

    #endregion

    #region Properties

    public string Name { get; set; }

    public int ParentGroupId { get; set; }

    public string SeName { get; set; }

    public int? NumberOfPages { get; set; }

    public bool IsGroup { get; set; }

    public bool IsActive { get; set; }

    public int CurrentPageId { get; set; }

    public List<PageNavigationItemModel> SubNavigationItems { get; set; }

    #endregion
}
