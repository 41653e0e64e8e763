/*
 * Keeps a registry of file loaders keyed by extension and runs them as a chain to turn a file path
 * into a content object. Register files each loader under every extension in its filter, or under
 * the empty key if it has none. LoadContent runs the loaders for the path's extension first, then
 * the empty-key loaders, all under one lock. Every attempt goes through one LoaderContext, so a
 * later loader can see and replace the object an earlier one produced. The chain stops early only
 * when a loader returns a result and asks to skip the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.FishLib;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 文件加载器管理器
    /// </summary>
    public static class FileLoaderManager
    {
        /// <summary>
        /// 线程安全锁
        /// </summary>
        private static readonly Object _lockObject = new object();

        /// <summary>
        /// 获取加载器字典
        /// </summary>
        public static Dictionary<string, SortedList<IFileLoader, Object>> LoaderMap { get; private set; }
        /// <summary>
        /// 获取全部文件加载器列表
        /// </summary>
        public static List<IFileLoader> AllFileLoaders { get; private set; }

        /// <summary>
        /// Keys ignore case, so a loader registered for "ZIP" also serves "a.zip". The add-in list
        /// callback receives a deferred Cast over the live list, so loaders registered later still
        /// show under the 文件加载器 category when it is enumerated.
        /// </summary>
        static FileLoaderManager()
        {
            LoaderMap = new Dictionary<string, SortedList<IFileLoader, object>>(
                StringComparer.OrdinalIgnoreCase);
            AllFileLoaders = new List<IFileLoader>();
            UpbEvents.FetchAddinList += (s, e) =>
                e.RegistedAddin.Add("文件加载器", AllFileLoaders.Cast<IBasicInfo>());
        }

        /// <summary>
        /// 注册一个文件加载器
        /// </summary>
        /// <param name="loader">要注册的文件加载器</param>
        public static void Register(IFileLoader loader)
        {
            // A loader with no filter goes under the empty key and is tried for every file, after
            // the extension-specific loaders. It is listed once its map inserts have succeeded.
            var extensions = loader.FileTypeFilter;
            // Each extension's list is a SortedList keyed by the loader itself, so loaders run in
            // the order its comparer gives them. Adding a loader that compares equal to one
            // already in that list throws ArgumentException.
            if (extensions.IsEmpty())
            {
                LoaderMap.GetValue("", (_) => new SortedList<IFileLoader, object>())
                    .Add(loader, null);
            }
            else
            {
                extensions.ForEach(s =>
                    LoaderMap.GetValue(s, (_) => new SortedList<IFileLoader, object>())
                        .Add(loader, null));
            }
            AllFileLoaders.Add(loader);
        }

        /// <summary>
        /// 加载指定路径的文件内容
        /// </summary>
        /// <param name="path">文件目录</param>
        /// <returns>文件的内容对象</returns>
        public static object LoadContent(string path)
        {
            var context = new LoaderContext(path);
            lock (_lockObject)
            {
                // Extension-specific loaders run first; if none of them ends the chain, the
                // empty-key loaders run on the same context and see whatever the first group
                // produced.
                var loaders = LoaderMap.GetValue(IOUtility.GetExtensionWithoutDot(path));
                if (loaders != null)
                {
                    foreach (var loader in loaders.Keys)
                    {
                        // Execute returns true only when the loader produced a non-null result and
                        // its SkipNext is set; otherwise the loop moves to the next loader.
                        if (context.Execute(loader))
                            return context.CurrentObject;
                    }
                }

                loaders = LoaderMap.GetValue("");
                if (loaders != null)
                {
                    foreach (var loader in loaders.Keys)
                    {
                        if (context.Execute(loader))
                            return context.CurrentObject;
                    }
                }
            }
            // Reached when no loader ended the chain. The result is the last non-null object any
            // loader returned, or null if none did. E.g. if A returns X without SkipNext and B
            // then returns null, X is returned.
            return context.CurrentObject;
        }

        /// <summary>
        /// Runs the same chain as LoadContent and casts the result to T: an object of another type
        /// throws InvalidCastException, and a null result throws NullReferenceException when T is a
        /// value type.
        /// </summary>
        public static T LoadContent<T>(string path)
        {
            var context = new LoaderContext(path);
            lock (_lockObject)
            {
                var loaders = LoaderMap.GetValue(IOUtility.GetExtensionWithoutDot(path));
                if (loaders != null)
                {
                    foreach (var loader in loaders.Keys)
                    {
                        if (context.Execute(loader))
                            return (T)context.CurrentObject;
                    }
                }

                loaders = LoaderMap.GetValue("");
                if (loaders != null)
                {
                    foreach (var loader in loaders.Keys)
                    {
                        if (context.Execute(loader))
                            return (T)context.CurrentObject;
                    }
                }
            }
            return (T)context.CurrentObject;
        }
    }
}
