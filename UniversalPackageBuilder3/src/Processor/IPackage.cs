/*
 * Declares the root of an in-memory package tree. It holds IPackageEntry children, file and folder
 * counts, header and data offsets into the source file, and the IFileHandler that packs it. Edits
 * such as AddEntry, AddFile, AddDirectory, RemoveEntry and MarkRemove sit beside MarkAsOrginal,
 * AcceptChanges and Restore, which work with the per-entry NodeStatus. The NodeAdded, NodeRemoved
 * and NodeReplaced events use the same NodeEventArgs type as IPackageEntry's node events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FSLib.Threading;

namespace UniversalPackageBuilder3.Processor
{
    public interface IPackage
    {
        /// <summary>
        /// There are two overloads: one names the parent the child goes under, and the other takes
        /// only the entry.
        /// </summary>
        void AddEntry(IPackageEntry parent, IPackageEntry child);
        void AddEntry(IPackageEntry entry);
        /// <summary>
        /// 获取或设置包的路径。
        /// </summary>
        string Path { get; set; }
        /// <summary>
        /// 获取或设置包内文件数量。
        /// </summary>
        int FileCount { get; set; }
        /// <summary>
        /// 获取或设置包内文件夹数量。
        /// </summary>
        int DirectoryCount { get; set; }
        /// <summary>
        /// 获取包内文件项。
        /// </summary>
        /// <param name="name">文件名。</param>
        /// <remarks>获取包内的文件，如果不存在，则返回null。如果文件在文件夹内，请使用\分隔路径</remarks>
        IPackageEntry this[string name] { get; }
        /// <summary>
        /// 包在原文件中的文件头起始位置。
        /// </summary>
        /// <remarks>注：包的实现上不应对该属性实施数据校验</remarks>
        long HeaderOffset { get; set; }
        /// <summary>
        /// 包在原文件中的数据起始位置。
        /// </summary>
        /// <remarks>注：包的实现上不应对该属性实施数据校验</remarks>
        long DataOffset { get; set; }
        /// <summary>
        /// 存储了文件信息的对象。
        /// </summary>
        HashSet<object> Data { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        IEnumerable<IPackageEntry> SubList { get; }
        /// <summary>
        /// 打包包的处理器。
        /// </summary>
        IFileHandler Handler { get; set; }
        /// <summary>
        /// 临时文件存放目录
        /// </summary>
        string TempRoot { get; set; }
        /// <summary>
        /// 获取一个条目在物理磁盘上的地址
        /// </summary>
        /// <param name="entry">要获取地址的条目</param>
        string GetFullPhysicsPath(IPackageEntry entry);
        /// <summary>
        /// 获取文件名
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// GetNodeByPath and SelectPath both map a path string to an entry, and the indexer remark
        /// says folder levels are separated with \.
        /// </summary>
        IPackageEntry GetNodeByPath(string path);
        IPackageEntry CreateEntry();
        void RemoveEntry(IPackageEntry entry);
        /// <summary>
        /// MarkRemove sits alongside RemoveEntry, and IPackageEntry offers the same pair.
        /// </summary>
        void MarkRemove(IPackageEntry entry);

        IPackageEntry SelectPath(string path);
        void MarkAsOrginal();
        /// <summary>
        /// overwriteCallback takes no arguments, so it receives no information about which file is
        /// being overwritten.
        /// </summary>
        bool AddFile(IPackageEntry entry, string path, Func<bool> overwriteCallback);
        /// <summary>
        /// overwriteCallback gets two strings, deleteCallback gets one string and returns a bool,
        /// and progressReporter gets two ints and a string.
        /// </summary>
        void AddDirectory(IPackageEntry entry, string path, bool includeSelf, 
            Func<string, string, bool> overwriteCallback, bool deletePreviousFile, 
            Func<string, bool> deleteCallback, Action<int, int, string> progressReporter);
        bool Initialized { get; }

        /// <summary>
        /// AcceptChanges and Restore are the package-level counterparts of the methods with the
        /// same names on IPackageEntry.
        /// </summary>
        void AcceptChanges();
        void Restore();

        event EventHandler<NodeEventArgs> NodeAdded;
        event EventHandler<NodeEventArgs> NodeRemoved;
        event EventHandler<NodeEventArgs> NodeReplaced;
    }
}
