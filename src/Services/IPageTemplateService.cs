/*
 * Declares the asynchronous contract for CMS page templates: list them, optionally by a page type
 * id that defaults to zero, fetch one by id, and insert, update or delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Domain;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

public interface IPageTemplateService
{
    Task DeletePageTemplateAsync(CMSPageTemplate pageTemplate);
    Task<IList<CMSPageTemplate>> GetAllPageTemplatesAsync(int pageTypeId = 0);
    Task<CMSPageTemplate> GetPageTemplateByIdAsync(int pageTemplateId);
    Task InsertPageTemplateAsync(CMSPageTemplate pageTemplate);
    Task UpdatePageTemplateAsync(CMSPageTemplate pageTemplate);
}
