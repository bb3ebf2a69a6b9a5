// Stand-in for nopCommerce 4.90 (served by no package registry): ACL, permissions and captcha settings.
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Security;

public interface IAclSupported
{
    bool SubjectToAcl { get; set; }
}

public class AclRecord : BaseEntity
{
    public int EntityId { get; set; }
    public string EntityName { get; set; }
    public int CustomerRoleId { get; set; }
}

public class PermissionRecord : BaseEntity
{
    public string Name { get; set; }
    public string SystemName { get; set; }
    public string Category { get; set; }
}

public class PermissionRecordCustomerRoleMapping : BaseEntity
{
    public int PermissionRecordId { get; set; }
    public int CustomerRoleId { get; set; }
}

public class CaptchaSettings : ISettings
{
    public bool Enabled { get; set; }
    public bool ShowOnBlogCommentPage { get; set; }
}
