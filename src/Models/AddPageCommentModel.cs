using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// 添加页面评论模型
/// 包含用于在页面上添加新评论所需的字段
/// </summary>
public record AddPageCommentModel : BaseNopEntityModel
{
    #region Properties

    /// <summary>
    /// 评论文本
    /// </summary>
    [NopResourceDisplayName("MelveVo.CMSManager.Comments.CommentText")]
    public string? CommentText { get; set; }

    /// <summary>
    /// 是否显示验证码
    /// </summary>
    public bool DisplayCaptcha { get; set; }

    #endregion
}
