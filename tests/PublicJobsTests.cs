/*
 * Exercises the public side of the plugin end to end. Pages are made through the admin forms or
 * the plugin's services, then fetched as a guest or as the administrator, and the returned HTML,
 * JSON, XML or redirect is checked. Every name starts with a random _id prefix, so tests sharing
 * the host's database only see their own pages. InitializeAsync notes the highest page and menu
 * item ids and the current settings before a test. DisposeAsync deletes every row above those ids,
 * restores the settings and clears the cache, so each test leaves the database as it found it.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Menus;
using Nop.Core.Domain.Messages;
using Nop.Data;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Misc.CMSManager.Tests;

/// <summary>
/// A visitor's requests to the running host, on pages the administrator made. Each test removes its pages.
/// </summary>
[Collection(nameof(HostCollection))]
public class PublicJobsTests(HostFixture host) : IAsyncLifetime
{
    /// <summary>
    /// Two clients with separate cookie jars: the admin one signs in once when it is built, the
    /// guest one never does. Neither follows redirects, which is what lets RedirectAsync read
    /// Location.
    /// </summary>
    private readonly HttpClient _admin = host.Client(signedIn: true), _guest = host.Client();
    /// <summary>
    /// Six hex digits of a new Guid after "p", e.g. "p3fa9c1", giving page names such as
    /// "p3fa9c1-page" that no other test uses.
    /// </summary>
    private readonly string _id = "p" + Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Highest ids before the test. Every row above them belongs to this test and is removed in
    /// DisposeAsync.
    /// </summary>
    private int _lastPageId, _lastMenuItemId;
    /// <summary>
    /// Settings as loaded before the test. They are restored afterwards and used as the base of
    /// every Configure form.
    /// </summary>
    private CMSManagerSettings _settings;

    public async Task InitializeAsync()
    {
        // The cast to int? makes Max return null on an empty table instead of throwing, so the
        // mark falls back to 0.
        _lastPageId = await host.QueryAsync<CMSPage, int>(t => t.Max(p => (int?)p.Id) ?? 0);
        _lastMenuItemId = await host.QueryAsync<MenuItem, int>(t => t.Max(m => (int?)m.Id) ?? 0);
        _settings = await Services(sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync<CMSManagerSettings>());
    }

    public Task DisposeAsync() => Services(async sp =>
    {
        var last = _lastPageId;
        // Product, category and comment rows of the new pages go before the pages themselves.
        await sp.GetRequiredService<IRepository<CMSPageProduct>>().DeleteAsync(x => x.PageId > last);
        await sp.GetRequiredService<IRepository<CMSPageCategory>>().DeleteAsync(x => x.PageId > last);
        await sp.GetRequiredService<IRepository<CMSPageComment>>().DeleteAsync(x => x.PageId > last);
        // A group is itself a page, so a link row is dropped when either its page or its group is
        // new.
        await sp.GetRequiredService<IRepository<CMSPageGroup>>().DeleteAsync(x => x.PageId > last || x.GroupId > last);
        await sp.GetRequiredService<IRepository<CMSPage>>().DeleteAsync(x => x.Id > last);
        await sp.GetRequiredService<IRepository<MenuItem>>().DeleteAsync(x => x.Id > _lastMenuItemId);
        // Puts back settings changed by SetAsync or the Configure form. Clearing the static cache
        // keeps cached settings or pages of this test from reaching the next one.
        await sp.GetRequiredService<ISettingService>().SaveSettingAsync(_settings);
        await sp.GetRequiredService<IStaticCacheManager>().ClearAsync();
        return 0;
    });

    #region Utilities

    private Task<T> Services<T>(Func<IServiceProvider, Task<T>> action) => host.WithServicesAsync(action);


    /// <summary>A posted form from name/value pairs; a later value of a name replaces the earlier one.</summary>
    private static FormUrlEncodedContent Form(params object[] pairs)
    {
        var form = new Dictionary<string, string>();
        // Pairs are read two at a time and values are posted with ToString, so true goes as "True"
        // and null as an empty string. Example: Form("Published", true, "Published", false) posts
        // Published=False.
        for (var i = 0; i < pairs.Length; i += 2)
            form[pairs[i].ToString()!] = pairs[i + 1]?.ToString() ?? "";
        return new(form);
    }

    /// <summary>Creates a published page through the admin Create form; its SEO name is its name.</summary>
    private async Task<int> CreatePageAsync(string name, PageType type = PageType.SimplePage, params object[] more)
    {
        // Takes the first template of the wanted page type, and the same id fills both template
        // fields of the form.
        var template = await host.QueryAsync<CMSPageTemplate, int>(t => t.First(x => x.PageTypeId == (int)type).Id);
        // The extra pairs come last, so they override these defaults; for example, more:
        // ["Published", false] makes a draft.
        var response = await _admin.PostAsync("/Admin/CMSPageAdmin/Create", Form(["Name", name, "SeName", name, "PageTypeId", (int)type,
            "SimplePageTemplateId", template, "GroupedPageTemplateId", template, "Published", true, "DateUtc", "2030-01-01", .. more]));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // The _id prefix makes the name unique, so Single finds exactly the new page.
        return await host.QueryAsync<CMSPage, int>(t => t.Single(p => p.Name == name).Id);
    }

    /// <summary>Puts a simple page in a page group (the admin has no form for it: the sample data and the services do it).</summary>
    private Task LinkAsync(int pageId, int groupId, int displayOrder = 0) => Services(async sp =>
    {
        await sp.GetRequiredService<IPageService>().InsertPageGroupAsync(new CMSPageGroup { PageId = pageId, GroupId = groupId, DisplayOrder = displayOrder });
        return 0;
    });

    private Task SetAsync(Action<CMSManagerSettings> change) => Services(async sp =>
    {
        var settingService = sp.GetRequiredService<ISettingService>();
        var settings = await settingService.LoadSettingAsync<CMSManagerSettings>();
        change(settings);
        await settingService.SaveSettingAsync(settings);
        // Cleared so the host's next request reads the saved values instead of cached ones.
        await sp.GetRequiredService<IStaticCacheManager>().ClearAsync();
        return 0;
    });

    /// <summary>Posts the plugin's Configure form: the settings as they were, then the changes.</summary>
    private Task<HttpResponseMessage> ConfigureAsync(params object[] changes) => _admin.PostAsync("/Admin/CMSManagerSettings/Configure",
        Form([.. typeof(CMSManagerSettings).GetProperties().SelectMany(p => new[] { p.Name, p.GetValue(_settings) }), .. changes]));

    private async Task<string> GetAsync(string url, HttpClient client = null)
    {
        var response = await (client ?? _guest).GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();
        // On failure the message shows the url, the status code, Location and up to 3000
        // characters of the body.
        Assert.True(response.StatusCode == HttpStatusCode.OK, $"{url}: {(int)response.StatusCode} {response.Headers.Location} {body[..Math.Min(body.Length, 3000)]}");
        return body;
    }

    private async Task<(HttpStatusCode, string)> RedirectAsync(string url, HttpClient client = null)
    {
        var response = await (client ?? _guest).GetAsync(url);
        // Location is null when the response carries no redirect target.
        return (response.StatusCode, response.Headers.Location?.OriginalString);
    }

    private static string Between(string html, string start, string end)
    {
        var from = html.IndexOf(start, StringComparison.Ordinal);
        Assert.True(from >= 0, $"'{start}' not found");
        // Runs from the start of start (included) to the first end after it (excluded). For
        // example, Between("<a><b></a>", "<b>", "</a>") gives "<b>".
        return html[from..html.IndexOf(end, from, StringComparison.Ordinal)];
    }

    /// <summary>
    /// Posts the PageDetails comment form as a browser would, with the add-comment button value.
    /// </summary>
    private Task<HttpResponseMessage> CommentAsync(HttpClient client, int pageId, string text) =>
        client.PostAsync("/CMSManager/PageDetails", Form("pageId", pageId, "AddNewComment.CommentText", text, "add-comment", "add-comment"));

    #endregion

    #region 16-18 Root, simple and grouped pages

    [Fact]
    public async Task RootPageListsThePagesOfTopLevelGroups()
    {
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage);
        // The simple page sits in a group that has no parent group, so the root page is expected
        // to list it.
        await LinkAsync(await CreatePageAsync($"{_id}-page"), group);

        var html = await GetAsync("/pages");

        Assert.Contains("<h1>Pages</h1>", html);
        Assert.Contains($"<a href=\"/{_id}-page\">{_id}-page</a>", Between(html, "<ul class=\"cms-pages\">", "</ul>"));
    }

    [Fact]
    public async Task SimplePageShowsTextBreadcrumbTagsJsonLdCommentsAndPrinterView()
    {
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage);
        var page = await CreatePageAsync($"{_id}-page", more: ["FullDescription", "<p>Body of the page</p>", "Tags", "alpha, beta", "AllowComments", true]);
        await LinkAsync(page, group);
        await Services(async sp =>
        {
            await sp.GetRequiredService<IPageCommentService>().InsertPageCommentAsync(new CMSPageComment { PageId = page, CommentText = "A visitor's note", CreatedOnUtc = DateTime.UtcNow });
            return 0;
        });

        var html = await GetAsync($"/{_id}-page");

        Assert.Contains("<p>Body of the page</p>", html);
        // Whitespace in the breadcrumb is collapsed to single spaces so the pattern can match
        // across lines. The root link's text is left open.
        Assert.Matches($"<a href=\"/\">Home</a>.*<a href=\"/pages\">[^<]+</a>.*<a href=\"/{_id}-group\">{_id}-group</a>.*<strong>{_id}-page</strong>",
            Regex.Replace(Between(html, "<nav class=\"breadcrumb\">", "</nav>"), @"\s+", " "));
        Assert.Contains("<a href=\"/pages/tag/alpha\">alpha</a>", html);
        Assert.Contains("<a href=\"/pages/tag/beta\">beta</a>", html);
        Assert.Contains("A visitor&#x27;s note", Between(html, "<section class=\"cms-page-comments\">", "</section>"));
        // The script type may arrive with "+" HTML-encoded as &#x2B;. Each block is parsed as
        // JSON: the breadcrumb list comes first, then the page itself.
        var jsonLd = Regex.Matches(html, "<script type=\"application/ld(?:\\+|&#x2B;)json\">(.*?)</script>", RegexOptions.Singleline)
            .Select(m => JsonDocument.Parse(m.Groups[1].Value).RootElement).ToList();
        Assert.Equal("BreadcrumbList", jsonLd[0].GetProperty("@type").GetString());
        Assert.Equal($"{_id}-page", jsonLd[1].GetProperty("name").GetString());
        Assert.Equal("ImageObject", jsonLd[1].GetProperty("image").GetProperty("@type").GetString());

        // viewmode=print returns the printer view, which still carries the page body.
        var print = await GetAsync($"/{_id}-page?viewmode=print");
        Assert.Contains("<article class=\"cms-page-print\">", print);
        Assert.Contains("<p>Body of the page</p>", print);
    }

    [Fact]
    public async Task OldAndInactiveAddressesRedirectToTheActiveOne()
    {
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage);
        var page = await CreatePageAsync($"{_id}-old");
        // Changes only the SeName, from -old to -new. The Name stays, which is why the h1 below
        // still shows -old.
        var response = await _admin.PostAsync("/Admin/CMSPageAdmin/Edit", Form("Id", page, "Name", $"{_id}-old", "SeName", $"{_id}-new",
            "PageTypeId", 5, "Published", true, "DateUtc", "2030-01-01"));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);

        // Expected: the old slug gives a 301. The old slug under its group gives a 302. The
        // /article/ and /articlegroup/ prefixes give 301s to the bare slugs. An unknown path gives
        // a 302 to the root page.
        Assert.Equal((HttpStatusCode.MovedPermanently, $"/{_id}-new"), await RedirectAsync($"/{_id}-old"));
        Assert.Equal((HttpStatusCode.Redirect, $"/{_id}-new"), await RedirectAsync($"/{_id}-group/{_id}-old"));
        Assert.Equal((HttpStatusCode.MovedPermanently, $"/{_id}-new"), await RedirectAsync($"/article/{_id}-new"));
        Assert.Equal((HttpStatusCode.MovedPermanently, $"/{_id}-group"), await RedirectAsync($"/articlegroup/{_id}-group"));
        Assert.Equal((HttpStatusCode.Redirect, "/pages"), await RedirectAsync($"/{_id}-unknown/{_id}-missing"));
        Assert.Contains($"<h1>{_id}-old</h1>", await GetAsync($"/{_id}-new"));
    }

    [Fact]
    public async Task UnpublishedPageIsHiddenFromVisitorsAndShownToTheAdministrator()
    {
        await CreatePageAsync($"{_id}-draft", more: ["Published", false]);

        // A guest gets 404 for an unpublished page, while the signed-in administrator can still
        // see it.
        Assert.Equal(HttpStatusCode.NotFound, (await _guest.GetAsync($"/{_id}-draft")).StatusCode);
        Assert.Contains($"<h1>{_id}-draft</h1>", await GetAsync($"/{_id}-draft", _admin));
    }

    [Fact]
    public async Task GroupedPageListsItsPagesPagedAndSorted()
    {
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage, "FullDescription", "Group text");
        foreach (var name in new[] { "b", "a", "c" })
            await LinkAsync(await CreatePageAsync($"{_id}-{name}"), group);
        // Collects, in order, the letter after the prefix of each listed page, e.g. "a,b".
        string Names(string html) => string.Join(",", Regex.Matches(Between(html, "<ul class=\"cms-pages\">", "</ul>"), $">{_id}-(\\w)<").Select(m => m.Groups[1].Value));

        // With three pages and a page size of 2, orderby 10 is expected to give a,b on page one,
        // with a page-two link that keeps orderby and pagesize, then c on page two. Orderby 20 is
        // expected to start with c,b.
        var first = await GetAsync($"/{_id}-group?orderby=10&pagesize=2");
        Assert.Contains("Group text", first);
        Assert.Equal("a,b", Names(first));
        Assert.Contains("<a href=\"?orderby=10&amp;pagesize=2&amp;pagenumber=2\">2</a>", first);
        Assert.Equal("c", Names(await GetAsync($"/{_id}-group?orderby=10&pagesize=2&pagenumber=2")));
        Assert.Equal("c,b", Names(await GetAsync($"/{_id}-group?orderby=20&pagesize=2")));
    }

    #endregion

    #region 19-21 Search, tags, comments

    [Fact]
    public async Task SearchFindsPagesByName()
    {
        // The search term is only the start of the name. The description's newline is expected
        // back inside one paragraph.
        await CreatePageAsync($"{_id}-findme", more: ["FullDescription", "Sorted\norderby date"]);
        await CreatePageAsync($"{_id}-other");

        var html = await GetAsync($"/pages/search?q={_id}-find");

        Assert.Contains($">{_id}-findme</a>", html);
        Assert.Contains("<p>Sorted\norderby date</p>", html);
        Assert.DoesNotContain($"{_id}-other", html);
    }

    [Fact]
    public async Task SearchWarnsOfATooShortTermAndSaysWhenNothingIsFound()
    {
        // Two characters trigger the warning, a term with no hits shows the no-result paragraph,
        // and no q at all shows no warning.
        Assert.Contains("<p class=\"warning\">The search term must be at least 3 characters long.</p>", await GetAsync("/pages/search?q=ab"));
        Assert.Contains("<p class=\"no-result\">", await GetAsync($"/pages/search?q={_id}-nothing"));
        Assert.DoesNotContain("class=\"warning\"", await GetAsync("/pages/search"));
    }

    [Fact]
    public async Task TagPageListsThePagesWithTheTag()
    {
        await CreatePageAsync($"{_id}-tagged", more: ["Tags", $"{_id}tag, other"]);
        await CreatePageAsync($"{_id}-untagged", more: ["Tags", "other"]);

        var html = await GetAsync($"/pages/tag/{_id}tag");

        // The quotes around the tag come back HTML-encoded.
        Assert.Contains($"<h1>Pages tagged &quot;{_id}tag&quot;</h1>", html);
        Assert.Contains($">{_id}-tagged</a>", html);
        Assert.DoesNotContain($"{_id}-untagged", html);
    }

    [Fact]
    public async Task PostedCommentIsSavedCountedShownAndNotifiedToTheOwner()
    {
        // This test switches on NotifyAboutNewBlogComments for the comment mail. The highest email
        // id taken before the post then picks out the one mail that the post queues.
        await SetAsync(s => s.NotifyAboutNewBlogComments = true);
        var page = await CreatePageAsync($"{_id}-page", more: ["AllowComments", true]);
        var lastEmailId = await host.QueryAsync<QueuedEmail, int>(t => t.Max(e => (int?)e.Id) ?? 0);

        // The administrator is a registered customer, so this comment is accepted, and the answer
        // redirects back to the page's address.
        var response = await CommentAsync(_admin, page, "Nice page");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal($"/{_id}-page", response.Headers.Location!.OriginalString);
        var html = await GetAsync($"/{_id}-page", _admin);
        Assert.Contains("<p class=\"result\">Your comment has been added.</p>", html);
        Assert.Contains("<h2>Comments (1)</h2>", html);
        Assert.Contains("<p>Nice page</p>", html);
        // CommentCount on the page row is expected to follow the saved comment.
        Assert.Equal(1, await host.QueryAsync<CMSPage, int>(t => t.Single(p => p.Id == page).CommentCount));
        var email = await host.QueryAsync<QueuedEmail, QueuedEmail>(t => t.Single(e => e.Id > lastEmailId));
        Assert.Contains(_id + "-page", email.Body);
    }

    [Fact]
    public async Task CommentIsRefusedWhenEmptyOrFromAGuestUnlessGuestsAreAllowed()
    {
        var page = await CreatePageAsync($"{_id}-page", more: ["AllowComments", true]);

        // Both refusals answer with the page showing the message, and neither stores a comment.
        var empty = await CommentAsync(_admin, page, "");
        Assert.Contains("Enter a comment.", await empty.Content.ReadAsStringAsync());
        var guest = await CommentAsync(_guest, page, "From a guest");
        Assert.Contains("Only registered customers can leave comments.", await guest.Content.ReadAsStringAsync());
        Assert.Equal(0, await host.QueryAsync<CMSPageComment, int>(t => t.Count(c => c.PageId == page)));

        // Once guests may comment, the same guest post succeeds. A draft page still answers 404
        // and stores nothing.
        await SetAsync(s => s.AllowNotRegisteredUsersToLeaveComments = true);
        Assert.Equal(HttpStatusCode.Redirect, (await CommentAsync(_guest, page, "From a guest")).StatusCode);
        Assert.Contains("<p>From a guest</p>", await GetAsync($"/{_id}-page"));
        var draft = await CreatePageAsync($"{_id}-draft", more: ["AllowComments", true, "Published", false]);
        Assert.Equal(HttpStatusCode.NotFound, (await CommentAsync(_guest, draft, "On a draft")).StatusCode);
        Assert.Equal(0, await host.QueryAsync<CMSPageComment, int>(t => t.Count(c => c.PageId == draft)));
    }

    #endregion

    #region 22-26 Widgets, view components, top menu

    [Fact]
    public async Task RelatedPagesOfAProductListAPageLinkedToItAndToItsCategoryOnce()
    {
        var page = await CreatePageAsync($"{_id}-related");
        var related = await Services(async sp =>
        {
            // The first product-category row of the sample data gives a product and its category,
            // and the page is tied to both.
            var productCategory = sp.GetRequiredService<IRepository<ProductCategory>>().Table.First();
            var pageService = sp.GetRequiredService<IPageService>();
            await pageService.InsertPageProductAsync(new CMSPageProduct { PageId = page, ProductId = productCategory.ProductId });
            await pageService.InsertPageCategoryAsync(new CMSPageCategory { PageId = page, CategoryId = productCategory.CategoryId });
            return await sp.GetRequiredService<IPageProcessingService>().GetRelatedPagesByProductIdAsync(productCategory.ProductId, 0, null);
        });
        // The page is reachable through both the product and its category, yet it must appear
        // exactly once.
        Assert.Single(related, p => p.Id == page);
    }

    [Fact]
    public async Task HomePageShowsPagesAndMoreBringsTheNextOnes()
    {
        // One page per batch. The page with the later DateUtc is shown first, and the more button
        // fetches the other.
        await SetAsync(s => { s.EnablePagesOnHomePage = true; s.HomePageCMSPagesPerPage = 1; });
        await CreatePageAsync($"{_id}-older", more: ["ShowOnHomePage", true, "DateUtc", "2031-01-01"]);
        await CreatePageAsync($"{_id}-newer", more: ["ShowOnHomePage", true, "DateUtc", "2031-01-02"]);

        var home = Between(await GetAsync("/"), "<div class=\"cms-home-pages\">", "<script>");
        Assert.Contains($">{_id}-newer</a>", home);
        Assert.DoesNotContain($"{_id}-older", home);
        Assert.Contains("id=\"cms-home-more\"", home);

        // pagenomer is the form field the AJAX action reads. Its JSON answer carries the batch's
        // markup in the html property.
        var more = await _guest.PostAsync("/CMSManager/HomePage_Ajax", Form("pagenomer", 2));
        var html = JsonDocument.Parse(await more.Content.ReadAsStringAsync()).RootElement.GetProperty("html").GetString();
        Assert.Contains($">{_id}-older</a>", html);
        Assert.DoesNotContain($"{_id}-newer", html);
    }

    [Fact]
    public async Task SitemapPageAndSitemapXmlListThePages()
    {
        await CreatePageAsync($"{_id}-listed", more: ["IncludeInSitemap", true]);
        await CreatePageAsync($"{_id}-unlisted", more: ["IncludeInSitemap", false]);

        // Only pages with IncludeInSitemap appear, both on the sitemap page and in the XML. The
        // XML's loc uses the test client's base address.
        var sitemap = await GetAsync("/sitemap");
        Assert.Contains($"<a href=\"/{_id}-listed\">{_id}-listed</a>", Between(sitemap, "<div class=\"cms-sitemap-pages\">", "</div>"));
        Assert.DoesNotContain($"{_id}-unlisted", sitemap);
        var xml = await GetAsync("/sitemap.xml");
        Assert.Contains($"<loc>http://localhost/{_id}-listed</loc>", xml);
        Assert.DoesNotContain($"{_id}-unlisted", xml);
    }

    [Fact]
    public async Task PageShowsItsRelatedProductsTagCloudAndTreeNavigation()
    {
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage);
        var page = await CreatePageAsync($"{_id}-page", more: ["Tags", $"{_id}tag"]);
        await LinkAsync(page, group);
        // Any published, undeleted product of the sample data. Its name must show in the related
        // products block.
        var product = await host.QueryAsync<Product, Product>(t => t.First(p => p.Published && !p.Deleted));
        await Services(async sp =>
        {
            await sp.GetRequiredService<IPageService>().InsertPageProductAsync(new CMSPageProduct { PageId = page, ProductId = product.Id });
            return 0;
        });

        var html = await GetAsync($"/{_id}-page");

        Assert.Contains($">{product.Name}</a>", Between(html, "<div class=\"cms-related-products\">", "</div>"));
        Assert.Contains($">{_id}tag</a>", Between(html, "<div class=\"cms-tag-cloud\">", "</div>"));
        // The group that holds the page is marked active in the tree navigation.
        Assert.Matches($"<li class=\"active\">\\s*<a href=\"/{_id}-group\">\\s*{_id}-group\\s*</a>", Between(html, "<nav class=\"cms-tree\">", "</nav>"));
    }

    [Fact]
    public async Task RootAndPagesAddedToTheTopMenuShowInTheMainMenu()
    {
        await CreatePageAsync($"{_id}-menu", more: ["AddToTopMenu", true]);
        // Configure saves RootSeName and IncludeInTopMenu. The menu links are expected as absolute
        // URLs.
        await ConfigureAsync("RootSeName", "pages", "IncludeInTopMenu", true);

        var menu = Between(await GetAsync("/"), "<nav class=\"main-menu\">", "</nav>");
        Assert.Contains("<a href=\"http://127.0.0.1:5080/pages\">Pages</a>", menu);
        Assert.Contains($"<a href=\"http://127.0.0.1:5080/{_id}-menu\">{_id}-menu</a>", menu);
    }

    #endregion

    #region 27-29 Routing, cache, llms.txt

    [Fact]
    public async Task PageAddressesAreRoutedUnderTheRootAndParentPath()
    {
        // With both switches on, the page's address is root/group/page. The bare slug redirects
        // there with a 301, and search under a group redirects to the root with a 302.
        await SetAsync(s => { s.IncludeParentPathInPageUrl = true; s.IncludeRootSeNameInPageUrl = true; });
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage);
        await LinkAsync(await CreatePageAsync($"{_id}-page"), group);

        Assert.Contains($"<h1>{_id}-page</h1>", await GetAsync($"/pages/{_id}-group/{_id}-page"));
        Assert.Equal((HttpStatusCode.MovedPermanently, $"/pages/{_id}-group/{_id}-page"), await RedirectAsync($"/{_id}-page"));
        Assert.Equal((HttpStatusCode.Redirect, "/pages"), await RedirectAsync($"/{_id}-group/search?q=page"));
    }

    [Fact]
    public async Task AdminChangesShowOnThePublicPages()
    {
        var group = await CreatePageAsync($"{_id}-group", PageType.GroupedPage);
        var page = await CreatePageAsync($"{_id}-page", more: ["IncludeInSitemap", true]);
        await LinkAsync(page, group);
        Assert.Contains($">{_id}-group</a>", await GetAsync($"/{_id}-page"));

        // Renames the group through the admin form. The test clears no cache after this edit, so
        // the new name on the page shows that the admin change reaches the public page by itself.
        await _admin.PostAsync("/Admin/CMSPageAdmin/Edit", Form("Id", group, "Name", $"{_id}-renamed", "SeName", $"{_id}-group",
            "PageTypeId", 10, "Published", true, "DateUtc", "2030-01-01"));
        Assert.Contains($">{_id}-renamed</a>", await GetAsync($"/{_id}-page"));
        Assert.Contains($"href=\"/{_id}-page\"", await GetAsync("/sitemap"));

        // The finally block sets RootSeName back even if an assertion fails, since the last check
        // and later tests expect unprefixed addresses. ConfigureAsync also posts back the
        // snapshot's IncludeRootSeNameInPageUrl.
        try
        {
            await ConfigureAsync("RootSeName", $"{_id}-root", "IncludeRootSeNameInPageUrl", true);
            Assert.Contains($"href=\"/{_id}-root/{_id}-page\"", await GetAsync("/sitemap"));
            Assert.Contains($"<a href=\"/{_id}-root\">", await GetAsync($"/{_id}-root/{_id}-page"));
        }
        finally
        {
            await ConfigureAsync("RootSeName", "pages");
        }
        Assert.Contains($"href=\"/{_id}-page\"", await GetAsync("/sitemap"));
    }

    [Fact]
    public async Task LlmsTxtListsThePublishedSitemapPages()
    {
        await CreatePageAsync($"{_id}-listed", more: ["IncludeInSitemap", true, "ShortDescription", "What it is about"]);
        await CreatePageAsync($"{_id}-draft", more: ["IncludeInSitemap", true, "Published", false]);
        await CreatePageAsync($"{_id}-unlisted", more: ["IncludeInSitemap", false]);

        // llms.txt is read as a JSON array. Only entries whose title starts with the prefix count,
        // since pages from other tests may be listed too.
        var pages = JsonDocument.Parse(await GetAsync("/llms.txt")).RootElement.EnumerateArray()
            .Where(p => p.GetProperty("title").GetString()!.StartsWith(_id)).ToList();

        var page = Assert.Single(pages);
        // The path is expected without a leading slash, unlike the page links elsewhere.
        Assert.Equal($"{_id}-listed", page.GetProperty("path").GetString());
        Assert.Equal("What it is about", page.GetProperty("description").GetString());
    }

    #endregion
}
