// Stand-in for nopCommerce 4.90 (served by no package registry): message templates, tokens, e-mail accounts and the e-mail queue.
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Localization;

namespace Nop.Services.Messages;

public class Token
{
    public Token(string key, object value, bool neverHtmlEncoded = false)
    {
        Key = key;
        Value = value;
        NeverHtmlEncoded = neverHtmlEncoded;
    }

    public string Key { get; }
    public object Value { get; }
    public bool NeverHtmlEncoded { get; }

    public override string ToString() => $"{Key}: {Value}";
}

public interface ITokenizer
{
    string Replace(string template, IEnumerable<Token> tokens, bool htmlEncode);
}

/// <summary>Replaces each %Key% of the template by the token's value.</summary>
public class Tokenizer : ITokenizer
{
    /// <summary>
    /// This stub swaps only plain %Key% placeholders, with ordinal and case-sensitive matching,
    /// unlike nopCommerce's Tokenizer, which also handles %if ... endif% conditional blocks and can
    /// match keys regardless of case when a message template setting asks for it.
    /// </summary>
    public string Replace(string template, IEnumerable<Token> tokens, bool htmlEncode)
    {
        if (string.IsNullOrEmpty(template))
            return template;
        foreach (var token in tokens)
        {
            var value = token.Value?.ToString() ?? string.Empty;
            if (htmlEncode && !token.NeverHtmlEncoded)
                value = WebUtility.HtmlEncode(value);
            template = template.Replace($"%{token.Key}%", value, StringComparison.Ordinal);
        }
        return template;
    }
}

public interface IMessageTokenProvider
{
    Task AddStoreTokensAsync(IList<Token> tokens, Store store, EmailAccount emailAccount, int languageId);
    Task AddCustomerTokensAsync(IList<Token> tokens, Customer customer);
}

public class MessageTokenProvider : IMessageTokenProvider
{
    private readonly ILocalizationService _localizationService;

    public MessageTokenProvider(ILocalizationService localizationService) => _localizationService = localizationService;

    /// <summary>
    /// This stub adds just these three store tokens, unlike nopCommerce, which also adds tokens
    /// such as the store's company name, address and phone.
    /// </summary>
    public async Task AddStoreTokensAsync(IList<Token> tokens, Store store, EmailAccount emailAccount, int languageId)
    {
        ArgumentNullException.ThrowIfNull(store);
        tokens.Add(new Token("Store.Name", await _localizationService.GetLocalizedAsync(store, x => x.Name, languageId)));
        tokens.Add(new Token("Store.URL", store.Url, true));
        tokens.Add(new Token("Store.Email", emailAccount?.Email));
    }

    /// <summary>
    /// This stub adds only these three customer tokens, unlike nopCommerce, which adds more, such
    /// as the first and last name as separate tokens.
    /// </summary>
    public Task AddCustomerTokensAsync(IList<Token> tokens, Customer customer)
    {
        ArgumentNullException.ThrowIfNull(customer);
        tokens.Add(new Token("Customer.Email", customer.Email));
        tokens.Add(new Token("Customer.Username", customer.Username));
        tokens.Add(new Token("Customer.FullName", $"{customer.FirstName} {customer.LastName}".Trim()));
        return Task.CompletedTask;
    }
}

/// <summary>Raised when the tokens of a message have been added, so that consumers may add their own.</summary>
public class MessageTokensAddedEvent<TToken>
{
    public MessageTokensAddedEvent(MessageTemplate message, IList<TToken> tokens)
    {
        Message = message;
        Tokens = tokens;
    }

    public MessageTemplate Message { get; }
    public IList<TToken> Tokens { get; }
}

public static class EventPublisherExtensions
{
    public static async Task MessageTokensAddedAsync<TToken>(this IEventPublisher eventPublisher, MessageTemplate message, IList<TToken> tokens) =>
        await eventPublisher.PublishAsync(new MessageTokensAddedEvent<TToken>(message, tokens));
}

public interface IMessageTemplateService
{
    Task<IList<MessageTemplate>> GetMessageTemplatesByNameAsync(string messageTemplateName, int? storeId = null);
    Task InsertMessageTemplateAsync(MessageTemplate messageTemplate);
    Task DeleteMessageTemplateAsync(MessageTemplate messageTemplate);
}

public class MessageTemplateService : IMessageTemplateService
{
    private readonly IRepository<MessageTemplate> _messageTemplateRepository;
    private readonly IRepository<StoreMapping> _storeMappingRepository;

    public MessageTemplateService(IRepository<MessageTemplate> messageTemplateRepository, IRepository<StoreMapping> storeMappingRepository)
    {
        _messageTemplateRepository = messageTemplateRepository;
        _storeMappingRepository = storeMappingRepository;
    }

