/*
 * Holds the navigation menu as a list of top-level items plus the id of the current page. Its copy
 * constructor gives the copy its own list and copies each item with a with expression, which also
 * copies their nested children.
 */
using System.Linq;
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represent a Page CMS Navigation Menu model    
/// </summary>
public record PageNavigationMenuModel : BaseNopModel
{
    #region Ctor

    public PageNavigationMenuModel()
    {
        NavigationItems = [];
    }

    protected PageNavigationMenuModel(PageNavigationMenuModel original) : base(original)
    {
        CurrentPageId = original.CurrentPageId;
        NavigationItems = new List<PageNavigationItemModel>();
        foreach (var item in original.NavigationItems.ToList())
        {
            var copy = item with { };
            NavigationItems.Add(copy);
        }
    }

    #endregion

    #region Properties

    public int CurrentPageId { get; set; }

    public IList<PageNavigationItemModel> NavigationItems { get; set; }

    #endregion
}
