/*
 * Holds the plugin's configuration as plain auto-properties that implement nopCommerce's
 * ISettings, so the setting service can load and save each property as its own stored setting and
 * hand a filled instance to the code that needs it. No property has an initializer, so a new
 * instance holds false, 0 or null until values are loaded or assigned.
 */
using System;
using Nop.Core.Configuration;
using Nop.Core.Caching;
using Nop.Core.Domain.Security;
using Nop.Core;
using Nop.Web.Framework.Models;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Catalog;
using Nop.Services.Logging;
using Nop.Services.Customers;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.CMSManager
{
	/// <summary>
	/// nopCommerce keys each stored value by this class name plus the property name, so renaming
	/// the class or any property, including the lower-case showDebugInfo, leaves previously saved
	/// values unread.
	/// </summary>
	public class CMSManagerSettings : ISettings
	{
		public bool Enabled { get; set; }

		public string RootPageTitle { get; set; }

		public string RootPageDescription { get; set; }

		public string RootPageMetaKeywords { get; set; }

		public string RootPageMetaDescription { get; set; }

		public string RootPageMetaTitle { get; set; }

		public int PageSize { get; set; }

		public int CharsInSmallDescription { get; set; }

		public int ThumbPictureSize { get; set; }

		public int ProductDetailsPageSize { get; set; }

		public int ProductPagePagesPerPage { get; set; }

		public int PageSearchTermMinimumLength { get; set; }

		public bool SearchInBodyByDefault { get; set; }

		public bool EnablePagesOnHomePage { get; set; }

		public int HomePageCMSPagesPerPage { get; set; }

		public bool ShowNumberOfPagesInTheCategoryTree { get; set; }

		public bool IncludeParentPathInPageUrl { get; set; }

		public bool IncludeRootSeNameInPageUrl { get; set; }

		public bool IncludeInHtmlSitemap { get; set; }

		public bool IncludeHomePageInBreadcrumb { get; set; }

		public bool ShowGroupedPagesOnRootPage { get; set; }

		public int NumberOfTags { get; set; }

		public bool AllowNotRegisteredUsersToLeaveComments { get; set; }

		public bool NotifyAboutNewBlogComments { get; set; }

		public bool UseRichEditorInFullDescription { get; set; }

		public bool showDebugInfo { get; set; }

		public string SerialNumber { get; set; }

		public int Version { get; set; }
	}
}
