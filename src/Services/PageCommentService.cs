using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Core;
using Nop.Data;

namespace MelveVo.Plugin.Misc.CMSManager.Services;

/// <summary>
/// Represents the page comment service implementation.
/// </summary>
public class PageCommentService: IPageCommentService
{
    #region Fields

    private readonly IRepository<CMSPageComment> _pageCommentRepository;

    #endregion

    #region Ctor

    public PageCommentService(IRepository<CMSPageComment>  pageCommentRepository)
    {
        _pageCommentRepository = pageCommentRepository;
    }

    #endregion
    #region Methods
    
    public virtual async Task<IPagedList<CMSPageComment>> GetAllPageCommentsAsync
        (int customerId = 0, int pageId = 0,
            int pageIndex = 0, int pageSize = int.MaxValue - 1)
    {
        return await _pageCommentRepository.GetAllPagedAsync(query =>
        {
            if (customerId != 0)
                query =  query.Where(comment => comment.CustomerId == customerId);
            
            if (pageId != 0)
                query =  query.Where(comment => comment.PageId == pageId);

            return query.OrderBy(comment => comment.CreatedOnUtc);
        }, pageIndex, pageSize);
    }
    
    /// <summary>
    /// Gets  a page comment of the given ID.
    /// </summary>
    /// <param name="pageCommentId">The pageCommentId</param>
    /// <returns>The page comment</returns>
    /// <remarks>The result of the action.</remarks>
    public virtual async Task<CMSPageComment> GetPageCommentByIdAsync(int pageCommentId)
    {
        if (pageCommentId == 0)
            return null;

        return await _pageCommentRepository.GetByIdAsync(pageCommentId);
    }
    
    /// <summary>
    /// Gets a page comments by identifiers.
    /// </summary>
    /// <param name="commentIds">The comment identifiers.</param>
    /// <returns>The list of comments.</returns>
    /// <remarks>The result of the action.</remarks>
    public virtual async Task<IList<CMSPageComment>> GetPageCommentsByIdsAsync(int[] commentIds)
    {
        return await _pageCommentRepository.GetByIdsAsync(commentIds);
    }

    /// <summary>
    /// Deletes a page comment.
    /// </summary>
    /// <param name="pageComment">The page comment.</param>
    /// <remarks>The result of the action.</remarks>
    public virtual async Task DeletePageCommentAsync(CMSPageComment pageComment)
    {
        if (pageComment is null)
            throw new ArgumentNullException(nameof(pageComment));

        await _pageCommentRepository.DeleteAsync(pageComment);
    }
    
    /// <summary>
    /// Inserts a page comment.
    /// </summary>
    /// <param name="pageComment">The page comment.</param>
    /// <remarks>The result of the action.</remarks>
    public virtual async Task InsertPageCommentAsync(CMSPageComment pageComment)
    {
        if (pageComment is null)
            throw new ArgumentNullException(nameof(pageComment));

        await _pageCommentRepository.InsertAsync(pageComment);
    }

    /// <summary>
    /// Updates the page comment.
    /// </summary>
    /// <param name="pageComment">The page comment.</param>
    /// <remarks>The result of the action.</remarks>
    public virtual async Task UpdatePageCommentAsync(CMSPageComment pageComment)
    {
        if (pageComment is null)
            throw new ArgumentNullException(nameof(pageComment));

        await _pageCommentRepository.UpdateAsync(pageComment);
    } 
    
    #endregion
}