    public Task<IList<MessageTemplate>> GetMessageTemplatesByNameAsync(string messageTemplateName, int? storeId = null)
    {
        if (string.IsNullOrWhiteSpace(messageTemplateName))
            throw new ArgumentException(null, nameof(messageTemplateName));
        var query = _messageTemplateRepository.Table.Where(mt => mt.Name == messageTemplateName);
        if (storeId > 0)
        {
            var mapped = _storeMappingRepository.Table.Where(sm => sm.EntityName == nameof(MessageTemplate) && sm.StoreId == storeId.Value)
                .Select(sm => sm.EntityId).ToList();
            query = query.Where(mt => !mt.LimitedToStores || mapped.Contains(mt.Id));
        }
        return Task.FromResult<IList<MessageTemplate>>(query.OrderBy(mt => mt.Id).ToList());
    }

    public async Task InsertMessageTemplateAsync(MessageTemplate messageTemplate) => await _messageTemplateRepository.InsertAsync(messageTemplate);

    public async Task DeleteMessageTemplateAsync(MessageTemplate messageTemplate) => await _messageTemplateRepository.DeleteAsync(messageTemplate);
}

public interface IEmailAccountService
{
    Task<EmailAccount> GetEmailAccountByIdAsync(int emailAccountId);
    Task<IList<EmailAccount>> GetAllEmailAccountsAsync();
}

public class EmailAccountService : IEmailAccountService
{
    private readonly IRepository<EmailAccount> _emailAccountRepository;

    public EmailAccountService(IRepository<EmailAccount> emailAccountRepository) => _emailAccountRepository = emailAccountRepository;

    public async Task<EmailAccount> GetEmailAccountByIdAsync(int emailAccountId) =>
        emailAccountId == 0 ? null : await _emailAccountRepository.GetByIdAsync(emailAccountId);

    public Task<IList<EmailAccount>> GetAllEmailAccountsAsync() =>
        Task.FromResult<IList<EmailAccount>>(_emailAccountRepository.Table.OrderBy(ea => ea.Id).ToList());
}

public interface IQueuedEmailService
{
    Task InsertQueuedEmailAsync(QueuedEmail queuedEmail);
}

/// <summary>Queues e-mails in the QueuedEmail table; nothing is sent.</summary>
public class QueuedEmailService : IQueuedEmailService
{
    private readonly IRepository<QueuedEmail> _queuedEmailRepository;

    public QueuedEmailService(IRepository<QueuedEmail> queuedEmailRepository) => _queuedEmailRepository = queuedEmailRepository;

    public async Task InsertQueuedEmailAsync(QueuedEmail queuedEmail) => await _queuedEmailRepository.InsertAsync(queuedEmail);
}

/// <summary>The workflow messages of the plugin are extension methods of this service.</summary>
public interface IWorkflowMessageService
{
}

/// <summary>
/// This stub has no members, unlike nopCommerce's WorkflowMessageService, which has its own methods
/// that send messages such as the customer welcome and order notifications.
/// </summary>
public class WorkflowMessageService : IWorkflowMessageService
{
}

/// <summary>
/// This stub has only these two values, unlike nopCommerce's NotifyType, which also has Warning.
/// </summary>
public enum NotifyType
{
    Success,
    Error
}

public class NotifyData
{
    public NotifyType Type { get; set; }
    public string Message { get; set; }
    public bool Encode { get; set; }
}

/// <summary>
/// This stub has no warning notification and no overload that takes an exception, unlike
/// nopCommerce's INotificationService, which has both.
/// </summary>
public interface INotificationService
{
    IList<NotifyData> Notifications { get; }
    void SuccessNotification(string message, bool encode = true);
    void ErrorNotification(string message, bool encode = true);
}

/// <summary>Keeps the notifications in TempData, so a redirect still shows them; reading them marks them as shown.</summary>
public class NotificationService : INotificationService
{
    private const string TempDataKey = "nop.notifications";
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ITempDataDictionaryFactory _tempDataDictionaryFactory;

    public NotificationService(IHttpContextAccessor httpContextAccessor, ITempDataDictionaryFactory tempDataDictionaryFactory)
    {
        _httpContextAccessor = httpContextAccessor;
        _tempDataDictionaryFactory = tempDataDictionaryFactory;
    }

    private ITempDataDictionary TempData => _tempDataDictionaryFactory.GetTempData(_httpContextAccessor.HttpContext);

    public IList<NotifyData> Notifications =>
        TempData[TempDataKey] is string json ? JsonConvert.DeserializeObject<List<NotifyData>>(json) : new List<NotifyData>();

    private void Add(NotifyType type, string message, bool encode)
    {
        var notifications = Notifications;
        notifications.Add(new NotifyData { Type = type, Message = message, Encode = encode });
        TempData[TempDataKey] = JsonConvert.SerializeObject(notifications);
    }

    public void SuccessNotification(string message, bool encode = true) => Add(NotifyType.Success, message, encode);

    public void ErrorNotification(string message, bool encode = true) => Add(NotifyType.Error, message, encode);
}
