using System;
using System.Collections.Generic;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder3
{
    /// <summary>
    /// 程序级别的事件
    /// </summary>
    public static class UpbEvents
    {
        /// <summary>
        /// 在获取插件列表时发生，订阅者将自己的插件按类别添加到列表中
        /// </summary>
        public static event EventHandler<FetchAddinListEventArgs> FetchAddinList;

        /// <summary>
        /// 引发 <seealso cref="FetchAddinList"/> 事件，返回按类别名称分组的插件
        /// </summary>
        public static Dictionary<string, IEnumerable<IBasicInfo>> OnFetchAddinList()
        {
            var e = new FetchAddinListEventArgs();
            // With no subscribers the result is an empty dictionary, never null.
            if (FetchAddinList != null)
                FetchAddinList(null, e);
            // Keys are category names, so each name can be registered only once per call.
            return e.RegistedAddin;
        }
    }

    public class FetchAddinListEventArgs : EventArgs
    {
        public FetchAddinListEventArgs()
        {
            // A fresh dictionary per raise, so each call collects the add-ins anew.
            RegistedAddin = new Dictionary<string, IEnumerable<IBasicInfo>>();
        }

        /// <summary>
        /// 按类别名称保存的插件列表
        /// </summary>
        public Dictionary<string, IEnumerable<IBasicInfo>> RegistedAddin { get; private set; }
    }
}
