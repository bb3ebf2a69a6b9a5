/*
 * Describes one comment on a CMS page as a row for the admin comment grid. It pairs the page and
 * customer ids with readable text for each, and a paged list model wraps the rows.
 */
using System;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

/// <summary>
/// Represents a page comment model
/// </summary>
public record PageCommentModel : BaseNopEntityModel
{
    #region Propeties
    /// <summary>
    /// PageTitle only shows this page; the id is what identifies it.
    /// </summary>
    public int PageId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Comments.Fields.Page")]
    public string PageTitle { get; set; }

    /// <summary>
    /// CustomerInfo is display text; this id identifies the customer.
    /// </summary>
    public int CustomerId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Comments.Fields.Customer")]
    public string CustomerInfo { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Comments.Fields.Comment")]
    public string Comment { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.CMSManager.Comments.Fields.CreatedOn")]
    public DateTime CreatedOn { get; set; }

    #endregion
}

/// <summary>
/// Represents a page comment list model
/// </summary>
public record PageCommentListModel : BasePagedListModel<PageCommentModel>
{
    #region Ctor

    public PageCommentListModel()
    {
    }

    #endregion
}
