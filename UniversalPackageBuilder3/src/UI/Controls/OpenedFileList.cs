/*
 * Shows each opened package as a top-level tree node with its entries below it, and draws a
 * coloured status tag beside changed nodes. AddFile probes the file with every registered file
 * handler inside a waiting dialog, then loads it with the single match or with one the user picks.
 * AddPackage adds the package node, selects it and raises the package-ready event. Search keeps
 * its key, match list and cursor across SearchPrev and SearchNext calls, so repeating a key steps
 * through the matches. Closing asks for confirmation of unsaved changes and deletes the package's
 * temporary folder; dropped files are opened, and dragged nodes are offered as a file drop list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using UniversalPackageBuilder3.Processor;
using FSLib.Windows.Forms;
using System.IO;
using UniversalPackageBuilder3.UI.Dialogs;
using System.Collections.Specialized;

namespace UniversalPackageBuilder3.UI.Controls
{
    /// <summary>
    /// 打开了的文件
    /// </summary>
    public class OpenedFileList : TreeView
    {
        /// <summary>
        /// Image keys for the built-in icons. Handler icons are stored under the handler's full
        /// type name and preview icons under each supported extension, so all three kinds of key
        /// share one ImageList.
        /// </summary>
        internal static readonly string DefaultPackageImageKey = "_defaultpackage";
        internal static readonly string DefaultFileImageKey = "_defaultfile";
        internal static readonly string DefaultFolderImageKey = "_defaultfolder";
        internal static readonly string DefaultFolderOpenImageKey = "_defaultfolder_open";
        /// <summary>
        /// Tag colours: blue for new, green for deleted, red for modified and for any changed
        /// package.
        /// </summary>
        Brush _brush_add = new SolidBrush(Color.Blue);
        Brush _brush_remove = new SolidBrush(Color.Green);
        Brush _brush_mod = new SolidBrush(Color.Red);

        /// <summary>
        /// 初始化 OpenedFileList 实例
        /// </summary>
        public OpenedFileList()
        {
            InitializeComponent();

            // OwnerDrawText lets DrawNode add text after the label while the default drawing still
            // renders the label itself.
            this.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.DrawNode += new DrawTreeNodeEventHandler(OpenedFileList_DrawNode);
            InitControls();
            InitDragDrop();
        }

        void OpenedFileList_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Keeps the normal label drawing; this handler paints an extra tag to the right
            // of it.
            e.DrawDefault = true;
            // Mono draws a focused selection's label in the highlight text colour without filling
            // the highlight behind it.
            if (e.Node.IsSelected && this.Focused)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);

            FileNodeBase node = e.Node as FileNodeBase;

            // Stops for nodes that are not FileNodeBase, nodes whose bounds X is -1, and unchanged
            // nodes. A package node reaches the next step only when some direct child is changed.
            if (node == null || e.Bounds.X == -1 || node.NodeStatus == NodeStatus.Original)
                return;

            string status = "";
            Brush brush = null;
            // A PackageNode reports only Original or Modified, so every package node past the
            // check above gets the modified tag.
            if (node is PackageNode)
            {
                status = "[已改]";
                brush = _brush_mod;
            }
            else
            {
                switch (node.NodeStatus)
                {
                    case NodeStatus.Original:
                        return;
                    case NodeStatus.New:
                        brush = _brush_add;
                        status = "[新增]";
                        break;
                    case NodeStatus.Modified:
                        brush = _brush_mod;
                        status = "[已改]";
                        break;
                    case NodeStatus.Deleted:
                        brush = _brush_remove;
                        status = "[删除]";
                        break;
                }


            }


            // The tag starts 3 pixels past the label's right edge at the same top, in the tree's
            // font; a label ending at x=120 puts the tag at x=123.
            e.Graphics.DrawString(status, this.Font, brush, new PointF(e.Bounds.Right + 3, e.Bounds.Top));
        }

        private void InitControls()
        {
            this.ContextMenuStrip = new FileListContextMenu();
        }
        /// <summary>
        /// 查找特定的节点
        /// </summary>
        /// <param name="package">文件包</param>
        /// <param name="entry">节点</param>
        /// <returns>查找到的节点</returns>
        public FileNodeBase FindNode(IPackage package, IPackageEntry entry)
        {
            // Every root node must be a PackageNode, since Cast throws InvalidCastException on any
            // other type. An unknown package gives null.
            var pack = this.Nodes.Cast<PackageNode>().FirstOrDefault(s => s.Package == package);
            if (pack == null)
                return null;
            return pack.FindNode(entry);
        }
        /// <summary>
        /// 查找特定的节点
        /// </summary>
        /// <param name="package">文件包</param>
        /// <param name="path">节点相对路径（/分割）</param>
        /// <returns></returns>
        public FileNodeBase FindNode(IPackage package, string path)
        {
            var pack = this.Nodes.Cast<PackageNode>().FirstOrDefault(s => s.Package == package);
            if (pack == null)
                return null;
            // Splits on either slash and drops empty parts, so "/a\b/" and "a/b" both walk a, then
            // b. An empty path returns the package node itself.
            string[] pathList = path.Split('\\', '/').Where(s => !string.IsNullOrEmpty(s)).ToArray();
            TreeNode node = pack;
            for (int i = 0; i < pathList.Length; i++)
            {
                string pathNode = pathList[i];
                // Each level matches child text case-insensitively and takes the first hit. A
                // missing segment leaves node null, so the method returns null.
                node = node.Nodes.Cast<TreeNode>().FirstOrDefault(s => string.Compare(s.Text, pathNode, true) == 0);
                if (node == null)
                    break;
            }
            return node as FileNodeBase;
        }

        private void NotifyPackageLoadReady(IPackage package)
        {
            FileHandlerEventsRouter.OnPackageLoadReady(this, new PackageOperationEventArgs { Package = package, Path = package.Path });
        }

        /// <summary>
        /// 添加一个打开文件，文件包的情况
        /// </summary>
        /// <param name="package"></param>
        public void AddPackage(IPackage package, IFileHandler fileHandler)
        {
            PackageNode item = new PackageNode(package, fileHandler);
            this.Nodes.Add(item);
            // The new node is selected before the ready event fires, so listeners already see it
            // as the selection.
            this.SelectedNode = item;
            NotifyPackageLoadReady(package);
        }
        /// <summary>
        /// 添加文件进行打开
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>是否已成功添加</returns>
        public bool AddFile(string path)
        {
            // Paths are compared case-insensitively; a file that is already open counts as success
            // and nothing is loaded again.
            var opened = this.Nodes.Cast<PackageNode>().FirstOrDefault(s => string.Compare(path, s.Package.Path, true) == 0);
            if (opened != null)
                return true;

            MainForm.Logger.LogStartInformation("正在测试文件 “{0}” 的文件类型", Path.GetFileName(path));
            IFileHandler[] handlers;
            // TestPackageType runs inside the dialog with the path as Data. ResultData is read
            // back with "as", so anything other than an IFileHandler array, including no result,
            // is treated as no match.
            using (WaitingDialog dlg = new WaitingDialog())
            {
                dlg.WorkerCallback = TestPackageType;
                dlg.StartPosition = FormStartPosition.CenterScreen;
                dlg.Data = path;
                dlg.ShowDialog();
                handlers = dlg.ResultData as IFileHandler[];
            }
            if (handlers == null || handlers.Length == 0)
            {
                MainForm.Logger.LogBlockInformation("暂不支持的文件类型： “{0}”", Path.GetFileName(path));
                FunctionalForm.Information("很抱歉，我们还不知道如何去打开这个文件 :-(");
                return false;
            }
            else if (handlers.Length == 1)
            {
                MainForm.Logger.LogTip("已检测文件 “{0}” 的文件类型：{1}", Path.GetFileName(path), handlers[0].Name);

                MainForm.Logger.LogStartInformation("正在打开文件 “{0}”", Path.GetFileName(path));
                // A fresh read stream is opened for loading, because the probe stream is disposed
                // in TestPackageType.
                handlers[0].LoadPackage(path, Env.OpenFileRead(path));
                return true;

            }
            else
            {
                MainForm.Logger.LogTip("检测到多种支持类型，请选择");
                // Several handlers accepted the file, so the user picks one; cancelling the dialog
                // returns false and loads nothing.
                var selector = new MultiFileHandlerFound { Handlers = handlers };
                using (selector)
                if (selector.ShowDialog() == DialogResult.OK)
                {
                    MainForm.Logger.LogInformation("已选择文件 “{0}” 的文件类型：{1}", Path.GetFileName(path), selector.SelectedHandler.Name);

                    MainForm.Logger.LogStartInformation("正在打开文件 “{0}”", Path.GetFileName(path));
                    selector.SelectedHandler.LoadPackage(path, Env.OpenFileRead(path));
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Offers the same stream to each handler in turn, reporting progress as i+1 of the handler
        /// count. A handler that throws counts as no match, so one faulty handler cannot stop the
        /// probe.
        /// </summary>
        void TestPackageType(object data, IWaitingDialog dlg)
        {
            Stream input = Env.OpenFileRead(data.ToString());
            // When the file cannot be opened, ResultData is never set and AddFile reports the type
            // as unsupported.
            if (input == null)
                return;
            var handlers = ProcessorManager.FileHandlers;
            List<IFileHandler> targets = new List<IFileHandler>();
            dlg.ProgressMax = handlers.Length;
            for (int i = 0; i < handlers.Length; i++)
            {
                var handler = handlers[i];

                dlg.Progress = i + 1;
                dlg.Title = "正在测试 【{0}】".FormatWith(handler.Name);
                try
                {
                    if (handler.VerifyFilePath(input))
                        targets.Add(handler);
                }
                catch (Exception)
                {
                }
            }
            dlg.ResultData = targets.ToArray();
            input.Dispose();

        }

        /// <summary>
        /// 初始化图标列表
        /// </summary>
        public void InitImageList()
        {
            // Keeps the selection highlighted while the tree is unfocused.
            HideSelection = false;
            this.ImageList = new ImageList
                {
                    ColorDepth = ColorDepth.Depth32Bit,
                    ImageSize = new Size(16, 16)
                };
            ImageList.Images.Add(DefaultPackageImageKey, Properties.Resources.package);
            ImageList.Images.Add(DefaultFileImageKey, Properties.Resources.file);
            ImageList.Images.Add(DefaultFolderImageKey, Properties.Resources.folder_16);
            ImageList.Images.Add(DefaultFolderOpenImageKey, Properties.Resources.right_16);
            // Handler icons are keyed by full type name, the same key PackageNode uses as its
            // ImageKey.
            ProcessorManager.FileHandlers.Where(s => s.Icon != null)
                .ForEach(s => ImageList.Images.Add(s.GetType().FullName, s.Icon));
            var previewHandlers = ProcessorManager.PreviewHandlers.Where(s => s.SupportExtensions != null && s.Icon != null).ToArray();
            for (int i = 0; i < previewHandlers.Length; i++)
            {
                var previewHandler = previewHandlers[i];
                // Each supported extension becomes a key for that preview handler's icon.
                previewHandler.SupportExtensions.ForEach(s => ImageList.Images.Add(s, previewHandler.Icon));
            }
        }
        /// <summary>
        /// 关闭当前选中的文件
        /// </summary>
        /// <returns>是否成功关闭</returns>
        public bool ClosePackage()
        {
            if (this.SelectedNode == null)
                return false;

            // The package comes from the top node of the selection, so closing works from any
            // entry inside it.
            IPackage package = (this.SelectedNode.GetTopNode() as FileNodeBase).Package;

            return ClosePackage(package);
        }
        /// <summary>
        /// 关闭指定的文件
        /// </summary>
        /// <param name="package">文件包</param>
        /// <returns>是否成功关闭</returns>
        public bool ClosePackage(IPackage package)
        {
            // Search is reset first, so the match list never keeps nodes of a removed package.
            MainForm.InstanceForm.ResetSearch();
            var node = this.Nodes.Cast<FileNodeBase>().FirstOrDefault(s => s.Package == package);
            if (node == null)
                return false;

            // For a package node the status is Modified when any child changed, and the user must
            // confirm before losing those changes.
            if (node.NodeStatus != NodeStatus.Original)
            {
                if (!FunctionalForm.Question("包已修改，确定要继续关闭吗？"))
                    return false;

            }
            MainForm.InstanceForm.StatusLabel.Text = "正在关闭...";
            MainForm.InstanceForm.SetStatusProgress(0, 0);
            MainForm.Logger.LogStartInformation("正在关闭...");
            try
            {
                // Deletes the temporary folder recursively. Failures are swallowed, so the node is
                // removed either way.
                Directory.Delete(package.TempRoot, true);

            }
            catch (Exception) { }
            node.Remove();
            // Mono keeps a removed entry selected when the package's node itself was not.
            if (this.SelectedNode != null && this.SelectedNode.TreeView == null)
                this.SelectedNode = null;
            // Raises AfterSelect with null arguments so listeners refresh after the removal;
            // handlers must accept a null argument.
            this.OnAfterSelect(null);
            MainForm.Logger.LogTip("已关闭");

            MainForm.InstanceForm.SetStatusProgress(0, -1);
            MainForm.InstanceForm.SetStatusText(null);
            return true;
        }

        /// <summary>
        /// 获取已打开的文件
        /// </summary>
        /// <param name="filePath">文件名</param>
        /// <returns>文件对象，若未打开则返回空</returns>
        public IPackage GetOpenedPackage(string filePath)
        {
            // Uses the same case-insensitive path match as AddFile.
            var node = this.Nodes.Cast<PackageNode>().FirstOrDefault(s => string.Compare(filePath, s.Package.Path, true) == 0);
            if (node != null)
                return node.Package;
            return null;
        }

        private void InitDragDrop()
        {
            this.AllowDrop = true;
            this.ItemDrag += new ItemDragEventHandler(OpenedFileList_ItemDrag);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            DataObject data = drgevent.Data as DataObject;
            // Only file drop lists get the Link effect; any other data leaves Effect unchanged, so
            // the drop is refused.
            if (!data.ContainsFileDropList())
                return;
            drgevent.Effect = DragDropEffects.Link;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            DataObject data = drgevent.Data as DataObject;
            // Each path returned goes through AddFile, so each dropped file can show its own probe
            // and selection dialogs.
            data.GetAvailableFileItem(false, true, null).ForEach(s => AddFile(s));
        }


        /// <summary>
        /// When the entry's local file or folder exists, offers the temp root joined with the
        /// entry's DirectoryName and FileName. Otherwise, as for a package node or an entry with no
        /// local copy, offers the LocalFilePath of each direct child that exists. Nothing is
        /// dragged when no path is collected.
        /// </summary>
        void OpenedFileList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            DataObject data = new DataObject();
            var collection = new StringCollection();
            var fileNode = e.Item as FileNodeBase;
            if (fileNode.PackageEntry != null && (Directory.Exists(fileNode.PackageEntry.LocalFilePath) || File.Exists(fileNode.PackageEntry.LocalFilePath)))
                collection.Add(Path.Combine(fileNode.Package.TempRoot, Path.Combine(fileNode.PackageEntry.DirectoryName, fileNode.PackageEntry.FileName)));
            else
                foreach (var item in fileNode.Nodes.Cast<FileNodeBase>())
                {
                    if (Directory.Exists(item.PackageEntry.LocalFilePath) || File.Exists(item.PackageEntry.LocalFilePath))
                        collection.Add(item.PackageEntry.LocalFilePath);
                }

            if (collection.Count > 0)
            {
                data.SetFileDropList(collection);
                this.DoDragDrop(data, DragDropEffects.Copy);
            }

        }



        /// <summary>
        /// 判断是否有搜索的前向结果
        /// </summary>
        /// <remarks>注意，第一次搜索结果总是返回 false</remarks>
        public bool HasPrevSearchResult { get { return _searchNodeList != null && _searchNodeList.Count > 0 && _searchPosition > 0; } }
        /// <summary>
        /// 判断是否有搜索的后向结果
        /// </summary>
        /// <remarks>注意，第一次搜索结果如果并非全部，则总是返回 true</remarks>
        public bool HasNextSearchResult { get { return _searchNodeList != null && _searchNodeList.Count > 0 && _searchPosition < _searchNodeList.Count - 1; } }
        /// <summary>
        /// Search state: the last key, the matches in GetAllNodes order, and the cursor into them,
        /// which is -1 before the first step.
        /// </summary>
        string _searchKey;
        List<TreeNode> _searchNodeList;
        int _searchPosition;

        /// <summary>
        /// 开始搜索
        /// </summary>
        /// <param name="key">查找关键字</param>
        private void DoSearch(string key)
        {

            // A repeated key keeps the list and cursor so stepping continues; a repeated empty key
            // also clears the list.
            if (_searchKey == key)
            {
                if (key.IsNullOrEmpty())
                    _searchNodeList = null;
                return;
            }

            if (key.IsNullOrEmpty())
            {
                _searchNodeList = null;
                _searchKey = "";
                return;
            }


            MainForm.Logger.LogStartInformation("正在查找关键字 “" + key + "”...");
            _searchKey = key;
            var allNodes = this.GetAllNodes(null, true);
            // Matches are nodes whose text contains the key, ignoring case.
            _searchNodeList = allNodes.Where(s => s.Text.IndexOf(key, StringComparison.OrdinalIgnoreCase) != -1).ToList();
            // Starting at -1 makes the first SearchNext land on match 0.
            _searchPosition = -1;
            MainForm.Logger.LogTip("查找完毕，" + (_searchNodeList.Count > 0 ? "找到了 " + _searchNodeList.Count + " 个匹配的结果" : "没有找到任何结果") + "。");
        }


        public void SearchPrev(string key)
        {
            DoSearch(key);
            if (_searchNodeList != null && _searchNodeList.Count > 0)
            {
                // Clamped at the first match: at 0 the decrement gives -1, which is set back to 0,
                // so the selection stays put.
                _searchPosition--;
                _searchPosition = _searchPosition >= 0 ? _searchPosition : 0;
                this.SelectedNode = _searchNodeList[_searchPosition];
            }
        }
        public void SearchNext(string key)
        {
            DoSearch(key);
            if (_searchNodeList != null && _searchNodeList.Count > 0)
            {
                _searchPosition++;
                // Clamped at the last match: with 3 matches and the cursor at 2, the increment
                // gives 3, which is set back to 2.
                _searchPosition = _searchPosition < _searchNodeList.Count ? _searchPosition : _searchNodeList.Count - 1;
                this.SelectedNode = _searchNodeList[_searchPosition];
            }
        }


        /// <summary>
        /// 获取选中的文件的文件类型信息
        /// </summary>
        public IFileHandler SelectedHandler { get { if (this.SelectedNode == null) return null; return (this.SelectedNode as FileNodeBase).Package.Handler; } }

        /// <summary>
        /// 获取选中的文件
        /// </summary>
        public IPackage SelectedPackage
        {
            get
            {
                // The selection is assumed to be a FileNodeBase; any other node type would throw a
                // null reference here.
                if (this.SelectedNode != null)
                    return (this.SelectedNode as FileNodeBase).Package;
                return null;
            }
            set
            {
                // A null value is ignored and leaves the selection unchanged. Only root nodes are
                // searched, and an unknown package also leaves the selection as it was.
                if (value == null)
                    return;
                foreach (FileNodeBase item in this.Nodes)
                {
                    if (item.Package == value)
                    {
                        this.SelectedNode = item;
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// 获取选中的文件项
        /// </summary>
        public IPackageEntry SelectedPackageEntry { get { if (this.SelectedNode != null) return (this.SelectedNode as FileNodeBase).PackageEntry; return null; } }
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Designer-style setup: the tree fills its parent and draws black lines.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            // 
            // OpenedFileList
            // 
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LineColor = System.Drawing.Color.Black;
            this.ResumeLayout(false);

        }
    }
}
