// Stand-in for Volo.Abp.VirtualFileSystem, which no registry here serves: only what src/ calls.
// The virtual file system is the application's base folder, served through a physical file provider.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Volo.Abp.Modularity;

namespace Volo.Abp.VirtualFileSystem;

/// <summary>
/// 虚拟文件提供者
/// </summary>
public interface IVirtualFileProvider : IFileProvider
{
}

/// <summary>
/// 以应用程序根目录为虚拟文件系统
/// </summary>
public class VirtualFileProvider : PhysicalFileProvider, IVirtualFileProvider
{
    public VirtualFileProvider(string root) : base(root)
    {
    }
}

/// <summary>
/// 虚拟文件系统模块
/// </summary>
public class AbpVirtualFileSystemModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<IVirtualFileProvider>(new VirtualFileProvider(AppContext.BaseDirectory));
    }
}
