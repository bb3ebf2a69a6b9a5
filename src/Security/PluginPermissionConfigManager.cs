/*
 * Declares the plugin's one permission, keyed by PLUGIN_MANAGE, which nopCommerce grants by
 * default only to Administrators; AllConfigs builds a new list on every read.
 */
using Nop.Core.Domain.Customers;
using Nop.Services.Security;

namespace MelveVo.Plugin.Misc.CMSManager.Security;

public class PluginPermissionConfigManager : IPermissionConfigManager
{
    public IList<PermissionConfig> AllConfigs => new List<PermissionConfig>
        {
            new PermissionConfig(CMSManagerPermission.PLUGIN_MANAGE,
                "Full access",
                "MelveVo CMSManager Full access plugin permission",
                new[] { NopCustomerDefaults.AdministratorsRoleName })
        };
}
