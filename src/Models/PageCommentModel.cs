using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a page comment shown on the public page
/// </summary>
public record PageCommentModel : BaseNopEntityModel
{
    #region Properties

    public int CustomerId { get; set; }

    public string CustomerName { get; set; }

    public string CustomerAvatarUrl { get; set; }

    public string CommentText { get; set; }

    public DateTime CreatedOn { get; set; }

    public bool AllowViewingProfiles { get; set; }

    #endregion
}
