/*
 * Lets derived license managers open the Aspose license through the injected virtual file
 * provider, always at the fixed path /Aspose/Aspose.Total.lic.
 */
using System.IO;
using Volo.Abp.VirtualFileSystem;

namespace IxvoLio.Abp.Aspose.Core;

/// <summary>
/// Aspose证书管理基类：从虚拟文件系统读取证书
/// </summary>
public abstract class AsposeLicenseManageBase
{
    private readonly IVirtualFileProvider _virtualFileProvider;

    protected AsposeLicenseManageBase(IVirtualFileProvider virtualFileProvider)
    {
        _virtualFileProvider = virtualFileProvider;
    }

    /// <summary>
    /// 获取证书文件，不存在时返回null
    /// </summary>
    /// <returns></returns>
    protected Stream GetLicenseAsync()
    {
        var file = _virtualFileProvider.GetFileInfo("/Aspose/Aspose.Total.lic");
        // A missing file gives null rather than an exception, and the caller owns the returned
        // stream and must dispose it.
        return file.Exists ? file.CreateReadStream() : null;
    }
}
