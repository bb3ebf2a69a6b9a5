// Stand-in for nopCommerce 4.90 (served by no package registry): base view component.
using Microsoft.AspNetCore.Mvc;

namespace Nop.Web.Framework.Components;

public abstract class NopViewComponent : ViewComponent;
