/*
 * Builds the llms.txt page listing for one store and language as a JSON array string. Store
 * settings gate the export. Pages are fetched on behalf of the background-task customer, kept only
 * when flagged for the sitemap, and sorted. Each page is then resolved to a URL path, a localized
 * title and a description, and written with Utf8JsonWriter. Pages that lack a path or title are
 * left out.
 */
using System.Text;
using System.Text.Json;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

/// <summary>
/// Service that provides pages for LLMs txt export.
/// </summary>
public class LLMsTXTExportService : ILLMsTXTExportService
{
    #region Fields

    private readonly ICustomerService _customerService;
    private readonly ILocalizationService _localizationService;
    private readonly IPageProcessingService _pageProcessingService;
    private readonly IPageService _pageService;
    private readonly ISettingService _settingService;

    #endregion
    
    #region Ctor
    
    public LLMsTXTExportService(ICustomerService customerService,
        ILocalizationService localizationService,
        IPageProcessingService pageProcessingService,
        IPageService pageService,
        ISettingService settingService)
    {
        _customerService = customerService;
        _localizationService = localizationService;
        _pageProcessingService = pageProcessingService;
        _pageService = pageService;
        _settingService = settingService;
    }
    
    #endregion
    
    #region Methods
    
    /// <summary>
    /// Gets pages for llms.txt export as a JSON array string.
    /// </summary>
    /// <param name="storeId">Store identifier.</param>
    /// <param name="languageId">Language identifier.</param>
    /// <returns>The pages for llms.txt.</returns>
    /// <remarks>The result of the action.</remarks>
    public virtual async Task<string> GetPagesForLLMsTXTAsync(int storeId, int languageId)
    {
        var settings = await _settingService.LoadSettingAsync<CMSManagerSettings>(storeId);
        // A disabled plugin for this store yields an empty JSON array rather than null, so callers
        // still get parseable JSON.
        if (!settings.Enabled)
            return "[]";

        // The background-task customer is passed to both the page query and URL resolution, so
        // both work from the same customer's view of the pages.
        var background = await _customerService.GetOrCreateBackgroundTaskUserAsync();

        // DisplayOrder sorts first and Name breaks ties, so two pages with DisplayOrder 1 appear
        // in alphabetical order.
        var pages = (await _pageService.GetAllPagesAsync("", 0, 0, 0, 0, 0, 0, 0, int.MaxValue - 1, storeId, background, false))
            .Where(page => page.IncludeInSitemap)
            .OrderBy(page => page.DisplayOrder)
            .ThenBy(page => page.Name)
            .ToList();

        using var stream = new MemoryStream();
        // The writer has its own using block so it is flushed and disposed before stream.ToArray
        // reads the buffer. Reading inside the block could return incomplete JSON.
        await using (var writer = new Utf8JsonWriter(stream))
        {
            writer.WriteStartArray();
            foreach (var page in pages)
            {
                var path = await _pageProcessingService.GetPageUrlPathAsync(page, storeId, background, languageId);
                if (string.IsNullOrEmpty(path))
                    continue;

                var title = await _localizationService.GetLocalizedAsync(page, x => x.Name, languageId);
                if (string.IsNullOrWhiteSpace(title))
                    continue;

                var description = await _localizationService.GetLocalizedAsync(page, x => x.ShortDescription, languageId);
                // If ShortDescription is empty or whitespace, MetaDescription is used instead. A
                // null result is written as an empty string below.
                if (string.IsNullOrWhiteSpace(description))
                    description = await _localizationService.GetLocalizedAsync(page, x => x.MetaDescription, languageId);

                writer.WriteStartObject();
                writer.WriteString("title", title);
                writer.WriteString("path", path);
                writer.WriteString("description", description ?? string.Empty);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        return Encoding.UTF8.GetString(stream.ToArray());
    }
    #endregion
}
