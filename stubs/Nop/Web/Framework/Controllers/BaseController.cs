// Stand-in for nopCommerce 4.90 (served by no package registry): base MVC controller.
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Services.Localization;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.Controllers;

public abstract class BaseController : Controller
{
    private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNamingPolicy = null };

    public override JsonResult Json(object data) => new(data, _jsonOptions);

    protected virtual IActionResult ErrorJson(object errors) => Json(new { error = errors });

    /// <summary>
    /// An empty viewName is not replaced by the current action name here, as nopCommerce does.
    /// </summary>
    protected virtual async Task<string> RenderPartialViewToStringAsync(string viewName, object model)
    {
        var viewEngine = HttpContext.RequestServices.GetRequiredService<ICompositeViewEngine>();
        var result = viewEngine.GetView(null, viewName, false);
        if (!result.Success)
            result = viewEngine.FindView(ControllerContext, viewName, false);
        if (!result.Success)
            throw new InvalidOperationException($"View {viewName} not found");
        ViewData.Model = model;
        await using var writer = new StringWriter();
        var viewContext = new ViewContext(ControllerContext, result.View, ViewData, TempData, writer, new HtmlHelperOptions());
        await result.View.RenderAsync(viewContext);
        return writer.ToString();
    }

    protected virtual void DisplayEditLink(string editPageUrl) => HttpContext.Items["nop.EditPageUrl"] = editPageUrl;

    protected virtual async Task SetWorkingLanguageIdAsync() =>
        ViewData["WorkingLanguageId"] = (await HttpContext.RequestServices.GetRequiredService<IWorkContext>().GetWorkingLanguageAsync()).Id;

    protected virtual Task AddLocalesAsync<TLocalizedModelLocal>(ILanguageService languageService, IList<TLocalizedModelLocal> locales,
        Action<TLocalizedModelLocal, int> configure) where TLocalizedModelLocal : ILocalizedLocaleModel =>
        AddLocalesAsync(languageService, locales, (locale, languageId) =>
        {
            configure?.Invoke(locale, languageId);
            return Task.CompletedTask;
        });

    protected virtual async Task AddLocalesAsync<TLocalizedModelLocal>(ILanguageService languageService, IList<TLocalizedModelLocal> locales,
        Func<TLocalizedModelLocal, int, Task> configure) where TLocalizedModelLocal : ILocalizedLocaleModel
    {
        foreach (var language in await languageService.GetAllLanguagesAsync(true))
        {
            var locale = Activator.CreateInstance<TLocalizedModelLocal>();
            locale.LanguageId = language.Id;
            if (configure != null)
                await configure(locale, language.Id);
            locales.Add(locale);
        }
    }
}
