namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 文件管理器当前操作的类型
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// 解包中
        /// </summary>
        Unpack,
        /// <summary>
        ///  打包中
        /// </summary>
        Pack
    }
}
