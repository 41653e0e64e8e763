/*
 * Shared base for handlers and loaders. It gives the last operation's exception, plus a version
 * and author read from the file-version resource of the assembly that defines the runtime type.
 */
using System;
using System.Drawing;
using System.Diagnostics;

namespace UniversalPackageBuilder3.Processor
{
    public abstract class BasicInfo
    {
        /// <summary>
        /// 获取最后一次操作的异常记录
        /// </summary>
        public virtual Exception Exception { get; protected set; }

        #region IBasicInfo Members

        /// <summary>
        /// 获取处理器版本
        /// </summary>
        public virtual string Version
        {
            get
            {
                // GetType() picks the subclass's own assembly, so a handler in a plug-in DLL
                // reports that DLL's FileVersion and CompanyName.
                return FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location).FileVersion;
            }
        }

        /// <summary>
        /// 获取处理器的作者名
        /// </summary>
        public virtual string Author
        {
            get
            {
                return FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location).CompanyName;
            }
        }
        public virtual Image Icon
        {
            get { return null; }
        }

        #endregion
    }
}
