// Stand-in for nopCommerce 4.90 (served by no package registry): base controller of the admin area (admin access required).
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;

namespace Nop.Web.Areas.Admin.Controllers;

[Area(AreaNames.ADMIN)]
[AuthorizeAdmin]
public abstract class BaseAdminController : BaseController;
