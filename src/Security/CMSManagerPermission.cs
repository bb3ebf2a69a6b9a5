/*
 * Holds the system name of the plugin's single management permission.
 */
namespace MelveVo.Plugin.Misc.CMSManager.Security;

public class CMSManagerPermission
{
    public const string PLUGIN_MANAGE = "MelveVo.CMSManager";
}
