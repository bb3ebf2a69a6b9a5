/*
 * Search criteria for page templates, bundled with a blank template model for adding one and a
 * list of page types to pick from.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models.Admin;

public record PageTemplateSearchModel : BaseSearchModel
{
    #region Ctor

    /// <summary>
    /// Starts both properties non-null, with the page type list empty.
    /// </summary>
    public PageTemplateSearchModel()
    {
        AvailablePageTypes = new List<SelectListItem>();
        
        AddPageTemplate = new PageTemplateModel();
    }

    #endregion

    #region Properties

    public PageTemplateModel AddPageTemplate { get; set; }

    public IList<SelectListItem> AvailablePageTypes { get; set; }

    #endregion
}
