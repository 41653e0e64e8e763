using System;
using System.IO;
using FSLib.Threading;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 文件处理器的主体。
    /// </summary>
    public interface IFileHandler : IBasicInfo
    {
        /// <summary>
        /// 文件的默认打包扩展名。
        /// </summary>
        string DefaultExtension { get; }
        /// <summary>
        /// 获取导致操作失败的异常
        /// </summary>
        Exception Exception { get; }
        /// <summary>
        /// 当前正在进行的操作
        /// </summary>
        OperationType Operation { get; }
        /// <summary>
        /// 是否支持打包
        /// </summary>
        bool SupportPack { get; }
        /// <summary>
        /// 是否支持解包
        /// </summary>
        bool SupportUnpack { get; }
        /// <summary>
        /// 指定操作的目的目录。
        /// </summary>
        string TargetPath { get; set; }
        /// <summary>
        /// 用于验证文件格式是否合法。
        /// </summary>
        /// <param name="stream">数据流</param>
        /// <returns>如果属于本文件类型，返回true，否则false。</returns>
        bool VerifyFilePath(Stream stream);
        /// <summary>
        /// 当连接到文件处理器时发生的操作。
        /// </summary>
        void OnConnect();
        /// <summary>
        /// 当从文件处理器断开时发生的操作。
        /// </summary>
        void OnDisconnect();
        /// <summary>
        /// 读取一个包文件
        /// </summary>
        /// <param name="path">需要读取的文件路径</param>
        /// <param name="stream">数据流</param>
        void LoadPackage(string path, Stream stream);
        /// <summary>
        /// 关闭当前的包
        /// </summary>
        void ClosePackage();
        /// <summary>
        /// 创建一个包文件。
        /// </summary>
        /// <param name="path">包的路径。</param>
        /// <param name="stream">流，其中包含了包文件的原始信息。</param>
        void CreatePackage(string path, Stream stream, IPackage package);
        /// <summary>
        /// 操作开始时发生。
        /// </summary>
        event EventHandler OperationStart;
        /// <summary>
        /// 进度变化时发生。
        /// </summary>
        event EventHandler<RunworkEventArgs> OperationProgressChanged;
        /// <summary>
        /// 操作结束时发生。
        /// </summary>
        event EventHandler OperationFinished;
        /// <summary>
        /// 发生错误时发生。
        /// </summary>
        event EventHandler Error;
        #region data operation
        /// <summary>
        /// 解包开始时发生。
        /// </summary>
        event EventHandler<DataEventArgs> DataLoad;
        /// <summary>
        /// 解包完成时发生
        /// </summary>
        event EventHandler<DataEventArgs> DataLoaded;
        /// <summary>
        /// 打包开始时发生
        /// </summary>
        event EventHandler<DataEventArgs> DataWrite;
        /// <summary>
        /// 打包完成时发生
        /// </summary>
        event EventHandler<DataEventArgs> DataWrited;
        #endregion

        #region pack handling
        /// <summary>
        /// Raised around opening a package; only one of PackageOpened or PackageOpenFailed is
        /// expected to follow each PackageOpen.
        /// </summary>
        event EventHandler<PackageOperationEventArgs> PackageOpen;
        /// <summary>
        /// Raised once LoadPackage has read the package successfully.
        /// </summary>
        event EventHandler<PackageOperationEventArgs> PackageOpened;
        /// <summary>
        /// Raised when LoadPackage fails; the Exception property then holds the cause.
        /// </summary>
        event EventHandler<PackageOperationEventArgs> PackageOpenFailed;
        /// <summary>
        /// Raised when CreatePackage fails; PackageCreateEnd is not expected to follow a failed
        /// build.
        /// </summary>
        event EventHandler<PackageOperationEventArgs> PackageCreateFailed;
        /// <summary>
        /// Raised before CreatePackage begins writing the package.
        /// </summary>
        event EventHandler<PackageOperationEventArgs> PackageCreateBegin;
        /// <summary>
        /// Raised after CreatePackage has finished writing the package.
        /// </summary>
        event EventHandler<PackageOperationEventArgs> PackageCreateEnd;
        #endregion
    }

    /// <summary>
    /// 文件载入器
    /// </summary>
    public interface IFileLoader : IBasicInfo, IComparable<IFileLoader>
    {
        /// <summary>
        /// 文件内容返回类型。
        /// </summary>
        Type ReturnType { get; }
        /// <summary>
        /// 文件类型过滤器
        /// </summary>
        string[] FileTypeFilter { get; }
        /// <summary>
        /// 从指定的文件流载入并创建指定类型的返回值。
        /// </summary>
        /// <param name="context">一个<see cref="LoaderContext"/>类的实例。</param>
        /// <returns>返回一个与<see cref="ReturnType"/>属性相符合的类型，或得到一个异常，或者返回null。</returns>
        object LoadFileContent(LoaderContext context);

        /// <summary>
        /// 返回该文件加载器的优先级。数字越大，优先级越低。
        /// </summary>
        int Priporty { get; }

        /// <summary>
        /// When true, loaders after this one in priority order are not tried for the same file.
        /// </summary>
        bool SkipNext { get; }
    }
}
