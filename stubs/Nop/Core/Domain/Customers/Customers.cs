// Stand-in for nopCommerce 4.90 (served by no package registry): customers, roles and customer settings.
using Nop.Core.Configuration;
using Nop.Core.Domain.Common;

namespace Nop.Core.Domain.Customers;

public class Customer : BaseEntity, ISoftDeletedEntity
{
    public Guid CustomerGuid { get; set; }
    public string Username { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string SystemName { get; set; }
    public bool IsSystemAccount { get; set; }
    public bool Active { get; set; }
    public bool Deleted { get; set; }
    public int RegisteredInStoreId { get; set; }
    public int? LanguageId { get; set; }
    public DateTime CreatedOnUtc { get; set; }
    public DateTime LastActivityDateUtc { get; set; }
}

public class CustomerRole : BaseEntity
{
    public string Name { get; set; }
    public string SystemName { get; set; }
    public bool Active { get; set; }
    public bool IsSystemRole { get; set; }
}

public class CustomerCustomerRoleMapping : BaseEntity
{
    public int CustomerId { get; set; }
    public int CustomerRoleId { get; set; }
}

public class CustomerSettings : ISettings
{
    public bool AllowCustomersToUploadAvatars { get; set; }
    public bool AllowViewingProfiles { get; set; }
    public bool DefaultAvatarEnabled { get; set; } = true;
}

public static class NopCustomerDefaults
{
    public const string AdministratorsRoleName = "Administrators";
    public const string RegisteredRoleName = "Registered";
    public const string GuestsRoleName = "Guests";
    public const string AvatarPictureIdAttribute = "AvatarPictureId";
}
