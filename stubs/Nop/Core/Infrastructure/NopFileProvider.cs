// Stand-in for nopCommerce 4.90 (served by no package registry): file access relative to the host's content root.
using Microsoft.AspNetCore.Hosting;

namespace Nop.Core.Infrastructure;

public interface INopFileProvider
{
    string MapPath(string path);
    bool FileExists(string filePath);
    bool DirectoryExists(string path);
    void CreateDirectory(string path);
    string Combine(params string[] paths);
    string ReadAllText(string path, System.Text.Encoding encoding);
    Task<string> ReadAllTextAsync(string path, System.Text.Encoding encoding);
    Task<byte[]> ReadAllBytesAsync(string filePath);
    Task WriteAllBytesAsync(string filePath, byte[] bytes);
    void DeleteFile(string filePath);
    string WebRootPath { get; }
}

public class NopFileProvider : INopFileProvider
{
    public NopFileProvider(IWebHostEnvironment environment) : this(environment.ContentRootPath, environment.WebRootPath) { }

    public NopFileProvider(string contentRootPath, string webRootPath = null)
    {
        ContentRootPath = contentRootPath;
        WebRootPath = webRootPath ?? Path.Combine(contentRootPath, "wwwroot");
    }

    public string ContentRootPath { get; }
    public string WebRootPath { get; }

    public string MapPath(string path)
    {
        path = (path ?? string.Empty).TrimStart('~').TrimStart('/', '\\');
        return Path.Combine(ContentRootPath, path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar));
    }

    public bool FileExists(string filePath) => File.Exists(filePath);
    public bool DirectoryExists(string path) => Directory.Exists(path);
    public void CreateDirectory(string path) => Directory.CreateDirectory(path);
    public string Combine(params string[] paths) => Path.Combine(paths);
    public string ReadAllText(string path, System.Text.Encoding encoding) => File.ReadAllText(path, encoding);
    public Task<string> ReadAllTextAsync(string path, System.Text.Encoding encoding) => File.ReadAllTextAsync(path, encoding);
    public Task<byte[]> ReadAllBytesAsync(string filePath) => File.Exists(filePath) ? File.ReadAllBytesAsync(filePath) : Task.FromResult(Array.Empty<byte>());
    public Task WriteAllBytesAsync(string filePath, byte[] bytes) => File.WriteAllBytesAsync(filePath, bytes);

    public void DeleteFile(string filePath)
    {
        if (File.Exists(filePath))
            File.Delete(filePath);
    }
}
