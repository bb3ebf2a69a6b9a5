/*
 * Builds and queues a store-owner email when a CMS page comment is posted, using the message
 * template, token, localization and queued email services resolved from the engine container. The
 * notification method gets the current store and picks a published language through
 * EnsureLanguageIsActiveAsync. It then loads the template by system name, chooses a sending
 * account, and collects store, comment and customer tokens. Those tokens fill the localized
 * subject and body, and a low-priority queued email is inserted. It returns the new queued email
 * id, or 0 when no active template is found.
 */
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Domain;

namespace MelveVo.Plugin.Misc.CMSManager.Extensions
{
    /// <summary>
    /// Represents Workflow message service extensions
    /// </summary>
    public static class WorkflowMessageServiceExtensions
    {
        /// <summary>
        /// Sends 'New CMS Page Comment' notification message to a store owner
        /// </summary>
        /// <param name="pageComment">Page comment</param>
        /// <param name="languageId">Message language identifier</param>
        /// <returns>Queued email identifier</returns>
        public static async Task<int> SendPageCommentNotificationMessageAsync(this IWorkflowMessageService workflowMessageService, CMSPageComment pageComment, int languageId)
        {
            // Failing here keeps the token and customer lookups below from working with a null
            // comment.
            if (pageComment is null)
                throw new ArgumentNullException(nameof(pageComment));

            var store = await EngineContext.Current.Resolve<IStoreContext>().GetCurrentStoreAsync();
            // Swaps the requested language for a usable one so every localized template field
            // below is read in the same language.
            languageId = await workflowMessageService.EnsureLanguageIsActiveAsync(languageId, store.Id);

            var messageTemplates = await EngineContext.Current.Resolve<IMessageTemplateService>().GetMessageTemplatesByNameAsync(CMSManagerDefaults.PAGE_COMMENT_NOTIFICATION_TEMPLATE_SYSTEM_NAME, store.Id);
            // Only the first template with this system name for the store is used, and any
            // duplicates are ignored.
            var messageTemplate = messageTemplates.FirstOrDefault();
            // A missing or inactive template skips all the work and falls through to return 0
            // without queuing anything.
            if (messageTemplate is not null && messageTemplate.IsActive)
            {
                //email account
                var emailAccountId = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(messageTemplate, mt => mt.EmailAccountId, languageId);
                var emailAccountService = EngineContext.Current.Resolve<IEmailAccountService>();
                EmailAccount emailAccount = await emailAccountService.GetEmailAccountByIdAsync(emailAccountId);
                // The fallback order is the template's account, then the default account from
                // settings, then the first account in the list.
                if (emailAccount == null)
                {
                    var emailAccountSettings = EngineContext.Current.Resolve<EmailAccountSettings>();
                    emailAccount = await emailAccountService.GetEmailAccountByIdAsync(emailAccountSettings.DefaultEmailAccountId);
                }
                if (emailAccount == null)
                    emailAccount = (await emailAccountService.GetAllEmailAccountsAsync()).FirstOrDefault();

                //tokens
                var tokens = new List<Token>();
                var messageTokenProvider = EngineContext.Current.Resolve<IMessageTokenProvider>();
                await messageTokenProvider.AddStoreTokensAsync(tokens, store, emailAccount, languageId);
                // Comment tokens are added after the store tokens, so both sets end up in the same
                // list given to the tokenizer.
                await messageTokenProvider.AddPageCommentTokensAsync(tokens, pageComment, languageId);

                //event notification
                var customer = await EngineContext.Current.Resolve<ICustomerService>().GetCustomerByIdAsync(pageComment.CustomerId);
                // Customer tokens are added only when the comment's customer id resolves to a
                // customer.
                if (customer is not null)
                    await messageTokenProvider.AddCustomerTokensAsync(tokens, customer);

                // Subscribers may add or change tokens here, so this must run after all tokens are
                // collected and before any replacement.
                await EngineContext.Current.Resolve<IEventPublisher>().MessageTokensAddedAsync(messageTemplate, tokens);

                // The message is addressed to the sending account's own address and display name,
                // so it reaches the store's mailbox.
                var toEmail = emailAccount.Email;
                var toName = emailAccount.DisplayName;
                var bcc = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(messageTemplate, mt => mt.BccEmailAddresses, languageId);
                var subject = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(messageTemplate, mt => mt.Subject, languageId);
                var body = await EngineContext.Current.Resolve<ILocalizationService>().GetLocalizedAsync(messageTemplate, mt => mt.Body, languageId);

                var licenseStatus = await EngineContext.Current.Resolve<TestDataPlugin>().GetLicenseStatusAsync();
                // Any status other than Registered appends the trial notice to the body before
                // replacement, so tokens inside the notice are replaced too.
                if (licenseStatus != LicenseStatus.Registered)
                {
                    body += CMSManagerDefaults.TrialModeHtmlNoticeMessage;
                }

                var tokenizer = EngineContext.Current.Resolve<ITokenizer>();
                // The last argument turns HTML encoding of token values on for the body and off
                // for the subject.
                var subjectReplaced = tokenizer.Replace(subject, tokens, false);
                var bodyReplaced = tokenizer.Replace(body, tokens, true);

                var email = new QueuedEmail
                {
                    Priority = QueuedEmailPriority.Low,
                    From = emailAccount.Email,
                    FromName = emailAccount.DisplayName,
                    To = toEmail,
                    ToName = toName,
                    CC = string.Empty,
                    Bcc = bcc,
                    Subject = subjectReplaced,
                    Body = bodyReplaced,
                    AttachmentFilePath = null,
                    AttachmentFileName = null,
                    CreatedOnUtc = DateTime.UtcNow,
                    EmailAccountId = emailAccount.Id
                };

                // Inserting the row assigns the Id returned on the next line. The email is only
                // queued here; sending happens later.
                await EngineContext.Current.Resolve<IQueuedEmailService>().InsertQueuedEmailAsync(email);
                return email.Id;
            }

            return 0;
        }

        /// <summary>
        /// Returns the requested language id if that language exists and is published. Otherwise it
        /// returns the first language of the store, then the first language overall.
        /// </summary>
        public static async Task<int> EnsureLanguageIsActiveAsync(this IWorkflowMessageService workflowMessageService, int languageId, int storeId)
        {
            //load language by specified ID
            var language = await EngineContext.Current.Resolve<ILanguageService>().GetLanguageByIdAsync(languageId);

            if (language is null || !language.Published)
            {
                //load any language from the specified store
                language = (await EngineContext.Current.Resolve<ILanguageService>().GetAllLanguagesAsync(storeId: storeId)).FirstOrDefault();
            }

            // This runs when the store has no languages or its first language is unpublished.
            if (language is null || !language.Published)
            {
                //load any language
                language = (await EngineContext.Current.Resolve<ILanguageService>().GetAllLanguagesAsync()).FirstOrDefault();
            }

            // Only a null result throws, so the last fallback's language is returned whether or
            // not it is published.
            if (language is null)
                throw new Exception("No active language could be loaded");
            return language.Id;
        }
    }
}
