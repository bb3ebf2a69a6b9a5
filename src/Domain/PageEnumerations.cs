namespace MelveVo.Plugin.Misc.CMSManager.Domain;

/// <summary>
/// Represents an page sorting types.
/// </summary>
public enum PageSortingEnum
{
    /// <summary>
    /// Is equal to Position
    /// </summary>
    Default = 0,
    /// <summary>
    /// Is equal to PublishedDateUtc
    /// </summary>
    PublishedDesc = 5,
    /// <summary>
    /// Is equal to PublishedDateUtc
    /// </summary>
    PublishedAsc = 7,

    /// <summary>
    /// Name: A to Z
    /// </summary>
    NameAsc = 10,

    /// <summary>
    /// Name: Z to A
    /// </summary>
    NameDesc = 20,
}

/// <summary>
/// Represents an page types
/// </summary>
public enum PageType
{
    /// <summary>
    /// Means that we use the page content (that is defined in the CMSPage entity)
    /// </summary>
    SimplePage = 5,
    /// <summary>
    /// Means that we combine several sub pages (categories, manufacturers, child pages)
    /// </summary>
    GroupedPage = 10
}
