/*
 * Writes timestamped messages to one plugin log file, and can clear it, report its path or read it
 * back. All instances share a static path and a static semaphore, so appends, clears and reads run
 * one at a time within the process. The path is built on first use from PluginLog.SystemName and
 * the nopCommerce file provider, then kept for the life of the process. Messages are written only
 * when the instance was created with showDebugInfo set, and the log, clear and read methods
 * swallow errors instead of throwing.
 */
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Misc.CMSManager.Logger;

public class AllaVex
{
    /// <summary>
    /// Static, so every instance, whatever its debug flag, waits on the same lock; an initial and
    /// maximum count of 1 lets only one caller in at a time.
    /// </summary>
    private static readonly SemaphoreSlim _fileLock = new(1, 1);

    /// <summary>
    /// Log file size limit (10 MB)
    /// </summary>
    private const long _maxLogFileSizeBytes = 10 * 1024 * 1024;

    private readonly bool _showDebugInfo;

    /// <summary>
    /// Null until the first ResolveLogFilePath call, then reused for every later call.
    /// </summary>
    private static string _logFilePath;

    public AllaVex(bool showDebugInfo = false)
    {
        _showDebugInfo = showDebugInfo;
    }

    private static string ResolveLogFilePath()
    {
        if (_logFilePath == null)
        {
            // Replace removes every "ZENDATRA." occurrence so the prefix is not doubled in the
            // folder below; e.g. "ZENDATRA.CMS" gives ~/Plugins/ZENDATRA.CMS/..., and an empty
            // result falls back to "AllaVex".
            var safePluginFolderName = PluginLog.SystemName.Replace("ZENDATRA.", "");
            if (safePluginFolderName.Length == 0)
                safePluginFolderName = "AllaVex";
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            _logFilePath = fileProvider.MapPath($"~/Plugins/ZENDATRA.{safePluginFolderName}/UserFiles/LogFiles/LogFile.txt");
        }

        return _logFilePath;
    }

    public async Task LogMessageAsync(string message)
    {
        try
        {
            // Returns before building the timestamp or taking the lock, so disabled logging does
            // no file work.
            if (!_showDebugInfo)
                return;

            message = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {Environment.NewLine}{message}";

            await _fileLock.WaitAsync();
            try
            {
                var fi = new FileInfo(ResolveLogFilePath());
                // A file over 10 MB is deleted rather than trimmed, so earlier entries are lost
                // and the next append starts a new file; the size is checked before writing, so
                // one message can push it past the limit.
                if (fi.Exists && fi.Length > _maxLogFileSizeBytes)
                    fi.Delete();

                await using var fs = new FileStream(fi.FullName, FileMode.Append, FileAccess.Write, FileShare.Read);
                await using var sw = new StreamWriter(fs);
                await sw.WriteLineAsync(message);
            }
            finally
            {
                // Released in finally so a failed write cannot leave the lock held and block every
                // later log, clear or read.
                _fileLock.Release();
            }
        }
        catch
        {
            // do not rethrow
        }
    }

    public void ClearLogFile()
    {
        _fileLock.Wait();
        try
        {
            var fi = new FileInfo(ResolveLogFilePath());
            if (fi.Exists)
                fi.Delete();
        }
        catch
        {
            // do not rethrow
        }
        finally
        {
            _fileLock.Release();
        }
    }

    public string GetLogFilePath()
    {
        return ResolveLogFilePath();
    }

    public async Task<byte[]> ReadAllBytesAsync()
    {
        await _fileLock.WaitAsync();
        try
        {
            var path = ResolveLogFilePath();
            // Returns null both for a missing file and, through the catch, for a failed read, so
            // callers cannot tell the two apart.
            if (!File.Exists(path))
                return null;

            return await File.ReadAllBytesAsync(path);
        }
        catch
        {
            return null;
        }
        finally
        {
            _fileLock.Release();
        }
    }
}
