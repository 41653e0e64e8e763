/*
 * Plugin contract: Connect and Disconnect each receive the IFileHandler being attached or
 * detached.
 */
namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 创建可自动封装并处理封包的程序的插件的接口
    /// </summary>
    public interface IPlugin : IBasicInfo
    {
        void Connect(IFileHandler fileHandler);
        void Disconnect(IFileHandler fileHandler);
    }
}
