// Stand-in for nopCommerce 4.90 (served by no package registry): pictures and media settings.
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Media;

public class Picture : BaseEntity
{
    public string MimeType { get; set; }
    public string SeoFilename { get; set; }
    public string AltAttribute { get; set; }
    public string TitleAttribute { get; set; }
    public bool IsNew { get; set; }
    public string VirtualPath { get; set; }
}

public enum PictureType
{
    Entity = 1,
    Avatar = 10
}

public class MediaSettings : ISettings
{
    public int AvatarPictureSize { get; set; } = 120;
    public int DefaultImageQuality { get; set; } = 80;
}
