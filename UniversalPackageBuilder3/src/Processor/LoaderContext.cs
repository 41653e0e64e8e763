/*
 * Carries one file load through a chain of loaders. It holds the path, the loader last run and the
 * latest accepted result, which each loader can read through the context it receives. Execute runs
 * one loader and tells the caller whether to stop.
 */
using System;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 文件加载器上下文
    /// </summary>
    public class LoaderContext
    {

        #region 公共属性

        /// <summary>
        /// 获取文件路径
        /// </summary>
        public string FilePath { get; private set; }
        
        /// <summary>
        /// 获取加载器的最后一次加载目标对象
        /// </summary>
        public IFileLoader LastFileLoader { get; private set; }

        /// <summary>
        /// 在加载器链中获取上一次加载的内容
        /// </summary>
        public Object CurrentObject { get; private set; }

        #endregion

        #region 内部方法
        
        /// <summary>
        /// 执行一次加载
        /// </summary>
        /// <param name="loader">选定的加载器</param>
        internal bool Execute(IFileLoader loader)
        {
            // LastFileLoader is set before the call, so it names this loader even if
            // LoadFileContent throws or returns null.
            LastFileLoader = loader;
            var result = loader.LoadFileContent(this);
            // A null result leaves the previous CurrentObject in place for the next loader.
            if (result != null)
            {
                CurrentObject = result;
                if (loader.SkipNext)
                    return true;
            }
            return false;
        }

        internal bool Execute(IFileLoader loader, Type preferType)
        {
            // A loader declaring a different ReturnType is skipped without running, while a null
            // ReturnType accepts any type. A result is kept only if it is an instance of
            // preferType, which null never is.
            if (loader.ReturnType != null && loader.ReturnType != preferType)
                return false;

            LastFileLoader = loader;
            var result = loader.LoadFileContent(this);
            if (preferType.IsInstanceOfType(result))
            {
                CurrentObject = result;
                if (loader.SkipNext)
                    return true;
            }
            return false;
        }

        #endregion

        #region 构造函数

        public LoaderContext(string filePath)
        {
            this.FilePath = filePath;
        }

        #endregion
    }
}
