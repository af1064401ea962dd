using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;

namespace IxvoLio.Abp.Aspose.Core;

/// <summary>
/// Aspose 核心模块
/// </summary>
[DependsOn(typeof(AbpVirtualFileSystemModule))]
public class AsposeCoreModule : AbpModule
{
}
