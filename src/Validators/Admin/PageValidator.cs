using FluentValidation;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Misc.CMSManager.Validators.Admin;

/// <summary>
/// 页面验证器
/// 用于验证页面表单数据的完整性和合法性
/// </summary>
public class PageValidator : BaseNopValidator<PageModel>
{
    #region Ctor

    /// <summary>
    /// 初始化页面验证器的新实例
    /// </summary>
    /// <param name="localizationService">本地化服务，用于获取本地化的错误消息</param>
    public PageValidator(ILocalizationService localizationService)
    {
        //验证名称：必须提供
        RuleFor(x => x.Name).NotNull().WithMessageAwait(localizationService.GetResourceAsync("MelveVo.CMSManager.Page.Name.Required"));

        //验证日期：必须提供
        RuleFor(x => x.DateUtc).NotNull().WithMessageAwait(localizationService.GetResourceAsync("MelveVo.CMSManager.Page.Date.Required"));
    }

    #endregion
}
