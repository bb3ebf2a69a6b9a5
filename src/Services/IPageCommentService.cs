using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

/// <summary>
/// Represents a page comment service
/// </summary>
public partial interface IPageCommentService
{
    /// <summary>
    /// Gets page comment
    /// </summary>
    /// <param name="customerId">The customer identifier; pass 0 to load all records</param>
    /// <param name="pageId">Page identifier</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Comments</returns>
    Task<IPagedList<CMSPageComment>> GetAllPageCommentsAsync(int customerId = 0, int pageId = 0, int pageIndex = 0, int pageSize = int.MaxValue - 1);

    /// <summary>
    /// Gets a page comment
    /// </summary>
    /// <param name="pageCommentId">Page comment identifier</param>
    /// <returns>Page comment</returns>
    Task<CMSPageComment> GetPageCommentByIdAsync(int pageCommentId);

    /// <summary> 
    /// Get page comments by identifiers 
    /// </summary> 
    /// <param name="commentIds">Page comment identifiers</param> 
    /// <returns>Page comments</returns> 
    Task<IList<CMSPageComment>> GetPageCommentsByIdsAsync(int[] commentIds);

    /// <summary>
    /// Deletes a page comment
    /// </summary>
    /// <param name="pageComment">Page comment</param>
    Task DeletePageCommentAsync(CMSPageComment pageComment);

    /// <summary>
    /// Inserts a page comment
    /// </summary>
    /// <param name="pageComment">Page comment</param>
    Task InsertPageCommentAsync(CMSPageComment pageComment);

    /// <summary>
    /// Updates a page comment
    /// </summary>
    /// <param name="pageComment">Page comment</param>
    Task UpdatePageCommentAsync(CMSPageComment pageComment);
}
