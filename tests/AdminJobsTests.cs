/*
 * Integration tests that post the CMS plugin's admin forms and grid requests to a running host
 * through a signed-in client, then read the database through host.QueryAsync and
 * host.WithServicesAsync to check what was saved. InitializeAsync records the highest CMSPage Id
 * before each test. DisposeAsync deletes every page above that Id, with its links, slugs,
 * localized values, ACL and store rows, then clears the static cache. The random _tag keeps each
 * test's names and slugs apart from other rows. Helpers turn alternating key and value arguments
 * into url-encoded bodies, and list endpoints are read as their JSON "data" array.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Tests;

/// <summary>
/// The administrator's work, posted to the running host as the signed-in administrator. Each test removes the pages it made.
/// </summary>
[Collection(nameof(HostCollection))]
public class AdminJobsTests(HostFixture host) : IAsyncLifetime
{
    /// <summary>
    /// Route prefixes of the settings controller and the page admin controller; tests append the
    /// action name, e.g. Pages + "Create" gives "/Admin/CMSPageAdmin/Create".
    /// </summary>
    private const string Settings = "/Admin/CMSManagerSettings/", Pages = "/Admin/CMSPageAdmin/";
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets its own client and its
    /// own _tag.
    /// </summary>
    private readonly HttpClient _admin = host.Client(signedIn: true);
    /// <summary>
    /// The first 8 hex digits of a fresh GUID ("N" format has no hyphens). They are appended to
    /// names and slugs so that lookups such as Single(p =&gt; p.Name == name) match only this
    /// test's rows, e.g. "Garden 3f2a9c1b".
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Highest page Id before the test, or 0 on an empty table. Cleanup relies on every row the
    /// test adds getting a larger Id.
    /// </summary>
    private int _lastPageId;

    /// <summary>
    /// FirstOrDefault on an int projection yields 0 when no page exists, so cleanup then removes
    /// every page.
    /// </summary>
    public async Task InitializeAsync() => _lastPageId = await host.QueryAsync<CMSPage, int>(t => t.OrderByDescending(p => p.Id).Select(p => p.Id).FirstOrDefault());

    public async Task DisposeAsync()
    {
        // Copied to a local so that the delete predicates below capture a plain int rather than
        // the test instance.
        var last = _lastPageId;
        await host.WithServicesAsync(async sp =>
        {
            // Link rows that name a page by PageId are removed before the pages themselves, so no
            // link is left pointing at a deleted page.
            await sp.GetRequiredService<IRepository<CMSPageProduct>>().DeleteAsync(x => x.PageId > last);
            await sp.GetRequiredService<IRepository<CMSPageCategory>>().DeleteAsync(x => x.PageId > last);
            await sp.GetRequiredService<IRepository<CMSPageManufacturer>>().DeleteAsync(x => x.PageId > last);
            await sp.GetRequiredService<IRepository<CMSPageComment>>().DeleteAsync(x => x.PageId > last);
            // A group mapping is removed when either side is a new page, which covers both new
            // groups holding old pages and new pages placed in old groups.
            await sp.GetRequiredService<IRepository<CMSPageGroup>>().DeleteAsync(x => x.PageId > last || x.GroupId > last);
            await sp.GetRequiredService<IRepository<CMSPage>>().DeleteAsync(x => x.Id > last);
            // Slugs, localized values, ACL records and store mappings identify the page by
            // EntityName "CMSPage" plus EntityId rather than by PageId, so they are matched on
            // both.
            await sp.GetRequiredService<IRepository<UrlRecord>>().DeleteAsync(x => x.EntityName == nameof(CMSPage) && x.EntityId > last);
            await sp.GetRequiredService<IRepository<LocalizedProperty>>().DeleteAsync(x => x.LocaleKeyGroup == nameof(CMSPage) && x.EntityId > last);
            await sp.GetRequiredService<IRepository<AclRecord>>().DeleteAsync(x => x.EntityName == nameof(CMSPage) && x.EntityId > last);
            await sp.GetRequiredService<IRepository<StoreMapping>>().DeleteAsync(x => x.EntityName == nameof(CMSPage) && x.EntityId > last);
            // Without this, the host could go on serving cached copies of the rows just deleted to
            // later tests.
            await sp.GetRequiredService<IStaticCacheManager>().ClearAsync();
            // The result of the lambda is discarded here.
            return 0;
        });
    }

    #region Utilities


    /// <summary>
    /// Reads the arguments as key, value, key, value. Values are turned into text with ToString,
    /// and null becomes "". Example: ["Name", "x", "Published", true] posts Name=x and
    /// Published=True. A trailing odd item is dropped, because Count / 2 rounds down. Repeated keys
    /// stay as separate pairs, which is how several "selectedIds" are posted.
    /// </summary>
    private static FormUrlEncodedContent Form(IEnumerable<object> pairs)
    {
        var list = pairs.ToList();
        return new(Enumerable.Range(0, list.Count / 2).Select(i => KeyValuePair.Create(list[2 * i].ToString(), list[2 * i + 1]?.ToString() ?? "")));
    }

    private Task<HttpResponseMessage> Post(string url, params object[] pairs) => _admin.PostAsync(url, Form(pairs));

    /// <summary>
    /// The admin grid endpoints answer with a JSON object whose rows sit in "data". GetProperty
    /// throws if that property is missing, and the status is asserted first so that an error page
    /// fails with a clear message.
    /// </summary>
    private async Task<JsonElement[]> PostList(string url, params object[] pairs)
    {
        var response = await Post(url, pairs);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("data").EnumerateArray().ToArray();
    }

    /// <summary>
    /// Takes the first template of the given type. First throws when none exists, so every test
    /// that creates pages needs at least one template per type in the database.
    /// </summary>
    private Task<int> TemplateIdAsync(PageType type) => host.QueryAsync<CMSPageTemplate, int>(t => t.First(x => x.PageTypeId == (int)type).Id);

    /// <summary>
    /// Returns null once the page is deleted, which the delete test relies on.
    /// </summary>
    private Task<CMSPage> PageAsync(int id) => host.QueryAsync<CMSPage, CMSPage>(t => t.FirstOrDefault(p => p.Id == id));

    /// <summary>Creates a page through the Create form, as the page editor does.</summary>
    private async Task<int> CreatePageAsync(string name, PageType type = PageType.SimplePage, params object[] more)
    {
        // The same template Id is posted in both the simple and the grouped template field, so the
        // page gets this type's template whichever field the controller reads for the posted type.
        var template = await TemplateIdAsync(type);
        var response = await Post(Pages + "Create", ["Name", name, "PageTypeId", (int)type, "DateUtc", "2025-01-01", "Published", true,
            "SimplePageTemplateId", template, "GroupedPageTemplateId", template, .. more]);
        // A successful save redirects; a validation failure re-renders the form with 200 instead.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // Single throws if the name matched nothing, i.e. the create was not saved, or if it
        // matched several rows; _tag in the name keeps it unique.
        return await host.QueryAsync<CMSPage, int>(t => t.Single(p => p.Name == name).Id);
    }

    /// <summary>
    /// Store Id 0 loads the shared values. A store Id loads the values with that store's overrides
    /// applied.
    /// </summary>
    private Task<CMSManagerSettings> LoadSettingsAsync(int storeId = 0) =>
        host.WithServicesAsync(sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync<CMSManagerSettings>(storeId));

    /// <summary>The Configure form as the page posts it: every setting with its value, then the changes.</summary>
    private static object[] ConfigureForm(CMSManagerSettings settings, params object[] changes)
    {
        // Reflects every public property of the settings into a name-to-value map, so the post
        // carries all current values as the form would. Changes then overwrite entries or add keys
        // that are not properties, such as "Locales[0].LanguageId". Example: PageSize 10 with
        // changes ("PageSize", 21) posts PageSize=21 and everything else unchanged. The map is
        // flattened back into the alternating array that Form expects.
        var form = typeof(CMSManagerSettings).GetProperties().ToDictionary(p => p.Name, p => p.GetValue(settings));
        for (var i = 0; i < changes.Length; i += 2)
            form[(string)changes[i]] = changes[i + 1];
        return form.SelectMany(f => new[] { f.Key, f.Value }).ToArray();
    }

    #endregion

    #region 2-5 Configure, debug log, extend trial, sample data

    [Fact]
    public async Task ConfigureShowsAndSavesSettingsRootSeNameLocalesAndTopMenuItem()
    {
        var settings = await LoadSettingsAsync();
        var page = await _admin.GetStringAsync(Settings + "Configure");
        // The host runs without a licence, so the Configure page reports the unregistered state.
        Assert.Contains("Licence: Unregistered", page);
        Assert.Contains($"name=\"NumberOfTags\" value=\"{settings.NumberOfTags}\"", page);
        var languageId = await host.QueryAsync<Language, int>(t => t.First().Id);
        var rootSeName = $"cms-{_tag}";
        // The highest slug Id before the save; slugs above it that are tied to a language are
        // removed at the end.
        var lastSlugId = await host.QueryAsync<UrlRecord, int>(t => t.Max(u => u.Id));

        // The localized root SeName is posted empty while the localized root title is set, so the
        // assertions below expect only the language-neutral slug (LanguageId 0) for the new root
        // SeName.
        var response = await Post(Settings + "Configure", ConfigureForm(settings, "PageSize", 21, "RootSeName", rootSeName, "IncludeInTopMenu", true,
            "TopMenuItemId", 0, "RootPageTitle", "Knowledge base", "RootPageMetaTitle", "KB meta",
            "Locales[0].LanguageId", languageId, "Locales[0].RootPageTitle", "Localized root", "Locales[0].RootSeName", ""));

        Assert.Contains("The settings have been saved.", await response.Content.ReadAsStringAsync());
        Assert.Equal(21, (await LoadSettingsAsync()).PageSize);
        Assert.True(await host.QueryAsync<UrlRecord, bool>(t => t.Any(u => u.EntityName == nameof(CMSPageRoot) && u.IsActive && u.LanguageId == 0 && u.Slug == rootSeName)));
        // Localized values of the settings are stored under the "Setting" key group rather than
        // under the plugin's own entity names.
        Assert.True(await host.QueryAsync<LocalizedProperty, bool>(t => t.Any(l => l.LocaleKeyGroup == nameof(Setting) && l.LocaleValue == "Localized root")));
        // Single asserts that exactly one menu item points at the new root SeName; its Id is
        // needed to remove it again.
        var menuItem = await host.QueryAsync<MenuItem, MenuItem>(t => t.Single(m => m.Url.EndsWith("/" + rootSeName)));
        Assert.Contains("<h1>Localized root</h1>", await _admin.GetStringAsync("/pages")); //the working language's root SeName

        //restore: the old root SeName, no localized title, no top-menu item
        await Post(Settings + "Configure", ConfigureForm(settings, "RootSeName", "pages", "IncludeInTopMenu", false, "TopMenuItemId", menuItem.Id,
            "Locales[0].LanguageId", languageId, "Locales[0].RootPageTitle", ""));
        Assert.False(await host.QueryAsync<MenuItem, bool>(t => t.Any(m => m.Id == menuItem.Id)));
        Assert.Equal(settings.PageSize, (await LoadSettingsAsync()).PageSize);
        await host.WithServicesAsync(async sp =>
        {
            // Removes language-specific slugs added since the test began; the language-neutral
            // root slug was set back by posting "pages".
            await sp.GetRequiredService<IRepository<UrlRecord>>().DeleteAsync(u => u.Id > lastSlugId && u.LanguageId != 0);
            await sp.GetRequiredService<IStaticCacheManager>().ClearAsync();
            return 0;
        });
    }

    [Fact]
    public async Task ConfigureSavesAPerStoreOverrideOnlyForTheChosenStoreAndRemovesItWhenUnticked()
    {
        // A second store is added because WebStoreContext.GetActiveStoreScopeConfigurationAsync
        // returns 0 (all stores) when fewer than two stores exist. The generic attribute on the
        // customer with SystemName "Administrator" picks the first store as the admin's scope, so
        // saves go to that store's settings.
        var (store, second, attribute) = await host.WithServicesAsync(async sp =>
        {
            var store = sp.GetRequiredService<IRepository<Store>>().Table.First();
            var second = new Store { Name = "Second store", Url = "http://second/", Hosts = "second" };
            await sp.GetRequiredService<IRepository<Store>>().InsertAsync(second);
            var admin = sp.GetRequiredService<IRepository<Customer>>().Table.First(c => c.SystemName == "Administrator");
            var attribute = new GenericAttribute { EntityId = admin.Id, KeyGroup = nameof(Customer), Key = "AdminAreaStoreScopeConfiguration", Value = store.Id.ToString() };
            await sp.GetRequiredService<IRepository<GenericAttribute>>().InsertAsync(attribute);
            return (store, second, attribute);
        });
        try
        {
            var settings = await LoadSettingsAsync(store.Id);
            // Ticking the override box for PageSize stores 33 for the chosen store only; the next
            // two assertions read both scopes.
            await Post(Settings + "Configure", ConfigureForm(settings, "PageSize", 33, "PageSize_OverrideForStore", true));
            Assert.Equal(33, (await LoadSettingsAsync(store.Id)).PageSize);
            Assert.Equal(settings.PageSize, (await LoadSettingsAsync()).PageSize);
            // The form shows the override box ticked once a store-level value exists.
            Assert.Contains("id=\"PageSize_OverrideForStore\" name=\"PageSize_OverrideForStore\" value=\"true\" checked=\"checked\"", await _admin.GetStringAsync(Settings + "Configure"));

            await Post(Settings + "Configure", ConfigureForm(settings, "PageSize_OverrideForStore", false));
            // Unticking deletes the store's row instead of writing the shared value into it.
            // Setting names are the lowercased type name and property name joined by a dot.
            Assert.False(await host.QueryAsync<Setting, bool>(t => t.Any(s => s.Name == "cmsmanagersettings.pagesize" && s.StoreId == store.Id)));
        }
        finally
        {
            // Runs even when an assertion fails, so the extra store and the scope attribute cannot
            // leak into other tests. The cache is cleared because stores and attributes may be
            // cached.
            await host.WithServicesAsync(async sp =>
            {
                await sp.GetRequiredService<IRepository<GenericAttribute>>().DeleteAsync(attribute);
                await sp.GetRequiredService<IRepository<Store>>().DeleteAsync(second);
                await sp.GetRequiredService<IStaticCacheManager>().ClearAsync();
                return 0;
            });
        }
    }

    [Fact]
    public async Task DebugLogActionsReturnToConfigure()
    {
        //the log file lies under the hidden path: nothing to download, clearing does no harm
        foreach (var response in new[] { await Post(Settings + "ClearLogFile"), await _admin.GetAsync(Settings + "GetLogFile") })
        {
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.EndsWith("/Admin/CMSManagerSettings/Configure", response.Headers.Location!.OriginalString);
        }
    }

    [Fact]
    public async Task ExtendTrialIsRefusedByTheLicenceServer()
    {
        // ExtendTrial then writes its debug page under the hidden PluginLog.Folder, which fails
        Assert.Equal(HttpStatusCode.InternalServerError, (await _admin.GetAsync(Settings + "ExtendTrial")).StatusCode);

        // The licence check is called directly to see its result without going through the failing
        // page.
        var (renewed, errors) = await host.WithServicesAsync(async sp =>
        {
            var licence = sp.GetRequiredService<TestDataPlugin>();
            return (await licence.RenewTrialPeriodAsync(), licence.GetErrors());
        });
        Assert.False(renewed);
        Assert.NotEmpty(errors);
    }

    [Fact]
    public async Task ImportCreatesSamplePageGroupsAndPagesLinkedToProductsAndCategories()
    {
        await _admin.GetAsync(Settings + "Import"); // a GET imports nothing: the counts below are of one import
        var response = await Post(Settings + "Import");
        // Import redirects after it runs.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);

        var last = _lastPageId;
        // Everything above the starting Id came from this one import. The expected counts are 11
        // grouped and 3 simple pages, and 14 slugs below, one per imported page.
        var pages = await host.QueryAsync<CMSPage, List<CMSPage>>(t => t.Where(p => p.Id > last).ToList());
        Assert.Equal(11, pages.Count(p => p.PageType == PageType.GroupedPage));
        Assert.Equal(3, pages.Count(p => p.PageType == PageType.SimplePage));
        var productIds = await host.QueryAsync<Product, List<int>>(t => t.Select(p => p.Id).ToList());
        // Only links to products that exist are counted, so links to missing products do not raise
        // the total.
        Assert.Equal(5, await host.QueryAsync<CMSPageProduct, int>(t => t.Count(x => x.PageId > last && productIds.Contains(x.ProductId))));
        var categoryIds = await host.QueryAsync<Category, List<int>>(t => t.Select(c => c.Id).ToList());
        Assert.Equal(2, await host.QueryAsync<CMSPageCategory, int>(t => t.Count(x => x.PageId > last && categoryIds.Contains(x.CategoryId))));
        Assert.Equal(14, await host.QueryAsync<UrlRecord, int>(t => t.Count(u => u.EntityName == nameof(CMSPage) && u.EntityId > last)));
    }

    #endregion

    #region 6-8 Pages: list, create, edit, delete

    [Fact]
    public async Task PageListFindsPagesByNameAndType()
    {
        var simpleId = await CreatePageAsync($"Garden {_tag}");
        var groupedId = await CreatePageAsync($"Garden group {_tag}", PageType.GroupedPage);

        // "Garden" matches both pages' names. The type filter alone must keep the simple page out.
        var found = await PostList(Pages + "List", "SearchPageName", $"Garden", "SearchPageTypeId", (int)PageType.GroupedPage);

        Assert.Contains(found, p => p.GetProperty("Id").GetInt32() == groupedId && p.GetProperty("PageTypeName").GetString() == "Grouped page");
        Assert.DoesNotContain(found, p => p.GetProperty("Id").GetInt32() == simpleId);
    }

    [Fact]
    public async Task CreateSavesPageWithSeNameLocalesAclStoresPictureAndTopMenuItem()
    {
        var (roleId, storeId, languageId, pictureId) = await host.WithServicesAsync(async sp =>
        {
            // The picture starts with SeoFilename "old", so the check below proves that saving the
            // page renamed it after the page's SeName.
            var picture = new Picture { MimeType = "image/png", SeoFilename = "old" };
            await sp.GetRequiredService<IRepository<Picture>>().InsertAsync(picture);
            // Picks the Registered role, the first store and the first language as the ACL, store
            // and locale choices for the new page.
            return (sp.GetRequiredService<IRepository<CustomerRole>>().Table.First(r => r.SystemName == NopCustomerDefaults.RegisteredRoleName).Id,
                sp.GetRequiredService<IRepository<Store>>().Table.First().Id, sp.GetRequiredService<IRepository<Language>>().Table.First().Id, picture.Id);
        });
        var seName = $"about-us-{_tag}";

        var id = await CreatePageAsync($"About us {_tag}", PageType.SimplePage, "SeName", seName, "AddToTopMenu", true, "PictureId", pictureId,
            "SelectedCustomerRoleIds", roleId, "SelectedStoreIds", storeId, "Locales[0].LanguageId", languageId, "Locales[0].Name", $"Über uns {_tag}");

        var page = await PageAsync(id);
        Assert.Equal(await TemplateIdAsync(PageType.SimplePage), page.PageTemplateId);
        // Choosing at least one role and one store turns on the page's ACL and store limits.
        Assert.True(page.SubjectToAcl && page.LimitedToStores);
        Assert.True(await host.QueryAsync<UrlRecord, bool>(t => t.Any(u => u.EntityName == nameof(CMSPage) && u.EntityId == id && u.Slug == seName && u.IsActive)));
        Assert.True(await host.QueryAsync<LocalizedProperty, bool>(t => t.Any(l => l.EntityId == id && l.LocaleKeyGroup == nameof(CMSPage) && l.LocaleValue == $"Über uns {_tag}")));
        Assert.True(await host.QueryAsync<AclRecord, bool>(t => t.Any(a => a.EntityId == id && a.EntityName == nameof(CMSPage) && a.CustomerRoleId == roleId)));
        Assert.True(await host.QueryAsync<StoreMapping, bool>(t => t.Any(s => s.EntityId == id && s.EntityName == nameof(CMSPage) && s.StoreId == storeId)));
        Assert.StartsWith($"about-us-{_tag}", await host.QueryAsync<Picture, string>(t => t.First(p => p.Id == pictureId).SeoFilename));
        Assert.True(await host.QueryAsync<MenuItem, bool>(t => t.Any(m => m.Url.EndsWith("/" + seName))));
        // DisposeAsync does not touch menu items, so the item added through AddToTopMenu is
        // removed here.
        await host.WithServicesAsync(async sp => await sp.GetRequiredService<IRepository<MenuItem>>().DeleteAsync(m => m.Url.EndsWith("/" + seName)));

        // a taken SEO name gets a suffix
        var twinId = await CreatePageAsync($"About us twin {_tag}", PageType.SimplePage, "SeName", seName);
        // The twin asked for the same SeName and got "-2" appended, since the first page already
        // holds the plain one.
        Assert.True(await host.QueryAsync<UrlRecord, bool>(t => t.Any(u => u.EntityId == twinId && u.Slug == seName + "-2")));
    }

    [Fact]
    public async Task CreateWithAnEmptyNameIsRefusedByValidation()
    {
        var before = await host.QueryAsync<CMSPage, int>(t => t.Count());

        var response = await Post(Pages + "Create", "Name", "", "PageTypeId", 5, "DateUtc", "2025-01-01");

        // Any answer other than a redirect means the form was re-shown with errors; the unchanged
        // count confirms nothing was saved.
        Assert.NotEqual(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal(before, await host.QueryAsync<CMSPage, int>(t => t.Count()));
    }

    [Fact]
    public async Task WithoutALicenceCreateStopsAtTwentyFivePages()
    {
        await host.WithServicesAsync(async sp =>
        {
            var repository = sp.GetRequiredService<IRepository<CMSPage>>();
            // Fills the table up to 24 pages, or adds none when there are already 24 or more. The
            // fillers get Ids above _lastPageId, so DisposeAsync removes them too.
            var missing = 24 - repository.Table.Count();
            await repository.InsertAsync(Enumerable.Range(0, Math.Max(0, missing))
                .Select(i => new CMSPage { Name = $"Filler {i}", PageType = PageType.SimplePage, DateUtc = DateTime.UtcNow }).ToList());
            return 0;
        });
        // Fails if the database held more than 24 pages to begin with, since then the limit would
        // already be passed.
        Assert.Equal(24, await host.QueryAsync<CMSPage, int>(t => t.Count()));

        // The 25th page is still accepted, and the 26th below is refused, leaving exactly 25.
        await CreatePageAsync($"Twenty-fifth {_tag}");
        var response = await Post(Pages + "Create", "Name", $"Twenty-sixth {_tag}", "PageTypeId", 5, "DateUtc", "2025-01-01");

        Assert.NotEqual(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal(25, await host.QueryAsync<CMSPage, int>(t => t.Count()));
    }

    [Fact]
    public async Task EditSavesChangesAndSeNameThenDeleteRemovesThePage()
    {
        var name = $"Draft {_tag}";
        var template = await TemplateIdAsync(PageType.SimplePage);
        // The presence of the "save-continue" key makes Create redirect to the new page's Edit
        // screen instead of the list, as the next assertions check.
        var created = await Post(Pages + "Create", "Name", name, "PageTypeId", 5, "DateUtc", "2025-01-01", "SimplePageTemplateId", template, "save-continue", "");
        var id = await host.QueryAsync<CMSPage, int>(t => t.Single(p => p.Name == name).Id);
        Assert.EndsWith($"/Admin/CMSPageAdmin/Edit/{id}", created.Headers.Location!.OriginalString);

        // Changes the name, the SeName and the date at once; the slug check below expects the new
        // SeName to be the active one.
        var edited = await Post(Pages + "Edit", "Id", id, "Name", $"Final {_tag}", "SeName", $"final-{_tag}", "PageTypeId", 5, "DateUtc", "2025-02-01",
            "SimplePageTemplateId", template, "Published", true, "ShortDescription", "Short");
        Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
        var page = await PageAsync(id);
        Assert.Equal(($"Final {_tag}", "Short", true), (page.Name, page.ShortDescription, page.Published));
        Assert.True(await host.QueryAsync<UrlRecord, bool>(t => t.Any(u => u.EntityName == nameof(CMSPage) && u.EntityId == id && u.Slug == $"final-{_tag}" && u.IsActive)));

        // Delete takes the page Id as a posted "id" field.
        Assert.Equal(HttpStatusCode.Redirect, (await Post(Pages + "Delete", "id", id)).StatusCode);
        Assert.Null(await PageAsync(id));
    }

    #endregion

    #region 9-12 Links of a page: products, categories, manufacturers, groups, CMS pages tab

    [Fact]
    public async Task ProductsOfAPageAreAddedListedUpdatedAndDeleted()
    {
        var pageId = await CreatePageAsync($"Products {_tag}");
        var productId = await host.QueryAsync<Product, int>(t => t.First().Id);

        // The page Id travels in the query string, and the chosen products in the form; the "save"
        // key marks the popup as submitted.
        await Post(Pages + $"ProductAddPopup?pageId={pageId}", "SelectedProductIds", productId, "save", "");
        // Single fails if the product was linked twice or not at all.
        var link = Assert.Single(await PostList(Pages + "ProductList", "PageId", pageId));
        Assert.Equal(productId, link.GetProperty("ProductId").GetInt32());
        var linkId = link.GetProperty("Id").GetInt32();

        await _admin.GetAsync(Pages + $"ProductDelete?id={linkId}"); // a GET deletes nothing
        // The link is changed by its own Id, not by the page or product Id.
        await Post(Pages + "ProductUpdate", "Id", linkId, "DisplayOrder", 7);
        Assert.Equal(7, await host.QueryAsync<CMSPageProduct, int>(t => t.Single(x => x.Id == linkId).DisplayOrder));
        await Post(Pages + "ProductDelete", "id", linkId);
        Assert.Empty(await PostList(Pages + "ProductList", "PageId", pageId));
    }

    [Fact]
    public async Task CategoriesAndManufacturersOfAPageAreInsertedListedUpdatedAndDeleted()
    {
        var pageId = await CreatePageAsync($"Catalog links {_tag}");
        // The same steps run for categories and manufacturers, with action and field names built
        // from the kind, e.g. "CategoryInsert" with "CategoryId".
        foreach (var (kind, entityId) in new[] { ("Category", await host.QueryAsync<Category, int>(t => t.First().Id)), ("Manufacturer", await host.QueryAsync<Manufacturer, int>(t => t.First().Id)) })
        {
            await Post(Pages + kind + "Insert", "PageId", pageId, kind + "Id", entityId, "DisplayOrder", 1);
            // The same link is inserted twice, and the Single that follows expects the second
            // insert to add no row.
            await Post(Pages + kind + "Insert", "PageId", pageId, kind + "Id", entityId, "DisplayOrder", 1);
            var link = Assert.Single(await PostList(Pages + kind + "List", "PageId", pageId));
            Assert.Equal(entityId, link.GetProperty(kind + "Id").GetInt32());

            await Post(Pages + kind + "Update", "Id", link.GetProperty("Id").GetInt32(), "DisplayOrder", 4);
            Assert.Equal(4, Assert.Single(await PostList(Pages + kind + "List", "PageId", pageId)).GetProperty("DisplayOrder").GetInt32());
            await Post(Pages + kind + "Delete", "id", link.GetProperty("Id").GetInt32());
            Assert.Empty(await PostList(Pages + kind + "List", "PageId", pageId));
        }
    }

    [Fact]
    public async Task PageGroupsListUpdateAndDeleteTheirChildSimplePagesChildGroupsAndParents()
    {
        var groupId = await CreatePageAsync($"Group {_tag}", PageType.GroupedPage);
        Assert.Equal(await TemplateIdAsync(PageType.GroupedPage), (await PageAsync(groupId)).PageTemplateId);
        var childGroupId = await CreatePageAsync($"Child group {_tag}", PageType.GroupedPage);
        var simpleId = await CreatePageAsync($"Member {_tag}");

        //child simple page, seen from the group and as the page's parent
        await Post(Pages + "PageAddPopup", "EntityGroup", "ChildSimplePage", "EntityId", groupId, "SelectedPageIds", simpleId, "save", "");
        // A child simple page is a CMSPageGroup mapping row; its Id, not the page Id, addresses it
        // for update and delete.
        var child = Assert.Single(await PostList(Pages + "ChildSimplePageList", "PageId", groupId));
        Assert.Equal(simpleId, child.GetProperty("PageId").GetInt32());
        var mappingId = child.GetProperty("Id").GetInt32();
        // The same mapping appears from the simple page's side as its parent group.
        Assert.Equal(groupId, Assert.Single(await PostList(Pages + "ParentGroupedPageList", "PageId", simpleId)).GetProperty("GroupId").GetInt32());
        await Post(Pages + "ChildSimplePageUpdate", "Id", mappingId, "DisplayOrder", 3);
        Assert.Equal(3, await host.QueryAsync<CMSPageGroup, int>(t => t.Single(x => x.Id == mappingId).DisplayOrder));
        // Deleting the parent link from the page's side removes the very mapping the group lists,
        // so the group's child list becomes empty.
        await Post(Pages + "ParentGroupedPageDelete", "id", mappingId);
        Assert.Empty(await PostList(Pages + "ChildSimplePageList", "PageId", groupId));

        //child grouped page
        await Post(Pages + "PageAddPopup", "EntityGroup", "ChildGroupedPage", "EntityId", groupId, "SelectedPageIds", childGroupId, "save", "");
        // A child grouped page is listed as the page itself, so Id here is the child page's Id; it
        // is linked through the child's own ParentPageId rather than a mapping row.
        Assert.Equal(childGroupId, Assert.Single(await PostList(Pages + "ChildGroupedPageList", "PageId", groupId)).GetProperty("Id").GetInt32());
        // Display order of a grouped child is stored on the child page, so update and delete take
        // the page Id.
        await Post(Pages + "ChildGroupedPageUpdate", "Id", childGroupId, "DisplayOrder", 2);
        Assert.Equal(2, (await PageAsync(childGroupId)).DisplayOrder);
        await Post(Pages + "ChildGroupedPageDelete", "id", childGroupId);
        // Removing the child leaves the page in place and resets its ParentPageId to 0.
        Assert.Equal(0, (await PageAsync(childGroupId)).ParentPageId);
    }

    [Fact]
    public async Task AGroupCannotBecomeTheChildOfItsOwnChild()
    {
        var groupId = await CreatePageAsync($"Top {_tag}", PageType.GroupedPage);
        // The second group is created already under the first through ParentPageId.
        var childId = await CreatePageAsync($"Below {_tag}", PageType.GroupedPage, "ParentPageId", groupId);

        // Asks for the top group to become a child of its own child, which would form a loop.
        await Post(Pages + "PageAddPopup", "EntityGroup", "ChildGroupedPage", "EntityId", childId, "SelectedPageIds", groupId, "save", "");

        // ParentPageId staying 0 shows the request was refused.
        Assert.Equal(0, (await PageAsync(groupId)).ParentPageId);
    }

    [Fact]
    public async Task CmsPagesTabOfAProductAddsListsAndRemovesPages()
    {
        var pageId = await CreatePageAsync($"Tab {_tag}");
        var productId = await host.QueryAsync<Product, int>(t => t.First().Id);

        // EntityGroup "Product" with the product's Id links the page to that product for the
        // product's CMS pages tab.
        await Post(Pages + "PageAddPopup", "EntityGroup", "Product", "EntityId", productId, "SelectedPageIds", pageId, "save", "");
        Assert.Contains(await PostList(Pages + "AdminTabStripContentList", "EntityGroup", "Product", "EntityId", productId), p => p.GetProperty("Id").GetInt32() == pageId);

        // The keys are lowercase here; ASP.NET Core binds form keys without regard to case.
        await Post(Pages + "AdminTabStripContentDelete", "id", pageId, "entitygroup", "Product", "entityid", productId);
        Assert.DoesNotContain(await PostList(Pages + "AdminTabStripContentList", "EntityGroup", "Product", "EntityId", productId), p => p.GetProperty("Id").GetInt32() == pageId);
    }

    #endregion

    #region 13-15 Comments, templates, admin menu and warnings

    [Fact]
    public async Task CommentsAreListedByPageAndCustomerAndDeletedOneOrSelected()
    {
        var pageId = await CreatePageAsync($"Discussed {_tag}");
        var ids = await host.WithServicesAsync(async sp =>
        {
            // The customer with Username "jane" must exist in the test database; First throws
            // otherwise.
            var customerId = sp.GetRequiredService<IRepository<Customer>>().Table.First(c => c.Username == "jane").Id;
            var comments = new[] { "First", "Second", "Third" }.Select(text => new CMSPageComment { PageId = pageId, CustomerId = customerId, CommentText = $"{text} {_tag}", CreatedOnUtc = DateTime.UtcNow }).ToList();
            await sp.GetRequiredService<IRepository<CMSPageComment>>().InsertAsync(comments);
            var pages = sp.GetRequiredService<IRepository<CMSPage>>();
            var page = pages.Table.First(p => p.Id == pageId);
            // Set by hand to match the three inserted rows, so the final assertion shows the
            // deletes bringing it down to 0.
            page.CommentCount = 3;
            await pages.UpdateAsync(page);
            // Layout of ids: the three comment Ids in order, then the customer Id at index 3.
            return comments.Select(c => c.Id).Append(customerId).ToArray();
        });

        await _admin.GetAsync($"/Admin/CMSPageCommentAdmin/CommentDelete?id={ids[0]}"); // a GET deletes nothing
        // Counting only comments that contain _tag ignores comments left on the page by anything
        // else.
        Assert.Equal(3, (await PostList("/Admin/CMSPageCommentAdmin/List", "PageId", pageId)).Count(c => c.GetProperty("Comment").GetString().Contains(_tag)));
        Assert.Equal(3, (await PostList("/Admin/CMSPageCommentAdmin/AdminTabStripContentCustomerList", "EntityGroup", "Customer", "EntityId", ids[3]))
            .Count(c => c.GetProperty("PageTitle").GetString() == $"Discussed {_tag}"));

        await Post("/Admin/CMSPageCommentAdmin/CommentDelete", "id", ids[0]);
        // Two "selectedIds" pairs post both Ids under one key, which binds as a list.
        await Post("/Admin/CMSPageCommentAdmin/DeleteSelectedComments", "selectedIds", ids[1], "selectedIds", ids[2]);

        Assert.Empty(await PostList("/Admin/CMSPageCommentAdmin/List", "PageId", pageId));
        // The counter on the page falls to 0 once all three comments are deleted.
        Assert.Equal(0, (await PageAsync(pageId)).CommentCount);
    }

    [Fact]
    public async Task PageTemplatesAreAddedListedUpdatedAndDeleted()
    {
        const string templates = "/Admin/CMSPageTemplate/";
        // The add endpoint answers with JSON whose Result is true on success.
        var added = await Post(templates + "PageTemplateAdd", "Name", $"Wide {_tag}", "ViewPath", "Wide.cshtml", "PageTypeId", 5, "DisplayOrder", 2);
        Assert.Contains("\"Result\":true", await added.Content.ReadAsStringAsync());
        var template = Assert.Single(await PostList(templates + "List"), t => t.GetProperty("Name").GetString() == $"Wide {_tag}");
        var id = template.GetProperty("Id").GetInt32();

        // The posted PageTypeId 10 differs from the stored one, and the saved row must keep its
        // original page type of 5 while name and view path change.
        await Post(templates + "PageTemplateUpdate", "Id", id, "Name", $"Wider {_tag}", "ViewPath", "Wider.cshtml", "PageTypeId", 10, "DisplayOrder", 3);
        var saved = await host.QueryAsync<CMSPageTemplate, CMSPageTemplate>(t => t.Single(x => x.Id == id));
        Assert.Equal(($"Wider {_tag}", "Wider.cshtml", 5), (saved.Name, saved.ViewPath, saved.PageTypeId));

        await Post(templates + "PageTemplateDelete", "id", id);
        Assert.False(await host.QueryAsync<CMSPageTemplate, bool>(t => t.Any(x => x.Id == id)));
    }

    [Fact]
    public async Task PageTemplateWithAnEmptyViewPathIsRefusedByValidation()
    {
        var response = await Post("/Admin/CMSPageTemplate/PageTemplateAdd", "Name", $"Broken {_tag}", "ViewPath", "", "PageTypeId", 5);

        // Refusal shows up as the validation message in the body, and the query after it confirms
        // no template was stored.
        Assert.Contains("View path is required.", await response.Content.ReadAsStringAsync());
        Assert.False(await host.QueryAsync<CMSPageTemplate, bool>(t => t.Any(x => x.Name == $"Broken {_tag}")));
    }

    [Fact]
    public async Task AdminIndexShowsMenuEntriesLicenceWarningAndAWorkingConfigureLink()
    {
        var page = await _admin.GetStringAsync("/Admin");

        // The admin home page must link to each of the plugin's four admin screens.
        foreach (var url in new[] { "/Admin/CMSPageAdmin/List", "/Admin/CMSPageTemplate/List", "/Admin/CMSPageCommentAdmin/List", "/Admin/CMSManagerSettings/Configure" })
            Assert.Contains($"href=\"{url}\"", page);
        // Without a licence the warning names the 25-page limit of free mode.
        Assert.Contains("free mode (up to 25 pages)", page);
        // Takes the href of the element with class "configure". When the pattern does not match,
        // the group value is "" and the EndsWith check fails.
        var configure = Regex.Match(page, "class=\"configure\" href=\"([^\"]+)\"").Groups[1].Value;
        Assert.EndsWith("/Admin/CMSManagerSettings/Configure", configure);
        Assert.Equal(HttpStatusCode.OK, (await _admin.GetAsync(configure)).StatusCode);
    }

    [Fact]
    public async Task AGuestIsRefusedByThePermissionCheck()
    {
        // A client that is not signed in; every admin action below must answer 403 rather than
        // run.
        var guest = host.Client();
        var before = await host.QueryAsync<CMSPage, int>(t => t.Count());

        Assert.Equal(HttpStatusCode.Forbidden, (await guest.GetAsync(Settings + "Configure")).StatusCode);
        // POST with no body at all, to show the permission check comes before any form binding.
        Assert.Equal(HttpStatusCode.Forbidden, (await guest.PostAsync(Settings + "Import", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await guest.PostAsync(Pages + "List", Form([]))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await guest.PostAsync(Pages + "Create", Form(["Name", "By a guest", "PageTypeId", 5]))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await guest.PostAsync("/Admin/CMSPageCommentAdmin/List", Form([]))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await guest.PostAsync("/Admin/CMSPageTemplate/PageTemplateAdd", Form(["Name", "x", "ViewPath", "x"]))).StatusCode);
        // The admin home page itself sends a guest to the login page rather than answering 403.
        Assert.Equal("/login", (await guest.GetAsync("/Admin")).Headers.Location!.OriginalString);
        // The unchanged page count confirms that none of the refused posts created a page.
        Assert.Equal(before, await host.QueryAsync<CMSPage, int>(t => t.Count()));
    }

    #endregion
}
