/*
 * Relays file-handler events through one static hub and keeps an in-memory tree of package
 * entries. FileHandlerEventsRouter.BindRouter subscribes static relays to every handler in
 * ProcessorManager.FileHandlers, so UI code can listen in one place instead of per handler.
 * Package keeps top-level entries in two views, a sorted dictionary for ordered listing and a
 * case-insensitive name index for lookup, and both are updated together under a lock shared by all
 * packages. Nested entries are added and removed through their parent entry, and their NodeAdded,
 * NodeRemoved and NodeReplaced events bubble up to the package through subscriptions made by
 * AttachEvent. SelectPath is the central path resolver: AddFile, AddDirectory and AddEntry all use
 * it to create any missing folders before attaching local files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FSLib;
namespace UniversalPackageBuilder3.Processor
{
    public class FileHandlerEventsRouter
	{
		/// <summary>
		/// Binds only the handlers present in the list when it runs; each call adds one more
		/// subscription per event to each of them.
		/// </summary>
		internal static void BindRouter()
		{
			ProcessorManager.FileHandlers.ForEach(f =>
			{
				// The start, finished and error relays drop the handler's EventArgs and re-raise
				// with EventArgs.Empty, keeping only the sender.
				f.OperationStart += new EventHandler((s, e) => OnOperationStart(s));
				f.OperationProgressChanged += new EventHandler<FSLib.Threading.RunworkEventArgs>(OnOperationProgressChanged);
				f.OperationFinished += new EventHandler((s, e) => OnOperationFinished(s));
				f.Error += new EventHandler((s, e) => OnError(s));
				f.DataLoad += new EventHandler<DataEventArgs>(OnDataLoad);
				f.DataLoaded += new EventHandler<DataEventArgs>(OnDataLoaded);
				f.DataWrite += new EventHandler<DataEventArgs>(OnDataWrite);
				f.DataWrited += new EventHandler<DataEventArgs>(OnDataWrited);
				f.PackageCreateBegin += new EventHandler<PackageOperationEventArgs>(OnPackageCreateBegin);
				f.PackageCreateEnd += new EventHandler<PackageOperationEventArgs>(OnPackageCreateEnd);
				f.PackageCreateFailed += new EventHandler<PackageOperationEventArgs>(OnPackageCreateFailed);
				f.PackageOpen += new EventHandler<PackageOperationEventArgs>(OnPackageOpen);
				f.PackageOpened += new EventHandler<PackageOperationEventArgs>(OnPackageOpened);
				f.PackageOpenFailed += new EventHandler<PackageOperationEventArgs>(OnPackageOpenFailed);
			});
		}

		#region 事件

		/// <summary>
		/// Not bound in BindRouter; it is raised only when other code calls OnPackageLoadReady, and
		/// PackageSaved works the same way through OnPackageSaved.
		/// </summary>
		public static event EventHandler<PackageOperationEventArgs> PackageLoadReady;
		internal static void OnPackageLoadReady(object sender, PackageOperationEventArgs ea)
		{
			// With no subscribers the call does nothing, so raising an event is always allowed;
			// every relay below follows this pattern and passes the original sender through.
			if (PackageLoadReady == null)
				return;
			PackageLoadReady(sender, ea);
		}
        public static event EventHandler<PackageOperationEventArgs> PackageSaved;
		internal static void OnPackageSaved(object sender, PackageOperationEventArgs ea)
		{
			if (PackageSaved == null)
				return;
			PackageSaved(sender, ea);
		}

        public static event EventHandler OperationStart;
		protected static void OnOperationStart(object sender)
		{
			if (OperationStart == null)
				return;
			OperationStart(sender, EventArgs.Empty);
		}

        public static event EventHandler<FSLib.Threading.RunworkEventArgs> OperationProgressChanged;
		protected static void OnOperationProgressChanged(object sender, FSLib.Threading.RunworkEventArgs ea)
		{
			if (OperationProgressChanged == null)
				return;
			OperationProgressChanged(sender, ea);
		}

        public static event EventHandler OperationFinished;
		protected static void OnOperationFinished(object sender)
		{
			if (OperationFinished == null)
				return;
			OperationFinished(sender, EventArgs.Empty);
		}

        public static event EventHandler Error;
		protected static void OnError(object sender)
		{
			if (Error == null)
				return;
			Error(sender, EventArgs.Empty);
		}

        public static event EventHandler<DataEventArgs> DataLoad;
		protected static void OnDataLoad(object sender, DataEventArgs ea)
		{
			if (DataLoad == null)
				return;
			DataLoad(sender, ea);
		}

        public static event EventHandler<DataEventArgs> DataLoaded;
		protected static void OnDataLoaded(object sender, DataEventArgs ea)
		{
			if (DataLoaded == null)
				return;
			DataLoaded(sender, ea);
		}

        public static event EventHandler<DataEventArgs> DataWrite;
		protected static void OnDataWrite(object sender, DataEventArgs ea)
		{
			if (DataWrite == null)
				return;
			DataWrite(sender, ea);
		}

        public static event EventHandler<DataEventArgs> DataWrited;
		protected static void OnDataWrited(object sender, DataEventArgs ea)
		{
			if (DataWrited == null)
				return;
			DataWrited(sender, ea);
		}

        public static event EventHandler<PackageOperationEventArgs> PackageOpen;
		protected static void OnPackageOpen(object sender, PackageOperationEventArgs ea)
		{
			if (PackageOpen == null)
				return;
			PackageOpen(sender, ea);
		}

        public static event EventHandler<PackageOperationEventArgs> PackageOpened;
		protected static void OnPackageOpened(object sender, PackageOperationEventArgs ea)
		{
			if (PackageOpened == null)
				return;
			PackageOpened(sender, ea);
		}

        public static event EventHandler<PackageOperationEventArgs> PackageOpenFailed;
		protected static void OnPackageOpenFailed(object sender, PackageOperationEventArgs ea)
		{
			if (PackageOpenFailed == null)
				return;
			PackageOpenFailed(sender, ea);
		}

		public static event EventHandler<PackageOperationEventArgs> PackageCreateFailed;
		protected static void OnPackageCreateFailed(object sender, PackageOperationEventArgs ea)
		{
			if (PackageCreateFailed == null)
				return;
			PackageCreateFailed(sender, ea);
		}

		public static event EventHandler<PackageOperationEventArgs> PackageCreateBegin;
		protected static void OnPackageCreateBegin(object sender, PackageOperationEventArgs ea)
		{
			if (PackageCreateBegin == null)
				return;
			PackageCreateBegin(sender, ea);
		}

		public static event EventHandler<PackageOperationEventArgs> PackageCreateEnd;
		protected static void OnPackageCreateEnd(object sender, PackageOperationEventArgs ea)
		{
			if (PackageCreateEnd == null)
				return;
			PackageCreateEnd(sender, ea);
		}

		#endregion
	}
    /// <summary>
    /// 包含 <see cref="UniversalPackageBuilder3.Processor.PackageEntry"/> 事件所需数据的类。
    /// </summary>
    public class NodeEventArgs : EventArgs
    {
        /// <summary>
        /// The entry the event is about; ParentNode is null when the entry sits at the package's
        /// top level.
        /// </summary>
        public IPackageEntry Node
        {
            get;
            set;
        }
        public IPackageEntry ParentNode
        {
            get;
            set;
        }

        /// <summary>
        /// Not set by the constructor, so it stays 0 in every NodeEventArgs that Package creates.
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        public NodeEventArgs(IPackageEntry node, IPackageEntry parentNode)
        {
            Node = node;
            ParentNode = parentNode;
        }
    }
	/// <summary>
	/// Tree of package entries with a temporary folder (TempRoot) that holds physical copies of
	/// top-level entries.
	/// </summary>
	class Package : IPackage
	{
		#region 属性

		/// <summary>
		/// Looks only among top-level entries and ignores case; SelectPath and GetNodeByPath treat
		/// a null result as "no such entry" at that level.
		/// </summary>
		public IPackageEntry this[string name]
		{
			get
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}
				return _entryDic.GetValue(name);
			}
		}

		public virtual string Path
		{
			get;
			set;
		}
		public virtual int FileCount
		{
			get;
			set;
		}
		public virtual int DirectoryCount
		{
			get;
			set;
		}
		public virtual long HeaderOffset
		{
			get;
			set;
		}
		public virtual long DataOffset
		{
			get;
			set;
		}

		/// <summary>
		/// 获取或设置文件数据包数据
		/// </summary>
		/// <value>文件数据包数据。</value>
		public virtual HashSet<object> Data
		{
			get;
			set;
		}
		#endregion

		#region 成员

		/// <summary>
		/// Values are always null; the dictionary is used as an ordered set, ordered by the entry
		/// type's default comparer. _entryDic maps FileName to the same entries and must stay in
		/// step with it.
		/// </summary>
		private SortedDictionary<IPackageEntry,object> _entries;
		private readonly Dictionary<string, IPackageEntry> _entryDic = new Dictionary<string,IPackageEntry>(StringComparer.OrdinalIgnoreCase);

		protected SortedDictionary<IPackageEntry,object> Entries
		{
			// Created on first access, so Entries is never null.
			get{ return _entries?? (_entries = new SortedDictionary<IPackageEntry,object>()); }
		}

		public virtual IEnumerable<IPackageEntry> SubList
		{
			get { return Entries.Keys; }
		}
		#endregion

		public string TempRoot
		{
			get;
			set;
		}

        public void MarkRemove(IPackageEntry entry)
        {
			entry.MarkRemove();
        }

        public IPackageEntry SelectPath(string path)
        {
            // Splits only on backslashes and returns null for an empty or separator-only path.
            // Missing segments are created: for "a\b\c.txt" it makes "a" (DirectoryName "",
            // directory), "b" (DirectoryName "a", directory) and "c.txt" (DirectoryName "a\b", not
            // a directory). An existing node is reused as it is.
            string[] segments = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                return null;
            }
            IPackageEntry entry = null;
            for (int i = 0; i < segments.Length; i++)
            {
                IPackageEntry node = entry == null ? this[segments[i]] : entry[segments[i]];
                if (node == null)
                {
                    node = new PackageEntry()
                    {
                        FileName = segments[i],
                        DirectoryName = i == 0 ? string.Empty : Enumerable.Take(segments, i).Join("\\"),
                        IsDirectory = i < (segments.Length - 1)
                    };
                    if (entry == null)
                    {
                        // The new node's DirectoryName is empty, so AddEntry resolves its parent
                        // to null and stores it at the top level.
                        AddEntry(node);
                    }
                    else
                    {
                        entry.AddEntry(node);
                    }
                }
                entry = node;
            }
            return entry;
        }

        /// <summary>
        /// Applies to top-level entries only; Initialized becomes true after all of them have been
        /// marked.
        /// </summary>
        public void MarkAsOrginal()
        {
            SubList.ForEach(s => s.MarkAsOrginal());
            Initialized = true;
        }

        /// <summary>
        /// Adds or replaces one local file inside the folder of entry, or at the top level when
        /// entry is null. An existing name is replaced only if overwriteCallback is given and
        /// returns true; otherwise the method returns false and changes nothing.
        /// </summary>
        public bool AddFile(IPackageEntry entry, string path, Func<bool> overwriteCallback)
        {
            if (entry != null)
            {
                entry = entry.GetFolderNode();
            }
            string name = System.IO.Path.GetFileName(path);
            IPackageEntry file = entry == null ? this[name] : entry[name];
            if (file != null)
            {
                if (overwriteCallback == null || !overwriteCallback())
                {
                    return false;
                }
            }
            if (file == null)
            {
                // Goes through SelectPath, so a file added at the top level with no existing entry
                // is created there.
                file = this.SelectPath(entry == null ? name : entry.FullPath + "\\" + name);
            }
            file.ReplacedFilePath = path;
            // Reads the size from disk, so path must point to an existing local file.
            file.Size = new System.IO.FileInfo(path).Length;
            return true;
        }
        /// <summary>
        /// Mirrors a local folder into the package. Every file is attached by its relative path,
        /// and entries no longer found on disk can be removed after asking deleteCallback. Progress
        /// is reported as (total, 0, "#file"), then (total, i + 1, file) for each file, then
        /// (total, 0, "#delete") if deletion runs.
        /// </summary>
        public void AddDirectory(IPackageEntry entry, string path, bool includeSelf, Func<string, string, bool> overwriteCallback, bool deletePreviousFile, Func<string, bool> deleteCallback, Action<int, int, string> progressReporter)
        {
            if (entry != null)
            {
                entry = entry.GetFolderNode();
            }
            // With includeSelf the base is the folder's parent, so the folder name becomes the
            // first segment. For "C:\src\img" a file img\a.png becomes "img\a.png" instead of
            // "a.png". The trailing backslash makes the length removed below also strip the
            // separator.
            string dirname = (includeSelf ? System.IO.Path.GetDirectoryName(path) : path).EnsureEndWith("\\");
            string[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            string[] relativePaths = files.Select(s => s.Remove(0, dirname.Length).Replace(System.IO.Path.DirectorySeparatorChar, '\\')).ToArray();
            if (progressReporter != null)
            {
                progressReporter(files.Length, 0, "#file");
            }
            for (int i = 0; i < files.Length; i++)
            {
                string sourceFile = files[i];
                FileInfo fileInfo = new FileInfo(sourceFile);
                string relativePath = relativePaths[i];
                string fullname = entry == null ? relativePath : entry.FullPath + "\\" + relativePath;
                if (progressReporter != null)
                {
                    progressReporter(files.Length, i + 1, sourceFile);
                }
                IPackageEntry file = this.SelectPath(fullname);
                // A file is replaced when no local copy exists, when no callback is given, or when
                // the callback approves. Unlike AddFile, a null callback here means the file is
                // always overwritten.
                if (!File.Exists(file.LocalFilePath) || overwriteCallback == null || overwriteCallback(fullname, sourceFile))
                {
                    file.ReplacedFilePath = sourceFile;
                    file.Size = fileInfo.Length;
                }
            }
            if (deletePreviousFile)
            {
				if(progressReporter!=null)
				{
					progressReporter(files.Length,0,"#delete");
				}
                // Entry paths are made relative by cutting the folder path plus one separator. For
                // entry "res", entryLength is 4, so "res\old.txt" becomes "old.txt" and is
                // compared case-insensitively with the files just added.
                var list = entry == null ? Extensions.GetNodesList(this) : Extensions.GetNodesList(entry);
                int entryLength = entry == null ? 0 : entry.FullPath.Length + 1;
                Enumerable.Select(list, s => s.FullPath.Remove(0, entryLength)).Except(relativePaths, StringComparer.OrdinalIgnoreCase).ForEach(s =>
                {
                    // Without a deleteCallback nothing is removed; a leftover path is removed only
                    // when the callback returns true.
                    if (deleteCallback == null || !deleteCallback(s))
                    {
                        return;
                    }
                    if (entry == null)
                    {
                        GetNodeByPath(s).MarkRemove();
                    }
                    else
                    {
                        entry.FindNode(s).MarkRemove();
                    }
                });
            }
        }

        public bool Initialized
        {
            get;
            private set;
        }

        /// <summary>
        /// SelectPath creates any missing parent folders named by DirectoryName; an empty
        /// DirectoryName gives null and puts the entry at the top level.
        /// </summary>
        public void AddEntry(IPackageEntry entry)
        {
            AddEntry(SelectPath(entry.DirectoryName), entry);
        }

        /// <summary>
        /// Ignores a null child. Package is assigned first, so the child belongs to this package
        /// even if it is later rejected as a duplicate.
        /// </summary>
        public void AddEntry(IPackageEntry parent, IPackageEntry child)
        {
            if(child==null)
            {
                return;
            }
            child.Package=this;
            if (parent == null)
            {
                lock (LockObject)
                {
                    // A top-level name that already exists (ignoring case) is silently skipped,
                    // with no event raised.
                    if (_entryDic.ContainsKey(child.FileName))
                    {
                        return;
                    }
                    if (!Entries.ContainsKey(child))
                    {
                        Entries.Add(child, null);
                    }
                    _entryDic.Add(child.FileName, child);
                    // Subscribing here lets additions and removals inside this subtree reach the
                    // package's own events; NodeAdded is raised while the lock is held.
                    AttachEvent(child);
                    OnNodeAdded(new NodeEventArgs(child, null));
                }
            }
            else
            {
                // Nested entries are stored by the parent; the package learns of them only through
                // the events AttachEvent subscribed on the ancestor.
                parent.AddEntry(child);
            }
        }

        public virtual IFileHandler Handler
        {
            get;
            set;
        }

        /// <summary>
        /// Null maps to the temp root itself; otherwise the entry's full package path is combined
        /// under TempRoot.
        /// </summary>
        public string GetFullPhysicsPath(IPackageEntry entry)
        {
            if (entry == null)
            {
                return TempRoot;
            }
            return System.IO.Path.Combine(TempRoot, entry.FullPath);
        }

        /// <summary>
        /// Static, so one lock serialises top-level changes across all Package instances.
        /// </summary>
        private static readonly object LockObject = new object();

        public string FileName
        {
            get
            {
                if(Path.IsNullOrEmpty())
                {
                    // An unsaved package gets a fixed default name plus "." and the handler's
                    // DefaultExtension when one is set.
                    return "新建包"+(Handler==null||Handler.DefaultExtension.IsNullOrEmpty()?"":"."+Handler.DefaultExtension);
                }
                return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        /// <summary>
        /// Unlike SelectPath, this accepts '\', '/' and ';' as separators and never creates nodes.
        /// It returns null at the first missing segment or for an empty path, so "a/b;c" resolves
        /// a, then b, then c.
        /// </summary>
        public IPackageEntry GetNodeByPath(string path)
        {
            var segments = path.Split(new[] { '\\', '/', ';' }, StringSplitOptions.RemoveEmptyEntries).ToQueue();
            IPackageEntry node = null;
            while (segments.Count > 0)
            {
                node = node == null ? this[segments.Dequeue()] : node[segments.Dequeue()];
                if (node == null)
                {
                    break;
                }
            }
            return node;
        }

        public IPackageEntry CreateEntry()
        {
            return new PackageEntry();
        }

        /// <summary>
        /// Null entries and entries of another package are ignored; nested entries are handed to
        /// their parent.
        /// </summary>
        public void RemoveEntry(IPackageEntry entry)
        {
            if(entry==null)
            {
                return;
            }
            if(entry.Package!=this)
            {
                return;
            }
            if(entry.Parent==null)
            {
                lock(LockObject)
                {
                    // The physical copy under TempRoot is deleted first; a failure is only logged,
                    // and the entry is still removed from both views and reported.
                    string path = GetFullPhysicsPath(entry);
                    try
                    {
                        if(File.Exists(path))
                        {
                            File.Delete(path);
                        }
						else if(Directory.Exists(path))
						{
							Directory.Delete(path, true);
						}
                    }
                    catch(Exception ex)
                    {
						MainForm.Logger.LogError("删除文件 {0} 失败：{1}", System.IO.Path.GetFileName(path), ex.Message);
                    }
                    Entries.Remove(entry);
                    if (entry.FileName != null)
                    {
                        _entryDic.Remove(entry.FileName);
                    }
                    OnNodeRemoved(new NodeEventArgs(entry, null));
                }
            }
            else
            {
                entry.Parent.RemoveEntry(entry);
            }
        }

        public void AcceptChanges()
        {
            // ToArray takes a snapshot of the keys, so entries may add or remove top-level items
            // during the call without breaking the enumeration; Restore does the same.
            foreach(var entry in Entries.Keys.ToArray())
            {
                entry.AcceptChanges();
            }
        }

        public void Restore()
        {
            foreach(var entry in Entries.Keys.ToArray())
            {
                entry.Restore();
            }
        }

        public event EventHandler<NodeEventArgs> NodeAdded;
        /// <summary>
        /// The sender is always this package, even for events relayed from nested entries; the
        /// original sender is dropped.
        /// </summary>
        protected virtual void OnNodeAdded(NodeEventArgs ea)
        {
            if (NodeAdded == null)
            {
                return;
            }
            NodeAdded(this, ea);
        }

        public event EventHandler<NodeEventArgs> NodeRemoved;
        protected virtual void OnNodeRemoved(NodeEventArgs ea)
        {
            if (NodeRemoved == null)
            {
                return;
            }
            NodeRemoved(this, ea);
        }

        public event EventHandler<NodeEventArgs> NodeReplaced;
        protected virtual void OnNodeReplaced(NodeEventArgs ea)
        {
            if (NodeReplaced == null)
            {
                return;
            }
            NodeReplaced(this, ea);
        }

        private void HandleEntryRemoved(object sender, NodeEventArgs e)
        {
            OnNodeRemoved(e);
        }

        private void HandleEntryAdded(object sender, NodeEventArgs e)
        {
            // Subscribing to each newly added nested node makes events from deeper levels bubble
            // up as well, one level at a time.
            AttachEvent(e.Node);
            OnNodeAdded(e);
        }

        private void AttachEvent(IPackageEntry node)
        {
            node.NodeAdded += HandleEntryAdded;
            node.NodeRemoved += HandleEntryRemoved;
            node.NodeReplaced += HandleEntryReplaced;
        }

        private void HandleEntryReplaced(object sender, NodeEventArgs e)
        {
            OnNodeReplaced(e);
        }

        /// <summary>
        /// Shows the same name as FileName, including the default name for an unsaved package.
        /// </summary>
        public override string ToString()
        {
            return FileName;
        }
	}
}
