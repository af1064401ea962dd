using Volo.Abp.Modularity;

namespace IxvoLio.Abp.Common;

/// <summary>
/// 公共模块
/// </summary>
public class AbpCommonModule : AbpModule
{
}
