using System;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 文件加载器基类
    /// </summary>
    public abstract class LoaderBase : BasicInfo, IFileLoader
    {
        #region IFileLoader Members

        /// <summary>
        /// 进行文件加载
        /// </summary>
        /// <param name="context">传入文件加载器的上下文信息</param>
        /// <returns>返回一个经过加载的对象</returns>
        public abstract object LoadFileContent(LoaderContext context);

        /// <summary>
        /// 获取名称
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// 获取说明
        /// </summary>
        public string Description { get; protected set; }

        /// <summary>
        /// 返回处理器类型
        /// </summary>
        public Type ReturnType { get; protected set; }

        /// <summary>
        /// 可处理的文件类型
        /// </summary>
        public string[] FileTypeFilter { get; protected set; }

        /// <summary>
        /// 获取优先级次序。数值越大优先级越高。
        /// 优先级顺序相同的处理器，按名称排序，由前到后执行
        /// </summary>
        public virtual int Priporty
        {
            // Default priority for loaders that do not override it.
            get { return 50; }
        }

        /// <summary>
        /// 在当前文件加载器执行后，跳过后续的文件加载器。
        /// 但只在该加载器执行成功时，后续跳过才会生效
        /// </summary>
        public virtual bool SkipNext
        {
            // By default the chain continues after this loader, even when it succeeds.
            get { return false; }
        }

        #endregion

        #region IComparable<IFileLoader> Members

        /// <summary>
        /// 比较两个文件加载器
        /// </summary>
        /// <returns>0表示等于，-1 -> this小于other， 1->this大于other</returns>
        public int CompareTo(IFileLoader other)
        {
            if (other == null) return 1;
            // The priority difference sets the order: 80 against 50 gives 30, so the 80 loader
            // sorts after the 50 one.
            if (other.Priporty != this.Priporty) return this.Priporty - other.Priporty;
            // Ties are broken by a culture-sensitive name comparison. Equal priority and name
            // compare as 0, which SortedList treats as a duplicate key.
            return string.Compare(this.Name, other.Name);
        }

        #endregion
    }
}
