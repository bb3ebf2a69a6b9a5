/*
 * Holds the plugin's fixed values as read-only static properties: route and URL names, a JSON-LD
 * date format, entity and permission names, entity group labels and HTML form ids. Each property
 * is expression-bodied, so every read returns the same value.
 */
namespace MelveVo.Plugin.Misc.CMSManager
{
    public static class CMSManagerDefaults
    {
        public static string RootSeNameDefault => "pages";

        public static string RootRouteName => "CMSManagerRootPage";

        /// <summary>
        /// T and Z are quoted literals, so this format converts no time zone and writes Z whatever
        /// the value's kind.
        /// </summary>
        public static string JsonLdDateFormat => "yyyy-MM-dd'T'HH:mm:ss'Z'";

        public static int RootEntityId => 1;

        /// <summary>
        /// nameof gives the type's short name, so renaming that type changes this value.
        /// </summary>
        public static string EntityName => nameof(Domain.CMSPageRoot);

        public static string HomePageTopicSystemName => "";

        public static string HomePageTopicDefaultBody => "";

        public static string PAGE_COMMENT_NOTIFICATION_TEMPLATE_SYSTEM_NAME => "CMSManager.PageComment.StoreOwnerNotification";

        public static string TrialModeHtmlNoticeMessage => "<p><i>Sent by the free version of CMS Manager.</i></p>";

        public static string NopVersionColumnName => "Id";

        public static string AccessAdminAreaPermission => Security.CMSManagerPermission.PLUGIN_MANAGE;

        public static string EntityGroupProduct => "Product";

        public static string EntityGroupCategory => "Category";

        public static string EntityGroupManufacturer => "Manufacturer";

        public static string EntityGroupCustomer => "Customer";

        public static string ProductPageFormId => "product-form";

        public static string CategoryPageFormId => "category-form";

        public static string ManufacturerPageFormId => "manufacturer-form";

        public static string CommentsPageFormId => "customer-form";
    }
}
