using System.Threading.Tasks;

namespace IxvoLio.Abp.Aspose.Core;

/// <summary>
/// Aspose证书管理
/// </summary>
public interface IAsposeLicenseManage
{
    /// <summary>
    /// 设置证书
    /// </summary>
    /// <returns></returns>
    Task SetLicenseAsync();
}
