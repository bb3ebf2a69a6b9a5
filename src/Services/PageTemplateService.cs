/*
 * Provides page-template data access as thin calls to the nopCommerce repository. Insert, update
 * and delete throw ArgumentNullException for a null template before the repository is touched.
 * List reads are ordered by DisplayOrder and then Id, and they include rows flagged as deleted. A
 * lookup by Id 0 returns null without any query.
 */
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Data;
using Nop.Services.Media;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

public class PageTemplateService : IPageTemplateService
{
    private readonly IRepository<CMSPageTemplate> _pageTemplateRepository;

    public PageTemplateService(IRepository<CMSPageTemplate> pageTemplateRepository)
    {
        _pageTemplateRepository = pageTemplateRepository;
    }

    public virtual async Task DeletePageTemplateAsync(CMSPageTemplate pageTemplate)
    {
        if (pageTemplate == null)
            throw new ArgumentNullException(nameof(pageTemplate));

        await _pageTemplateRepository.DeleteAsync(pageTemplate);
    }

    public virtual async Task<IList<CMSPageTemplate>> GetAllPageTemplatesAsync(int pageTypeId = 0)
    {
        // includeDeleted: true keeps soft-deleted templates in the result, so they appear in lists
        // alongside active ones.
        var templates = await _pageTemplateRepository.GetAllAsync(query =>
        {
            return from t in query
                   orderby t.DisplayOrder, t.Id
                   select t;
        }, cache => default, includeDeleted: true);
        // A pageTypeId of 0 means no filter. Otherwise the full list is loaded and filtered in
        // memory, keeping its order; e.g. pageTypeId 2 returns only templates whose PageTypeId is
        // 2.
        if (pageTypeId == 0)
            return templates;

        return templates.Where(c => c.PageTypeId == pageTypeId).ToList();
    }

    public virtual async Task<CMSPageTemplate> GetPageTemplateByIdAsync(int pageTemplateId)
    {
        // Id 0 is treated as "no template" and short-circuits to null instead of reaching the
        // repository.
        if (pageTemplateId == 0)
            return null;

        return await _pageTemplateRepository.GetByIdAsync(pageTemplateId, cache => default);
    }

    public virtual async Task InsertPageTemplateAsync(CMSPageTemplate pageTemplate)
    {
        if (pageTemplate == null)
            throw new ArgumentNullException(nameof(pageTemplate));

        await _pageTemplateRepository.InsertAsync(pageTemplate);
    }

    public virtual async Task UpdatePageTemplateAsync(CMSPageTemplate pageTemplate)
    {
        if (pageTemplate == null)
            throw new ArgumentNullException(nameof(pageTemplate));

        await _pageTemplateRepository.UpdateAsync(pageTemplate);
    }
}
