/*
 * Models one node of a package's file tree, either a file or a folder, and tracks how its content
 * on disk differs from the original through a status such as New, Deleted, Modified or Original.
 * Each folder keeps its children in two places: a sorted dictionary that orders them folders-first
 * and then by name, and a case-insensitive name lookup that also rejects duplicates. When a child
 * is added, its parent subscribes to the child's StatusChanged and Changed events. A status change
 * in a leaf therefore makes its parent recompute its own status, and each ancestor whose status
 * changes passes it further up. Physical paths come from the owning Package, so Package must be
 * set before paths, status or file operations are used.
 */
using System;
using System.Collections.Generic;
using System.FishLib;
using System.IO;
using System.Linq;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// 通用条目
    /// </summary>
    internal class PackageEntry : IPackageEntry, IComparable<IPackageEntry>, IEquatable<IPackageEntry>
    {
        #region Static Members

        /// <summary>
        /// One lock is shared by every entry, so adds and removes anywhere in any tree run one at a
        /// time.
        /// </summary>
        private static readonly object LockObject = new object();

        #endregion Static Members

        #region Fields

        /// <summary>
        /// _fullPath caches DirectoryName + "\" + FileName and is cleared whenever either part
        /// changes.
        /// </summary>
        private string
                _fullPath, _replacedFilePath, _fileName, _directoryName;

        /// <summary>
        /// Filled on the first read of LocalFilePath and kept afterwards.
        /// </summary>
        private string _localFilePath;

        /// <summary>
        /// The _entry dic
        /// 子条目字典，用于检索子条目以及检查文件冲突
        /// </summary>
        private readonly Dictionary<string, IPackageEntry> _entryDic = new Dictionary<string, IPackageEntry>(StringComparer.OrdinalIgnoreCase); //子节点文件名查找表, 还能查重.

        /// <summary>
        /// 存储当前文件夹中的子条目，已自动按文件名排序
        /// </summary>
        private SortedDictionary<IPackageEntry, object> _list;

        #endregion Fields

        /// <summary>
        /// 获取一个名称对应的子对象
        /// </summary>
        /// <param name="name">文件名字</param>
        /// <returns>找到的节点 如果没找到就返回null</returns>
        public IPackageEntry this[string name]
        {
            get
            {
                // Lookup is by a direct child's file name, ignoring case; use FindNode to walk a
                // path of several names.
                if (name == null)
                    throw new ArgumentNullException("name");
                return _entryDic.GetValue(name);
            }
        }

        public IPackageEntry CreateEntry()
        {
            return new PackageEntry();
        }

        public void Restore()
        {
            // Restore drops any replacement and removal mark. It then either removes this entry
            // when its physical path is gone, or recomputes status from what is on disk.
            _replacedFilePath = null;
            _markRemoved = false;

            if (IsDirectory)
            {
                if (!Directory.Exists(LocalFilePath))
                {
                    Remove();
                    return;
                }
                // Children are copied to an array first because a child's Restore can remove it
                // from _list during the loop.
                _list.Keys.ToArray().ForEach(s => s.Restore());
                RefreshNodeStatus();
            }
            else
            {
                if (!File.Exists(LocalFilePath))
                {
                    Remove();
                    return;
                }
                RefreshNodeStatus();
            }
        }

        #region Implementation of INode

        /// <summary>
        /// 获取对该节点父节点的引用
        /// </summary>
        public IPackageEntry Parent { get; set; }

        /// <summary>
        /// 获取一个对所隶属封包节点的引用
        /// </summary>
        public IPackage Package { get; set; }

        /// <summary>
        /// 获取文件的完整相对路径
        /// </summary>
        public string FullPath
        {
            get
            {
                // Root-level entries have no directory and return the bare file name without
                // caching it.
                if (DirectoryName.IsNullOrEmpty())
                    return FileName;
                if (_fullPath.IsNullOrEmpty())
                    _fullPath = this.DirectoryName + "\\" + this.FileName;
                return _fullPath;
            }
        }

        public string ReplacedFilePath
        {
            get { return _replacedFilePath; }
            set
            {
                // Setting the same path again, ignoring case, raises no events. A new replacement
                // clears the removal mark, recomputes status (Modified when the file exists on
                // disk) and raises Changed.
                if (String.Equals(value, _replacedFilePath, StringComparison.OrdinalIgnoreCase))
                    return;
                _replacedFilePath = value;
                _markRemoved = false;
                RefreshNodeStatus();
                OnChanged();
            }
        }

        /// <summary>
        /// 获取或设置节点索引,仅当节点属于打开封包时有效
        /// </summary>
        public virtual int Index { get; set; }

        #endregion

        #region Implementation of IPackageEntry

        /// <summary>
        /// 获取或设置本节点的文件名称
        /// </summary>
        public virtual string FileName
        {
            get { return _fileName; }
            set
            {
                if (String.Equals(_fileName, value))
                    return;
                _fullPath = null;
                _fileName = value;
                // A name containing backslashes is split: "data\img\a.png" stores "a.png" as the
                // file name and "data\img" as DirectoryName, while a plain name sets DirectoryName
                // to empty.
                var slashIndex = value.LastIndexOf(@"\");
                if (slashIndex != -1)
                {
                    DirectoryName = value.Substring(0, slashIndex);
                    _fileName = value.Substring(slashIndex + 1);
                }
                else
                {
                    DirectoryName = String.Empty;
                }
            }
        }

        /// <summary>
        /// 获取或设置本节点的所属目录（父目录的文件名含路径）
        /// </summary>
        public virtual string DirectoryName
        {
            // Never returns null, so callers can concatenate or compare it directly.
            get { return _directoryName ?? ""; }
            set
            {
                if (String.Equals(_directoryName, value))
                    return;
                _fullPath = null;
                _directoryName = value;
            }
        }

        /// <summary>
        /// 获取或设置本节点大小
        /// </summary>
        public virtual long Size { get; set; }

        /// <summary>
        /// 获取或设置本节点的数据偏移
        /// </summary>
        public virtual long DataOffset { get; set; }

        /// <summary>
        /// 获取或设置本节点是否是文件夹
        /// </summary>
        public virtual bool IsDirectory
        {
            // An entry counts as a folder when it has children, even if the flag was never set.
            get { return List.Count > 0 || _isDirectory; }
            set { _isDirectory = value; }
        }

        /// <summary>
        /// 获取或设置本节点携带的额外数据
        /// </summary>
        public virtual HashSet<object> Data { get; set; }

        public virtual byte[] FileData { get; set; }

        private bool _isDirectory;

        public string Extension
        {
            // Only the last extension is kept, without its dot, so "a.tar.gz" gives "gz" and a
            // name with no extension gives an empty string.
            get { return Path.GetExtension(FileName).Trim('.'); }
        }

        #endregion Implementation of IPackageEntry

        public IEnumerable<IPackageEntry> SubList
        {
            get
            {
                // Enumerates children in sorted order: folders first, then by name (see
                // CompareTo).
                return List.Keys;
            }
        }

        /// <summary>
        /// 指定该节点子节点的字典。仅供存储内部使用
        /// </summary>
        protected SortedDictionary<IPackageEntry, object> List
        {
            // Created on first access, so an entry without children has no dictionary until one is
            // needed.
            get { return _list ?? (_list = new SortedDictionary<IPackageEntry, object>()); }
        }

        /// <summary>
        /// 向该节点添加一个子对象
        /// </summary>
        /// <param name="entry">要添加进去的文件</param>
        public void AddEntry(IPackageEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry", "entry is null.");
            }

            lock (LockObject)
            {
                // A child whose file name already exists here, ignoring case, is silently ignored.
                if (_entryDic.ContainsKey(entry.FileName))
                    return;

                entry.Package = this.Package;
                entry.Parent = this;

                // A child with no directory of its own takes this folder's full path, so its
                // FullPath becomes this path plus its name.
                if (entry.DirectoryName.IsNullOrEmpty())
                    entry.DirectoryName = this.FullPath;

                List.Add(entry, null);
                _entryDic.Add(entry.FileName, entry);
                // These subscriptions make a change in a child's status or content recompute this
                // folder's status and raise this folder's Changed.
                entry.StatusChanged += entry_StatusChanged;
                entry.Changed += entry_Changed;
                OnNodeAdded(new NodeEventArgs(entry, this));
            }
        }

        private void entry_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void entry_StatusChanged(object sender, EventArgs e)
        {
            RefreshNodeStatus();
        }

        #region Member events

        /// <summary>
        /// 添加一个子节点时引发
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeAdded;

        /// <summary>
        /// 添加一个子节点时引发
        /// </summary>
        protected virtual void OnNodeAdded(NodeEventArgs ea)
        {
            var handler = NodeAdded;
            if (handler != null)
                handler(this, ea);
        }

        /// <summary>
        /// 删除一个子节点时引发
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeRemoved;

        /// <summary>
        /// 删除一个子节点时引发
        /// </summary>
        protected virtual void OnNodeRemoved(NodeEventArgs ea)
        {
            var handler = NodeRemoved;
            if (handler != null)
                handler(this, ea);
        }

        /// <summary>
        /// 替换某一节点时引发
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeReplaced;

        /// <summary>
        /// 自身被删除时引发
        /// </summary>
        public event EventHandler Removed;

        /// <summary>
        /// 自身被删除时引发
        /// </summary>
        protected virtual void OnRemoved()
        {
            var handler = Removed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// 状态改变时引发
        /// </summary>
        public event EventHandler StatusChanged;

        public string LocalFilePath
        {
            get
            {
                // Package must be set before the first read; after that the result is cached and
                // is not recomputed if the name changes.
                if (_localFilePath.IsNullOrEmpty())
                    _localFilePath = Package.GetFullPhysicsPath(this);
                return _localFilePath;
            }
        }

        public string CurrentFilePath
        {
            get
            {
                // Prefers the replacement file when one is set, otherwise the entry's own physical
                // path.
                return _replacedFilePath.DefaultForEmpty(LocalFilePath);
            }
        }

        /// <summary>
        /// 变更时引发
        /// </summary>
        public event EventHandler Changed;

        #endregion Member Events

        /// <summary>
        /// 通过完整节点的相对之路找到相应节点
        /// </summary>
        /// <param name="nodePathList"></param>
        /// <returns>找到的节点 如果没找到就返回null</returns>
        public IPackageEntry FindNode(params string[] nodePathList)
        {
            // Walks one name per step from this entry. Empty names are skipped, no names returns
            // this entry, and any missing step returns null.
            IPackageEntry currentEntry = this;
            foreach (var path in nodePathList)
                if (!path.IsNullOrEmpty())
                {
                    currentEntry = currentEntry[path];
                    if (currentEntry == null)
                        return null;
                }
            return currentEntry;
        }
        public IPackageEntry FindNode(string nodePath)
        {
            // Both slash kinds split the path, so "a/b\c.txt" looks up "a", then "b", then
            // "c.txt". Empty segments from doubled or leading separators are dropped.
            return FindNode(nodePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public void RemoveEntry(IPackageEntry entry)
        {
            // Only a direct child of this entry is removed; anything else is ignored.
            if (entry == null || entry.Parent != this || !List.ContainsKey(entry))
                return;

            lock (LockObject)
            {
                // The physical file or folder is deleted first, folders recursively. A failure is
                // only logged, and the entry is still detached from the tree.
                var fullFilePath = Package.GetFullPhysicsPath(entry);
                try
                {
                    if (File.Exists(fullFilePath))
                        File.Delete(fullFilePath);
                    else if (Directory.Exists(fullFilePath))
                        Directory.Delete(fullFilePath, true);
                }
                catch (Exception ex)
                {
                    MainForm.Logger.LogError("删除文件 {0} 失败：{1}", Path.GetFileName(fullFilePath), ex.Message);
                }
                // Detaching unhooks the event handlers so the removed child no longer drives this
                // folder's status.
                List.Remove(entry);
                _entryDic.Remove(entry.FileName);
                entry.StatusChanged -= entry_StatusChanged;
                entry.Changed -= entry_Changed;
                OnNodeRemoved(new NodeEventArgs(entry, this));
            }
        }

        public void Remove()
        {
            // Removed is raised before detaching, while Parent is still set; root entries are
            // removed through the package.
            OnRemoved();
            if (Parent == null)
                Package.RemoveEntry(this);
            else
                Parent.RemoveEntry(this);
        }

        /// <summary>
        /// 用指定文件替换当前的文件, 如果节点为一个文件夹，则目标文件“path”也必须为文件夹
        /// </summary>
        /// <param name="path">替换目标文件路径</param>
        /// <param name="deleteBeforeReplace">是否在替换之前先删除此文件夹下所有的文件</param>
        public void ReplaceWith(string path, bool deleteBeforeReplace)
        {
            // A folder must be replaced by a folder. With deleteBeforeReplace, every current child
            // is removed, including its files on disk, before copying.
            if (IsDirectory)
            {
                if (!Directory.Exists(path))
                    throw new DirectoryNotFoundException();
                if (deleteBeforeReplace)
                    SubList.ToArray().ForEach(s => s.Remove());
                // Each source file is mapped to a relative path, e.g. source "C:\in" and file
                // "C:\in\img\a.png" give "img\a.png", which is placed under this folder. The trim
                // strips the leading separator whether or not the source path ended with one.
                foreach (var file in Directory.GetFiles(path, "*.*", SearchOption.AllDirectories))
                {
                    var filePath = file.Remove(0, path.Length).Replace(Path.DirectorySeparatorChar, '\\').Trim('\\');
                    // Each source file goes to the entry that Package.SelectPath returns for that
                    // path and is replaced there at file level.
                    var entry = Package.SelectPath(FullPath + "\\" + filePath);
                    entry.ReplaceWith(file, deleteBeforeReplace);
                }
                OnNodeReplaced(new NodeEventArgs(this, Parent));
            }
            else
            {
                if (!File.Exists(path))
                    throw new FileNotFoundException();
                // A file is replaced by copying the source over this entry's physical file,
                // overwriting it.
                File.Copy(path, this.Package.GetFullPhysicsPath(this), true);
                OnNodeReplaced(new NodeEventArgs(this, Parent));
            }
        }

        /// <summary>
        /// 指定节点的状态
        /// </summary>
        public NodeStatus Status
        {
            get { return _status; }
            private set
            {
                // Events fire only on a real change: StatusChanged first, which lets the parent
                // recompute its own status, then Changed.
                if (value == _status)
                    return;
                _status = value;
                OnStatusChanged();
                OnChanged();
            }
        }

        private NodeStatus _status;

        private void RefreshNodeStatus()
        {
            // Folder rules, in order: a removal mark is cleared once any child is not Deleted, and
            // set when all children are Deleted. Then a folder missing on disk gives New, a mark
            // gives Deleted, any child not Original gives Modified, and otherwise Original.
            if (IsDirectory)
            {
                if (_markRemoved)
                {
                    if (_list.Keys.Any(s => s.Status != NodeStatus.Deleted))
                        _markRemoved = false;
                }
                if (_list.Keys.All(s => s.Status == NodeStatus.Deleted))
                    _markRemoved = true;
                if (!Directory.Exists(LocalFilePath))
                    Status = NodeStatus.New;
                else if (_markRemoved)
                    Status = NodeStatus.Deleted;
                else if (_list.Keys.Any(s => s.Status != NodeStatus.Original))
                    Status = NodeStatus.Modified;
                else
                    Status = NodeStatus.Original;
            }
            else
            {
                // File rules check the removal mark before the disk, so a deleted file that no
                // longer exists stays Deleted rather than New. A file on disk with no replacement
                // path is Original; with one it is Modified.
                if (_markRemoved)
                    Status = NodeStatus.Deleted;
                else if (!File.Exists(LocalFilePath))
                    Status = NodeStatus.New;
                else if (ReplacedFilePath.IsNullOrEmpty())
                    Status = NodeStatus.Original;
                else
                    Status = NodeStatus.Modified;
            }
        }

        private bool _markRemoved;
        /// <summary>
        /// This ordering is what the children's sorted dictionary uses.
        /// </summary>
        public int CompareTo(IPackageEntry other)
        {
            if (other == null)
                return 1;
            // When exactly one of the two is a folder, the folder sorts first.
            if (other.IsDirectory ^ IsDirectory)
            {
                if (IsDirectory)
                    return -1;
                else
                    return 1;
            }
            // Otherwise names are compared naturally (so "2" comes before "10") or by ordinal
            // ignoring case, depending on the current configuration.
            if (Config.Current.UsingNaturalSorting)
                return StringNaturalComparerWin32.Current.Compare(FileName, other.FileName);
            else 
                return string.Compare(FileName, other.FileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An entry marked removed removes itself along with its physical path. A folder recreates
        /// its directory and accepts each child, and a file copies any existing replacement over
        /// its physical file and clears the replacement.
        /// </summary>
        public void MarkAsOrginal()
        {
            if (_markRemoved)
            {
                Remove();
                return;
            }
            if (IsDirectory)
            {
                Directory.CreateDirectory(LocalFilePath);
                // Children are copied to an array because a child marked removed drops itself from
                // _list during this loop.
                _list.Keys.ToArray().ForEach(s => s.MarkAsOrginal());
                _markRemoved = false;
                RefreshNodeStatus();
                return;
            }
            if (!_replacedFilePath.IsNullOrEmpty() && File.Exists(_replacedFilePath))
                File.Copy(_replacedFilePath, LocalFilePath, true);
            _markRemoved = false;
            _replacedFilePath = null;
            RefreshNodeStatus();
        }

        public void MarkRemove()
        {
            // Children are marked first so that this folder's refresh already sees them as
            // Deleted.
            List.Keys.ForEach(s => s.MarkRemove());
            _markRemoved = true;
            RefreshNodeStatus();
        }

        public void AcceptChanges()
        {
            MarkAsOrginal();
        }
        protected virtual void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnStatusChanged()
        {
            EventHandler handler = StatusChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnNodeReplaced(NodeEventArgs ea)
        {
            EventHandler<NodeEventArgs> handler = NodeReplaced;
            if (handler != null)
                handler(this, ea);
        }

        public override string ToString()
        {
            // Uses Path.Combine, so the separator is the platform's rather than the fixed
            // backslash that FullPath uses.
            return Path.Combine(DirectoryName ?? string.Empty, FileName);
        }

        public bool Equals(IPackageEntry other)
        {
            // Equality ignores the case of directory and file name and requires the same folder or
            // file kind. The hash uses only the combined path, so equal entries hash alike.
            return other != null &&
                other.IsDirectory == IsDirectory &&
                string.Equals(DirectoryName, other.DirectoryName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(FileName, other.FileName, StringComparison.OrdinalIgnoreCase);
        }
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Path.Combine(DirectoryName, FileName));
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as IPackageEntry);
        }
    }
}
