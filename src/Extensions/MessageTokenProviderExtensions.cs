/*
 * Adds one message token carrying the localized name of the page a comment belongs to, looking the
 * page up by the comment's page id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Messages;
using MelveVo.Plugin.Misc.CMSManager.Domain;

namespace MelveVo.Plugin.Misc.CMSManager.Extensions
{
    public static class MessageTokenProviderExtensions
    {
        public static async Task AddPageCommentTokensAsync(this IMessageTokenProvider messageTokenProvider,
            IList<Token> tokens, CMSPageComment pageComment, int languageId)
        {
            // A static extension method has no constructor, so its services come from the engine
            // container.
            var pageService = EngineContext.Current.Resolve<IPageService>();
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            var page = await pageService.GetPageByIdAsync(pageComment.PageId);
            // A missing page still yields the token, with an empty name.
            var pageName = page != null ? await localizationService.GetLocalizedAsync(page, entity => entity.Name, languageId) : string.Empty;

            tokens.Add(new Token("CMSomment.PageName", pageName));
        }
    }
}
