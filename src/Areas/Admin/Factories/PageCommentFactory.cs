/*
 * Builds the admin grid and detail models for CMS page comments. The search-model methods only set
 * grid paging. Each list method fetches one page of comments, maps each entity to a row model and
 * passes it through PreparePageCommentModelAsync. That method adds the page name, a customer
 * label, local time and formatted text. The two list overloads differ only in their filters: one
 * takes customer and page ids from the search model, the other takes EntityId as the customer and
 * passes 0 for the page.
 */
using System;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.CMSManager.Controllers;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using MelveVo.Plugin.Misc.CMSManager.Services;
using Nop.Core;
using Nop.Services.Customers;
using Nop.Services.Helpers;
using Nop.Services.Html;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Models.Extensions;

namespace MelveVo.Plugin.Misc.CMSManager.Areas.Admin.Factories;

public class PageCommentFactory : IPageCommentFactory
{
    private readonly IPageService _pageService;
    private readonly IPageCommentService _pageCommentService;
    private readonly ICustomerService _customerService;
    private readonly ILocalizationService _localizationService;
    private readonly IDateTimeHelper _dateTimeHelper;
    private readonly IHtmlFormatter _htmlFormatter;

    public PageCommentFactory(IPageService pageService,
        IPageCommentService pageCommentService, ICustomerService customerService,
        ILocalizationService localizationService,
        IDateTimeHelper dateTimeHelper, IHtmlFormatter htmlFormatter)
    {
        _pageService = pageService;
        _pageCommentService = pageCommentService;
        _customerService = customerService;
        _localizationService = localizationService;
        _dateTimeHelper = dateTimeHelper;
        _htmlFormatter = htmlFormatter;
    }

    public virtual Task<PageCommentSearchModel> PreparePageCommentSearchModelAsync(PageCommentSearchModel searchModel)
    {
        if (searchModel == null)
            throw new ArgumentNullException(nameof(searchModel));

        // Grid page-size settings must be on the model before the view renders its grid.
        searchModel.SetGridPageSize();

        return Task.FromResult(searchModel);
    }

    public virtual async Task<PageCommentListModel> PreparePageCommentListModelAsync(PageCommentSearchModel searchModel)
    {
        if (searchModel == null)
            throw new ArgumentNullException(nameof(searchModel));

        // The grid's Page is 1-based and the service index is 0-based, so Page 3 with PageSize 10
        // asks for pageIndex 2.
        var pageComments = await _pageCommentService.GetAllPageCommentsAsync(customerId: searchModel.CustomerId,
            pageId: searchModel.PageId,
            pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);

        // PrepareToGridAsync takes the paged list for its totals, plus a callback that yields the
        // row models.
        return await new PageCommentListModel().PrepareToGridAsync(searchModel, pageComments, () =>
        {
            return pageComments.SelectAwait(async x =>
            {
                var model = x.ToModel<PageCommentModel>();
                // excludeProperties is passed as true, but PreparePageCommentModelAsync never
                // reads it.
                return await PreparePageCommentModelAsync(model, x, true);
            });
        });
    }

    public virtual async Task<PageCommentModel> PreparePageCommentModelAsync(PageCommentModel model, CMSPageComment cmsPageComment, bool excludeProperties)
    {

        // With no model supplied, it maps one from the entity, or creates an empty one when the
        // entity is null too.
        if (model == null)
        {
            model = (cmsPageComment == null) ? new PageCommentModel() : cmsPageComment.ToModel<PageCommentModel>();
        }

        // Without an entity, the model is returned without lookups.
        if (cmsPageComment != null)
        {
            var page = await _pageService.GetPageByIdAsync(cmsPageComment.PageId);
            // A missing page leaves PageTitle null instead of throwing.
            model.PageTitle = page?.Name;
            model.CustomerId = cmsPageComment.CustomerId;
            var customer = await _customerService.GetCustomerByIdAsync(cmsPageComment.CustomerId);
            // Email is shown only for a customer who exists and is registered. An unknown customer
            // id or an unregistered customer gets the localized guest label.
            model.CustomerInfo = (customer != null && await _customerService.IsRegisteredAsync(customer)) ? customer.Email : await _localizationService.GetResourceAsync("admin.customers.guest");
            // The stored time is treated as UTC and converted to the current user's time zone.
            model.CreatedOn = await _dateTimeHelper.ConvertToUserTimeAsync(cmsPageComment.CreatedOnUtc, DateTimeKind.Utc);
            model.Comment = _htmlFormatter.FormatText(cmsPageComment.CommentText, false, true, false, false, false, false);
        }

        return model;
    }

    public virtual Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel)
    {
        if (searchModel == null)
            throw new ArgumentNullException(nameof(searchModel));

        searchModel.SetGridPageSize();

        return Task.FromResult(searchModel);
    }

    public virtual async Task<PageCommentListModel> PreparePageCommentListModelAsync(TabContentSearchModel searchModel)
    {
        if (searchModel == null)
            throw new ArgumentNullException(nameof(searchModel));

        // EntityId filters by customer here, so this overload lists one customer's comments.
        var pageComments = await _pageCommentService.GetAllPageCommentsAsync(customerId: searchModel.EntityId,
            pageId: 0,
            pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);

        return await new PageCommentListModel().PrepareToGridAsync(searchModel, pageComments, () =>
        {
            return pageComments.SelectAwait(async x =>
            {
                var model = x.ToModel<PageCommentModel>();
                return await PreparePageCommentModelAsync(model, x, true);
            });
        });
    }
}
