/*
 * Defines one node of a package tree. A node links to its Package, its Parent and its SubList
 * children, and carries metadata such as FileName, Size, DataOffset and IsDirectory. It also holds
 * in-memory content in FileData and Data. Change tracking uses NodeStatus, whose four values are
 * Original, New, Modified and Deleted. Status can only be read here, so it moves through methods
 * such as ReplaceWith, MarkRemove, MarkAsOrginal, AcceptChanges and Restore. Entries implement
 * IComparable and IEquatable, so they can be sorted and matched against each other.
 */
using System;
using System.Collections.Generic;
using FSLib.Threading;

namespace UniversalPackageBuilder3.Processor
{
    public enum NodeStatus
    {
        Original,       // 原始。
        New,            // 新增
        Modified,       // 被修改。
        Deleted,        // 被删除
    }

    public interface IPackageEntry : IComparable<IPackageEntry>, IEquatable<IPackageEntry>
    {
        /// <summary>
        /// 节点被添加。
        /// </summary>
        event EventHandler<NodeEventArgs> NodeAdded;
        /// <summary>
        /// 节点被移除。
        /// </summary>
        event EventHandler<NodeEventArgs> NodeRemoved;
        /// <summary>
        /// 节点被替换。
        /// </summary>
        event EventHandler<NodeEventArgs> NodeReplaced;


        /// <summary>
        /// 节点被删除。
        /// </summary>
        event EventHandler Removed;
        /// <summary>
        /// StatusChanged is a plain EventHandler, so a listener has to read Status itself.
        /// </summary>
        event EventHandler StatusChanged;

        /// <summary>
        /// 获取或设置游离数据所在的包。
        /// </summary>
        IPackage Package { get; set; }
        /// <summary>
        /// 获取或设置游离数据所属的封包内节点的父节点。
        /// </summary>
        IPackageEntry Parent { get; set; }
        HashSet<object> Data { get; set; }
        byte[] FileData { get; set; }
        /// <summary>
        /// 获取该包内的文件。
        /// </summary>
        /// <param name="name">文件名。</param>
        IPackageEntry this[string name] { get; }

        /// <summary>
        /// One overload takes the path already split into segments, and the other takes a single
        /// path string.
        /// </summary>
        IPackageEntry FindNode(params string[] nodePathList);
        IPackageEntry FindNode(string nodePath);

        IPackageEntry CreateEntry();

        void Restore();

        event EventHandler Changed;
        /// <summary>
        /// Both paths are read-only here, unlike ReplacedFilePath, which can be set.
        /// </summary>
        string LocalFilePath { get; }
        string CurrentFilePath { get; }

        /// <summary>
        /// 获取或设置文件名。
        /// </summary>
        string FileName { get; set; }
        string DirectoryName { get; set; }
        string Extension { get; }
        /// <summary>
        /// 获取或设置在包中的文件大小。
        /// </summary>
        /// <remarks>该大小不含数据校验段的大小。</remarks>
        long Size { get; set; }
        /// <summary>
        /// This is an offset for each entry, separate from IPackage.DataOffset.
        /// </summary>
        long DataOffset { get; set; }
        bool IsDirectory { get; set; }
        IEnumerable<IPackageEntry> SubList { get; }

        void AddEntry(IPackageEntry entry);
        string FullPath { get; }
        /// <summary>
        /// 替换文件，获取或设置文件路径。
        /// </summary>
        string ReplacedFilePath { get; set; }
        void RemoveEntry(IPackageEntry entry);
        /// <summary>
        /// Remove takes no argument and acts on this entry, while RemoveEntry removes a given
        /// child.
        /// </summary>
        void Remove();
        /// <summary>
        /// deleteBeforeReplace is a plain flag passed along with the path of the replacement file.
        /// </summary>
        void ReplaceWith(string path, bool deleteBeforeReplace);
        NodeStatus Status { get; }
        void MarkAsOrginal();

        void MarkRemove();

        void AcceptChanges();
    }
}
