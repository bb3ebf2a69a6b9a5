// Stand-in for nopCommerce 4.90 (served by no package registry): null JSON result and model state errors.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Nop.Web.Framework.Mvc;

public class NullJsonResult : JsonResult
{
    public NullJsonResult() : base(null) { }
}

public static class ModelStateExtensions
{
    public static object SerializeErrors(this ModelStateDictionary modelState) =>
        modelState.Where(entry => entry.Value.Errors.Any())
            .ToDictionary(entry => entry.Key, entry => entry.Value.Errors.Select(e => e.ErrorMessage).ToArray());
}
