using FluentValidation;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Misc.CMSManager.Validators.Admin;

/// <summary>
/// 页面模板验证器
/// 用于验证页面模板表单数据的完整性和合法性
/// </summary>
public class PageTemplateValidator : BaseNopValidator<PageTemplateModel>
{
    #region Ctor

    /// <summary>
    /// 初始化页面模板验证器的新实例
    /// </summary>
    /// <param name="localizationService">本地化服务，用于获取本地化的错误消息</param>
    public PageTemplateValidator(ILocalizationService localizationService)
    {
        //验证名称：必须提供
        RuleFor(x => x.Name).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("MelveVo.CMSManager.Template.Name.Required"));

        //验证视图路径：必须提供
        RuleFor(x => x.ViewPath).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("MelveVo.CMSManager.Template.ViewPath.Required"));
    }

    #endregion
}
