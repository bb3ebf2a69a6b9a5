// Stand-in for nopCommerce 4.90 (served by no package registry): pictures stored as files under wwwroot/images.
using Microsoft.AspNetCore.Hosting;
using Nop.Core;
using Nop.Core.Domain.Media;
using Nop.Data;
using Nop.Services.Seo;

namespace Nop.Services.Media;

public interface IPictureService
{
    Task<Picture> GetPictureByIdAsync(int pictureId);
    Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename,
        string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true);
    Task<Picture> SetSeoFilenameAsync(int pictureId, string seoFilename);
    Task DeletePictureAsync(Picture picture);
    Task<string> GetPictureSeNameAsync(string name);
    Task<(string Url, Picture Picture)> GetPictureUrlAsync(Picture picture, int targetSize = 0, bool showDefaultPicture = true,
        string storeLocation = null, PictureType defaultPictureType = PictureType.Entity);
    Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true,
        string storeLocation = null, PictureType defaultPictureType = PictureType.Entity);
}

/// <summary>Keeps each picture as wwwroot/images/{id:0000000}_0.{ext}; every size is served by the original file.</summary>
public class PictureService : IPictureService
{
    private readonly IRepository<Picture> _pictureRepository;
    private readonly IWebHostEnvironment _environment;
    private readonly IWebHelper _webHelper;

    public PictureService(IRepository<Picture> pictureRepository, IWebHostEnvironment environment, IWebHelper webHelper)
    {
        _pictureRepository = pictureRepository;
        _environment = environment;
        _webHelper = webHelper;
    }

    private string ImagesPath()
    {
        var root = _environment.WebRootPath ?? Path.Combine(_environment.ContentRootPath, "wwwroot");
        var path = Path.Combine(root, "images");
        Directory.CreateDirectory(path);
        return path;
    }

    private static string Extension(string mimeType) => (mimeType ?? string.Empty).ToLowerInvariant() switch
    {
        "image/jpeg" or "image/pjpeg" or "image/jpg" => "jpeg",
        "image/png" or "image/x-png" => "png",
        "image/gif" => "gif",
        "image/webp" => "webp",
        "image/svg+xml" => "svg",
        "image/bmp" => "bmp",
        var m when m.Contains('/') => m[(m.IndexOf('/') + 1)..],
        _ => "bin"
    };

    private static string FileName(Picture picture) => $"{picture.Id:0000000}_0.{Extension(picture.MimeType)}";

    public async Task<Picture> GetPictureByIdAsync(int pictureId) => pictureId == 0 ? null : await _pictureRepository.GetByIdAsync(pictureId);

    public async Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename,
        string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true)
    {
        ArgumentNullException.ThrowIfNull(pictureBinary);
        // With validateBinary set, this stub only rejects an empty array and keeps the bytes as
        // given, unlike nopCommerce, whose validation decodes the image and scales it down when it
        // is larger than the maximum image size setting.
        if (validateBinary && pictureBinary.Length == 0)
            throw new ArgumentException("The picture is empty", nameof(pictureBinary));
        var picture = new Picture
        {
            MimeType = (mimeType ?? string.Empty).Trim(),
            SeoFilename = (seoFilename ?? string.Empty).Trim(),
            AltAttribute = altAttribute,
            TitleAttribute = titleAttribute,
            IsNew = isNew
        };
        await _pictureRepository.InsertAsync(picture);
        // This stub always writes the bytes to a file, unlike nopCommerce, which keeps them in its
        // PictureBinary table unless pictures are set to be stored on the file system.
        await File.WriteAllBytesAsync(Path.Combine(ImagesPath(), FileName(picture)), pictureBinary);
        return picture;
    }

    public async Task<Picture> SetSeoFilenameAsync(int pictureId, string seoFilename)
    {
        var picture = await GetPictureByIdAsync(pictureId) ?? throw new ArgumentException("No picture found with the specified id");
        if (seoFilename != picture.SeoFilename)
        {
            picture.SeoFilename = seoFilename;
            await _pictureRepository.UpdateAsync(picture);
        }
        return picture;
    }

    public async Task DeletePictureAsync(Picture picture)
    {
        ArgumentNullException.ThrowIfNull(picture);
        var file = Path.Combine(ImagesPath(), FileName(picture));
        if (File.Exists(file))
            File.Delete(file);
        await _pictureRepository.DeleteAsync(picture);
    }

    public Task<string> GetPictureSeNameAsync(string name) => Task.FromResult(UrlRecordService.MakeSeName(name));

    private string DefaultUrl(string storeLocation, bool showDefaultPicture, PictureType defaultPictureType) =>
        !showDefaultPicture ? string.Empty
            : $"{storeLocation}images/{(defaultPictureType == PictureType.Avatar ? "default-avatar.jpg" : "default-image.png")}";

    public Task<(string Url, Picture Picture)> GetPictureUrlAsync(Picture picture, int targetSize = 0, bool showDefaultPicture = true,
        string storeLocation = null, PictureType defaultPictureType = PictureType.Entity)
    {
        storeLocation ??= _webHelper.GetStoreLocation();
        if (picture == null || !File.Exists(Path.Combine(ImagesPath(), FileName(picture))))
            return Task.FromResult((DefaultUrl(storeLocation, showDefaultPicture, defaultPictureType), picture));
        return Task.FromResult(($"{storeLocation}images/{FileName(picture)}", picture));
    }

    public async Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true,
        string storeLocation = null, PictureType defaultPictureType = PictureType.Entity) =>
        (await GetPictureUrlAsync(await GetPictureByIdAsync(pictureId), targetSize, showDefaultPicture, storeLocation, defaultPictureType)).Url;
}
