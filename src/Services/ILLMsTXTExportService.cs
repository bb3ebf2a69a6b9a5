namespace MelveVo.Plugin.Misc.CMSManager.Services;

public partial interface ILLMsTXTExportService
{
    /// <summary>
    /// Gets a rendered list of pages formatted for LLMs.txt
    /// </summary>
    /// <param name="storeId">Store identifier</param>
    /// <param name="languageId">Language identifier</param>
    /// <returns>A string</returns>
    Task<string> GetPagesForLLMsTXTAsync(int storeId, int languageId);
}
