using FluentValidation;
using MelveVo.Plugin.Misc.CMSManager.Models;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Misc.CMSManager.Validators;

/// <summary>
///     页面详情模型验证器
///     用于验证在页面上添加评论时表单的数据完整性和合法性
/// </summary>
public class PageDetailsModelValidator : BaseNopValidator<SimplePageDetailsModel>
{
    #region Ctor

    /// <summary>
    ///     初始化页面详情模型验证器的新实例
    /// </summary>
    /// <param name="localizationService">本地化服务，用于获取本地化的错误消息</param>
    public PageDetailsModelValidator(ILocalizationService localizationService)
    {
        //验证评论文本：必须提供（当添加新评论时）
        //AddNewComment 是嵌套对象，只有当 AddNewComment 不为 null 时才验证 CommentText
        RuleFor(x => x.AddNewComment!.CommentText!)
            .NotEmpty()
            .WithMessageAwait(localizationService.GetResourceAsync("MelveVo.CMSManager.Comments.CommentText.Required"))
            .When(x => x.AddNewComment != null);
    }

    #endregion
}
