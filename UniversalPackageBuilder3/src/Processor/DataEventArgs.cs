using System;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 数据事件参数
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        /// <summary>
        /// 获取数据来源的包容器
        /// </summary>
        public IPackage Package { get; set; }
        /// <summary>
        /// 获取当前数据关联的数据条目
        /// </summary>
        public IPackageEntry Entry { get; set; }
        /// <summary>
        /// 获取数据来源路径。该路径可能是压缩包文件路径，也可能是包内路径。参考 <seealso cref="IPackage"/>
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 获取或设置要处理的数据。在事件被采纳后（采纳是指不响应该事件）可被修改，
        /// 否则该值将不被采用
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// 获取或设置一个值表示操作被取消
        /// </summary>
        public bool IsCanceled { get; set; }
        /// <summary>
        /// FilePath is not set here and stays null. IsCanceled starts false until a handler or the
        /// caller sets it.
        /// </summary>
        public DataEventArgs(IPackage package, IPackageEntry entry, byte[] data)
        {
            this.Package = package;
            this.Entry = entry;
            this.Data = data;
        }
    }
}
