/*
 * Creates a published grouped CMS page under a given parent and gives it a URL slug. The page is
 * inserted first so that its generated Id can be stored on the slug record. The slug is then
 * derived from the page name by the URL record service and saved directly through the URL record
 * repository.
 */
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Factories;
using Nop.Services.Media;
using Nop.Core.Domain.Media;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.Http.Features;
using Nop.Core;
using Nop.Services.Messages;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Helpers;
using Nop.Web.Framework.Mvc.Filters;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using System.Text.Json;
using MelveVo.Plugin.Misc.CMSManager.Extensions;
using Nop.Services.Seo;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Seo;
using Nop.Web.Framework.Models.Extensions;
using FluentValidation.Validators;
using Nop.Services.Catalog;
using Nop.Data;
using MelveVo.Plugin.Misc.CMSManager.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin;

public partial class CMSManagerSettingsController : BaseAdminController
    {
        /// <summary>
        /// Returns the saved page with its Id filled in; the slug is stored for language 0 only.
        /// </summary>
        protected async Task<CMSPage> CreateGroupedPageAsync(string name, int parentPageId, int pageTemplateId)
        {
            var page = new CMSPage
            {
                Name = name,
                PageType = PageType.GroupedPage,
                ParentPageId = parentPageId,
                Published = true,
                CreatedOnUtc = DateTime.UtcNow,
                UpdatedOnUtc = DateTime.UtcNow,
                DateUtc = DateTime.UtcNow,
                PageTemplateId = pageTemplateId
            };

            // This must run before the slug is built, because the slug's EntityId reads page.Id,
            // which is set by the insert.
            await _pageService.InsertPageAsync(page);

            // The fallback only feeds the slug; the page has already been saved with an empty
            // Name, so an empty name yields a stored page named "" with a slug based on "Grouped
            // Pages".
            if (name == "")
                name = "Grouped Pages";

            // Generate slug
            var slug = new UrlRecord
            {
                EntityId = page.Id,
                EntityName = "CMSPage",
                LanguageId = 0,
                IsActive = true
            };
            // With no explicit slug given, the service derives one from name.
            slug.Slug = await _urlRecordService.ValidateSeNameAsync(
                page,
                "", // no explicit slug
                name,
                true
            );
            await _urlRecordRepository.InsertAsync(slug, true);

            return page;
        }
    }
