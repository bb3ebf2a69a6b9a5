// Stand-in for nopCommerce 4.90 (served by no package registry): topics.
using Nop.Core;
using Nop.Core.Domain.Topics;
using Nop.Data;
using Nop.Services.Security;
using Nop.Services.Stores;

namespace Nop.Services.Topics;

public interface ITopicService
{
    Task<IList<Topic>> GetAllTopicsAsync(int storeId, bool ignoreAcl = false, bool showHidden = false, bool onlyIncludedInTopMenu = false);
    Task DeleteTopicAsync(Topic topic);
}

public class TopicService : ITopicService
{
    private readonly IRepository<Topic> _topicRepository;
    private readonly IAclService _aclService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly IWorkContext _workContext;

    public TopicService(IRepository<Topic> topicRepository, IAclService aclService, IStoreMappingService storeMappingService, IWorkContext workContext)
    {
        _topicRepository = topicRepository;
        _aclService = aclService;
        _storeMappingService = storeMappingService;
        _workContext = workContext;
    }

    public async Task<IList<Topic>> GetAllTopicsAsync(int storeId, bool ignoreAcl = false, bool showHidden = false, bool onlyIncludedInTopMenu = false)
    {
        var query = _topicRepository.Table.Where(t => (showHidden || t.Published) && (!onlyIncludedInTopMenu || t.IncludeInTopMenu));
        query = await _storeMappingService.ApplyStoreMapping(query, storeId);
        if (!ignoreAcl)
            query = await _aclService.ApplyAcl(query, await _workContext.GetCurrentCustomerAsync());
        return query.OrderBy(t => t.DisplayOrder).ThenBy(t => t.SystemName).ToList();
    }

    public async Task DeleteTopicAsync(Topic topic) => await _topicRepository.DeleteAsync(topic);
}
