/*
 * Seeds the CMS manager with sample content in a single admin POST. It first picks up to four
 * published, non-deleted products, taking homepage products first and then any searched product,
 * and up to two such categories. It then builds a tree of grouped pages and inserts three simple
 * pages with banner pictures read from an import folder. Each page is linked to groups, products
 * and a category, and gets one URL record. Finally the plugin's cached models are cleared and the
 * browser is sent back to the Configure screen. Steps run strictly in order, because later inserts
 * use the IDs that earlier inserts produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Helpers;
using MelveVo.Plugin.Misc.CMSManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.CMSManager.Models;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Media;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc.Filters;

namespace MelveVo.Plugin.Misc.CMSManager.Controllers.Admin
{
    public partial class CMSManagerSettingsController : BaseAdminController
    {
        /// <summary>
        /// Needs the plugin's permission and a POST. Nothing here looks for an earlier import, so
        /// every call adds another eleven groups, three pages, up to three pictures and three URL
        /// records.
        /// </summary>
        [CheckPermission("MelveVo.CMSManager")]
        [HttpPost]
        public async virtual Task<IActionResult> Import()
        {
            // Zero marks a slot that is still empty. The product links further down are written
            // only for slots above zero, so a store with fewer than four eligible products simply
            // gets fewer links.
            int productId1 = 0;
            int productId2 = 0;
            int productId3 = 0;
            int productId4 = 0;

            // Homepage products are tried first, in the order the service returns them.
            foreach (var product in await _productService.GetAllProductsDisplayedOnHomepageAsync())
            {
                // A null, deleted or unpublished product is skipped and takes no slot.
                if (product != null && !product.Deleted && product.Published)
                {
                    // Slots fill strictly in order. If the list is A (unpublished), B, C, then A
                    // is skipped, productId1 = B and productId2 = C. After a slot is filled,
                    // `continue` jumps past the completion check, so the break below fires on the
                    // next item instead.
                    if (productId1 == 0)
                    {
                        productId1 = product.Id;
                        continue;
                    }
                    if (productId2 == 0)
                    {
                        productId2 = product.Id;
                        continue;
                    }
                    if (productId3 == 0)
                    {
                        productId3 = product.Id;
                        continue;
                    }
                    if (productId4 == 0)
                    {
                        productId4 = product.Id;
                        continue;
                    }
                }
                // Stops reading once all four slots hold an ID; the check also runs for skipped
                // products.
                if (productId1 != 0 && productId2 != 0 && productId3 != 0 && productId4 != 0)
                    break;
            }

            // The full product search is used only when the homepage list left a slot empty.
            if (productId1 == 0 || productId2 == 0 || productId3 == 0 || productId4 == 0)
            {
                // Page index 0 with a page size of int.MaxValue asks for every matching product in
                // one page. Slots already filled are left alone, but IDs taken from the homepage
                // list are not excluded. If productId1 = B, for example, B can come back here and
                // fill productId2.
                foreach (var product in await _productService.SearchProductsAsync(0, int.MaxValue))
                {
                    if (product != null && !product.Deleted && product.Published)
                    {
                        if (productId1 == 0)
                        {
                            productId1 = product.Id;
                            continue;
                        }
                        if (productId2 == 0)
                        {
                            productId2 = product.Id;
                            continue;
                        }
                        if (productId3 == 0)
                        {
                            productId3 = product.Id;
                            continue;
                        }
                        if (productId4 == 0)
                        {
                            productId4 = product.Id;
                            continue;
                        }
                    }
                    if (productId1 != 0 && productId2 != 0 && productId3 != 0 && productId4 != 0)
                        break;
                }
            }

            // Same slot scheme as the products: the first two eligible categories, in the order
            // GetAllCategoriesAsync returns them, become categoryId1 and categoryId2.
            int categoryId1 = 0;
            int categoryId2 = 0;
            foreach (var category in await _categoryService.GetAllCategoriesAsync())
            {
                if (category != null && !category.Deleted && category.Published)
                {
                    if (categoryId1 == 0)
                    {
                        categoryId1 = category.Id;
                        continue;
                    }
                    if (categoryId2 == 0)
                    {
                        categoryId2 = category.Id;
                        continue;
                    }
                }
                if (categoryId1 != 0 && categoryId2 != 0)
                    break;
            }

            // The first simple-page template is used by all three pages below, and the first
            // grouped-page template by all eleven groups. Both are read straight from the table,
            // with no ordering other than the database's.
            var wideTemplate = _pageTemplateRepository.Table.FirstOrDefault(x => x.PageTypeId == (int)PageType.SimplePage);
            var template = _pageTemplateRepository.Table.FirstOrDefault(x => x.PageTypeId == (int)PageType.GroupedPage);
            // Taken from the engine container rather than from a controller field.
            var pictureService = EngineContext.Current.Resolve<IPictureService>();

            // Maps PluginLog.Folder plus a fixed subfolder to a physical path. All three banner
            // files are read from this folder.
            var importFolderName = EngineContext.Current.Resolve<INopFileProvider>().MapPath(PluginLog.Folder + "/cmsmanager_wrc");
            // Stays 0 whenever the picture cannot be loaded, and 0 is then stored as the page's
            // PictureId.
            int ruPage1PictureId = 0;

            // The group tree is built top-down, so each parent exists before a child needs its Id.
            // Five groups sit at the top level (parent 0), and the second of them is kept as
            // rootGroup. Three children go under rootGroup, and the second and third are kept as
            // groupParent and secondGroupParent. groupRu and groupFooterRu sit under groupParent,
            // and one more group sits under secondGroupParent. Only groupRu and groupFooterRu
            // receive pages here.
            await CreateGroupedPageAsync("", 0, template.Id);
            var rootGroup = await CreateGroupedPageAsync("", 0, template.Id);
            await CreateGroupedPageAsync("", 0, template.Id);
            await CreateGroupedPageAsync("", 0, template.Id);
            await CreateGroupedPageAsync("", 0, template.Id);
            await CreateGroupedPageAsync("", rootGroup.Id, template.Id);
            var groupParent = await CreateGroupedPageAsync("", rootGroup.Id, template.Id);
            var secondGroupParent = await CreateGroupedPageAsync("", rootGroup.Id, template.Id);
            var groupRu = await CreateGroupedPageAsync("", groupParent.Id, template.Id);
            var groupFooterRu = await CreateGroupedPageAsync("", groupParent.Id, template.Id);
            await CreateGroupedPageAsync("", secondGroupParent.Id, template.Id);

            // Collects the inserted pages so URL records can be written for all of them once every
            // insert is done.
            var cmsPages = new List<CMSPage>();

            try
            {
                // Reads the WebP banner and stores it as a new picture under an SEO name made from
                // a fixed seed. Any exception from the read, the name lookup or the insert is
                // caught below, so a missing file only leaves the page without a picture.
                var p1Img = await pictureService.InsertPictureAsync(await _fileProvider.ReadAllBytesAsync(importFolderName + "/banner_images_form_you.webp"), MimeTypes.ImageWebp, await pictureService.GetPictureSeNameAsync("news_about_banking_services"));
                ruPage1PictureId = p1Img.Id;
            }
            catch
            {
                ruPage1PictureId = 0;
            }

            // FullDescription starts empty and is filled in by the next statement. Created,
            // updated and date stamps all come from separate DateTime.UtcNow reads, so they may
            // differ slightly.
            var ruPage1 = new CMSPage()
            {
                IncludeInSitemap = true,
                PageType = PageType.SimplePage,
                Name = "QUESTIONS TO BE RESOLVED IN FOREIGN ECONOMIC ACTIVITY",
                FullDescription = "",
                MetaKeywords = NopPageHelper.DEFAULT_TEXT,
                MetaDescription = NopPageHelper.DEFAULT_TEXT,
                MetaTitle = "QUESTIONS TO BE RESOLVED IN FOREIGN ECONOMIC ACTIVITY",
                Published = true,
                PictureId = ruPage1PictureId,
                CreatedOnUtc = DateTime.UtcNow,
                UpdatedOnUtc = DateTime.UtcNow,
                DateUtc = DateTime.UtcNow,
                PageTemplateId = wideTemplate.Id
            };
            ruPage1.FullDescription = @"We transform the legal aspect into a reliable mechanism for your business development and protect your interests at every stage of foreign economic activity.<br/><br/>We advise on the search for a foreign counterparty, provide due diligence of potential partners, and verify the reliability of foreign counterparties in the relevant jurisdiction.<br/><br/>We have sufficient expertise in contractual work for international and foreign economic activities, including the drafting and adaptation of contracts of any type and structure. We provide consulting regarding the choice of law, choice of jurisdiction, and specifics of international contracts with the participation of non-residents.<br/><br/>We help optimize the structure of foreign economic activity, draft and verify contracts, in particular, subcontracts, licenses, franchises, distribution agreements, EDI agreements, and others.<br/><br/>We take responsibility and carefully control the progress of contract execution to achieve the client's goals.<br/><br/>We take measures to regulate legal relations with counterparties regarding intellectual property.<br/><br/>We ensure the protection of our clients' interests in the following matters:<br/><ul><li><p>International contractual work, application of foreign law;</p></li><li><p>Customs issues, customs legislation;</p></li><li><p>Foreign investments from an international and Russian perspective, special treatment in the Russian Federation, greenfield and brownfield investments;</p></li><li><p>Issues related to the export and import of capital from the Russian Federation;</p></li><li><p>Issues related to the export of certain types of goods, technologies, and works from the Russian Federation;</p></li><li><p>Tax issues related to the export and import of goods and works, including the state of black and gray zones, tax optimization schemes;</p></li><li><p>Intellectual property and rights to the results of intellectual activity, acquisition of rights to intellectual property from foreign persons;</p></li><li><p>Specifics of bankruptcy of foreign counterparties, obtaining recognition of foreign bankruptcy procedures in the RF;</p></li><li><p>Issues of risk insurance in foreign economic activity;</p></li><li><p>Security agreement in international legal theory and practice;</p></li><li><p>Use of damage compensation compulsory auction mechanism (Section VII of Federal Law No. 229).</p></li></ul>";

            // The insert must come before the group, product and category links and before the URL
            // record, since all of them read ruPage1.Id.
            await _pageService.InsertPageAsync(ruPage1);
            cmsPages.Add(ruPage1);
            // ruPage1 is placed in both groupRu and groupFooterRu, with display order 1 in each.
            await _pageService.InsertPageGroupAsync(new CMSPageGroup() { PageId = ruPage1.Id, GroupId = groupRu.Id, DisplayOrder = 1 });
            await _pageService.InsertPageGroupAsync(new CMSPageGroup() { PageId = ruPage1.Id, GroupId = groupFooterRu.Id, DisplayOrder = 1 });

            // Up to two products are attached, both with display order 1; a slot still at 0 is
            // skipped.
            if (productId1 > 0)
                await _pageService.InsertPageProductAsync(new CMSPageProduct() { ProductId = productId1, PageId = ruPage1.Id, DisplayOrder = 1 });
            if (productId2 > 0)
                await _pageService.InsertPageProductAsync(new CMSPageProduct() { ProductId = productId2, PageId = ruPage1.Id, DisplayOrder = 1 });

            // Only the first category is linked to this page; categoryId2 goes to enPage1.
            if (categoryId1 > 0)
                await _pageService.InsertPageCategoryAsync(new CMSPageCategory() { CategoryId = categoryId1, PageId = ruPage1.Id, DisplayOrder = 1 });

            // The same banner file is read and inserted again, so this page gets its own picture
            // record instead of sharing ruPage1's.
            int enPage1PictureId = 0;
            try
            {
                var p2Img = await pictureService.InsertPictureAsync(await _fileProvider.ReadAllBytesAsync(importFolderName + "/banner_images_form_you.webp"), MimeTypes.ImageWebp, await pictureService.GetPictureSeNameAsync("news_about_banking_services"));
                enPage1PictureId = p2Img.Id;
            }
            catch
            {
                enPage1PictureId = 0;
            }

            // Uses the same template and, below, the same body text as ruPage1; only the name and
            // meta title differ.
            var enPage1 = new CMSPage()
            {
                IncludeInSitemap = true,
                PageType = PageType.SimplePage,
                Name = "QUESTIONS TO BE RESOLVED IN BUSINESS ACTIVITIES",
                FullDescription = "",
                MetaKeywords = NopPageHelper.DEFAULT_TEXT,
                MetaDescription = NopPageHelper.DEFAULT_TEXT,
                MetaTitle = "QUESTIONS TO BE RESOLVED IN BUSINESS ACTIVITIES",
                Published = true,
                PictureId = enPage1PictureId,
                CreatedOnUtc = DateTime.UtcNow,
                UpdatedOnUtc = DateTime.UtcNow,
                DateUtc = DateTime.UtcNow,
                PageTemplateId = wideTemplate.Id
            };
            enPage1.FullDescription = @"We transform the legal aspect into a reliable mechanism for your business development and protect your interests at every stage of foreign economic activity.<br/><br/>We advise on the search for a foreign counterparty, provide due diligence of potential partners, and verify the reliability of foreign counterparties in the relevant jurisdiction.<br/><br/>We have sufficient expertise in contractual work for international and foreign economic activities, including the drafting and adaptation of contracts of any type and structure. We provide consulting regarding the choice of law, choice of jurisdiction, and specifics of international contracts with the participation of non-residents.<br/><br/>We help optimize the structure of foreign economic activity, draft and verify contracts, in particular, subcontracts, licenses, franchises, distribution agreements, EDI agreements, and others.<br/><br/>We take responsibility and carefully control the progress of contract execution to achieve the client's goals.<br/><br/>We take measures to regulate legal relations with counterparties regarding intellectual property.<br/><br/>We ensure the protection of our clients' interests in the following matters:<br/><ul><li><p>International contractual work, application of foreign law;</p></li><li><p>Customs issues, customs legislation;</p></li><li><p>Foreign investments from an international and Russian perspective, special treatment in the Russian Federation, greenfield and brownfield investments;</p></li><li><p>Issues related to the export and import of capital from the Russian Federation;</p></li><li><p>Issues related to the export of certain types of goods, technologies, and works from the Russian Federation;</p></li><li><p>Tax issues related to the export and import of goods and works, including the state of black and gray zones, tax optimization schemes;</p></li><li><p>Intellectual property and rights to the results of intellectual activity, acquisition of rights to intellectual property from foreign persons;</p></li><li><p>Specifics of bankruptcy of foreign counterparties, obtaining recognition of foreign bankruptcy procedures in the RF;</p></li><li><p>Issues of risk insurance in foreign economic activity;</p></li><li><p>Security agreement in international legal theory and practice;</p></li><li><p>Use of damage compensation compulsory auction mechanism (Section VII of Federal Law No. 229).</p></li></ul>";

            // Must come before the links below, which use enPage1.Id.
            await _pageService.InsertPageAsync(enPage1);
            cmsPages.Add(enPage1);
            // enPage1 goes only into groupRu. Its display order 0 is lower than the 1 given to
            // ruPage1 and xmlRu in that group.
            await _pageService.InsertPageGroupAsync(new CMSPageGroup() { PageId = enPage1.Id, GroupId = groupRu.Id, DisplayOrder = 0 });

            // productId2 is shared with ruPage1, so with four products found, ruPage1 gets slots 1
            // and 2 and enPage1 gets slots 2 and 3.
            if (productId2 > 0)
                await _pageService.InsertPageProductAsync(new CMSPageProduct() { ProductId = productId2, PageId = enPage1.Id, DisplayOrder = 1 });
            if (productId3 > 0)
                await _pageService.InsertPageProductAsync(new CMSPageProduct() { ProductId = productId3, PageId = enPage1.Id, DisplayOrder = 1 });

            // Linked only when a second eligible category was found.
            if (categoryId2 > 0)
                await _pageService.InsertPageCategoryAsync(new CMSPageCategory() { CategoryId = categoryId2, PageId = enPage1.Id, DisplayOrder = 1 });

            // The third page uses a different banner file but the same SEO name seed and the same
            // catch-and-zero fallback.
            int xmlRuPictureId = 0;
            try
            {
                var p2Img = await pictureService.InsertPictureAsync(await _fileProvider.ReadAllBytesAsync(importFolderName + "/prc_update_2026.webp"), MimeTypes.ImageWebp, await pictureService.GetPictureSeNameAsync("news_about_banking_services"));
                xmlRuPictureId = p2Img.Id;
            }
            catch
            {
                xmlRuPictureId = 0;
            }

            // Same template and flags as the other two pages. Here Name and MetaTitle differ,
            // because the name carries an extra leading phrase.
            var xmlRu = new CMSPage()
            {
                IncludeInSitemap = true,
                PageType = PageType.SimplePage,
                Name = "ЖАЛОБЫ ОТ КЛИЕНТОВ - XML НАСТРОЙКА СПЕЦИФИКАЦИИ PRODUCT FEED ДЛЯ GOOGLE MERCHANT CENTER ПОИСКА, SHOPPING И ВИДЕО",
                FullDescription = "",
                MetaKeywords = NopPageHelper.DEFAULT_TEXT,
                MetaDescription = NopPageHelper.DEFAULT_TEXT,
                MetaTitle = "XML НАСТРОЙКА СПЕЦИФИКАЦИИ PRODUCT FEED ДЛЯ GOOGLE MERCHANT CENTER ПОИСКА, SHOPPING И ВИДЕО",
                Published = true,
                PictureId = xmlRuPictureId,
                CreatedOnUtc = DateTime.UtcNow,
                UpdatedOnUtc = DateTime.UtcNow,
                DateUtc = DateTime.UtcNow,
                PageTemplateId = wideTemplate.Id
            };
            xmlRu.FullDescription = @"Решить требования специального законодательства, защитить своих контрагентов от ущерба, а себя от репутационных рисков, поможет тщательная проработка договоров юристами нашей компании.<br/><br/>Назовем основные нюансы в работе с представительскими соглашениями в РФ:<br/><ul><li><p>необходимо учитывать, что ГК РФ специальных норм для делового агентирования не содержит и по сути это классический агентский договор – есть принципал и агент;</p></li><li><p>агенту необходимо обеспечивать проведение переговоров и подписание контрактов с потенциальными клиентами принципала. Если договор состоялся, ему полагается вознаграждение;</p></li><li><p>агент может выполнять и дополнительные действия – к примеру, изучать и отслеживать поведение конкурентов на рынке, распространять рекламу и рекламные материалы, информировать клиентов принципала о новых товарах, даже проводить презентации и дегустации.</p></li></ul><br/>Наши адвокаты помогут составить договор вашим потенциальным и действительным зарубежным партнерам – как на русском языке, так и на языке клиентов. Другими словами, мы способны обеспечить юридическое сопровождение вашего бизнеса в иностранной юрисдикции.";

            // Must run before the groupRu link and the product link, which both use xmlRu.Id.
            await _pageService.InsertPageAsync(xmlRu);
            cmsPages.Add(xmlRu);
            // xmlRu has display order 1 in groupRu, the same as ruPage1.
            await _pageService.InsertPageGroupAsync(new CMSPageGroup() { PageId = xmlRu.Id, GroupId = groupRu.Id, DisplayOrder = 1 });

            // xmlRu gets only the fourth product slot and no category.
            if (productId4 > 0)
                await _pageService.InsertPageProductAsync(new CMSPageProduct() { ProductId = productId4, PageId = xmlRu.Id, DisplayOrder = 1 });

            // Runs after all three inserts, so every page has its Id. Each record is inserted
            // before the next slug is validated, so later slugs are checked against earlier ones.
            foreach (var item in cmsPages)
            {
                // LanguageId 0 makes this the language-neutral slug for the page.
                var urlRecord = new UrlRecord()
                {
                    EntityId = item.Id,
                    EntityName = nameof(CMSPage),
                    LanguageId = 0,
                    IsActive = true,
                    Slug = await _urlRecordService.ValidateSeNameAsync(item, "", item.Name, true)
                };

                // Written straight through the repository instead of through the URL record
                // service.
                await _urlRecordRepository.InsertAsync(urlRecord);
            }

            // Drops every cache entry under the plugin's prefix, so cached CMS models are rebuilt
            // and the new groups and pages show up.
            await EngineContext.Current.Resolve<IStaticCacheManager>().RemoveByPrefixAsync(ModelCacheEventConsumer.CMSManager_Pattern_PrefixCacheKey);

            // Returns to the plugin's Configure page in the admin area once the import finishes.
            return RedirectToAction("Configure", "CMSManagerSettings", new { area = AreaNames.ADMIN });
        }
    }
}
