namespace MelveVo.Plugin.Misc.CMSManager;

/// <summary>
/// Represents the license status
/// </summary>
public enum LicenseStatus
{
    /// <summary>
    /// The license is invalid
    /// </summary>
    Unregistered = 0,

    /// <summary>
    /// The license is valid
    /// </summary>
    Registered = 1,

    /// <summary>
    /// The license is expired
    /// </summary>
    Expired = 3,

    /// <summary>
    /// The license is wrong proof
    /// </summary>
    BadProof = 4,

    /// <summary>
    /// The license belongs to another website
    /// </summary>
    BadSerialNumber = 5,

    /// <summary>
    /// The license for the development website
    /// </summary>
    Development = 6,

    /// <summary>
    /// Contact the developer to clarify the problem
    /// </summary>
    ContactToSupport = 7,

    /// <summary>
    /// The trial license is expired
    /// </summary>
    TrialExpired = 8
}
