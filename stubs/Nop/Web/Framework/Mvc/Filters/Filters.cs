// Stand-in for nopCommerce 4.90 (served by no package registry): MVC filters and action selectors.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Security;

namespace Nop.Web.Framework.Mvc.Filters;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class CheckPermissionAttribute : Attribute, IAsyncAuthorizationFilter
{
    public CheckPermissionAttribute(string permissionSystemName) => PermissionSystemName = permissionSystemName;

    public string PermissionSystemName { get; }

    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        if (context.Result != null)
            return;
        var permissionService = context.HttpContext.RequestServices.GetRequiredService<IPermissionService>();
        if (!await permissionService.AuthorizeAsync(PermissionSystemName))
            context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
    }
}

public class AuthorizeAdminAttribute : CheckPermissionAttribute
{
    public AuthorizeAdminAttribute() : base(StandardPermission.Security.ACCESS_ADMIN_PANEL) { }
}

public class ParameterBasedOnFormNameAttribute : ActionFilterAttribute
{
    private readonly string _formKeyName;
    private readonly string _actionParameterName;

    public ParameterBasedOnFormNameAttribute(string formKeyName, string actionParameterName)
    {
        _formKeyName = formKeyName;
        _actionParameterName = actionParameterName;
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        var request = context.HttpContext.Request;
        context.ActionArguments[_actionParameterName] = request.HasFormContentType &&
            request.Form.Keys.Any(key => key.Equals(_formKeyName, StringComparison.InvariantCultureIgnoreCase));
    }
}

/// <summary>
/// Only an exact, case-insensitive key match counts here; nopCommerce's attribute also offers a
/// starts-with mode.
/// </summary>
public class FormValueRequiredAttribute : ActionMethodSelectorAttribute
{
    private readonly string[] _submitButtonNames;

    public FormValueRequiredAttribute(params string[] submitButtonNames) => _submitButtonNames = submitButtonNames;

    public override bool IsValidForRequest(RouteContext routeContext, ActionDescriptor action)
    {
        var request = routeContext.HttpContext.Request;
        return HttpMethods.IsPost(request.Method) && request.HasFormContentType &&
            _submitButtonNames.Any(name => request.Form.Keys.Any(key => key.Equals(name, StringComparison.InvariantCultureIgnoreCase)));
    }
}

public class ValidateCaptchaAttribute : ActionFilterAttribute
{
    private readonly string _actionParameterName;

    public ValidateCaptchaAttribute(string actionParameterName = "captchaValid") => _actionParameterName = actionParameterName;

    /// <summary>
    /// Always sets the argument to true without checking any captcha response, unlike nopCommerce,
    /// which validates the posted reCAPTCHA.
    /// </summary>
    public override void OnActionExecuting(ActionExecutingContext context) => context.ActionArguments[_actionParameterName] = true;
}
