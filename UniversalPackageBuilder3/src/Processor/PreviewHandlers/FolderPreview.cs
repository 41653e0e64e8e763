/*
 * A WinForms control that lists the children of one package node in a details list, with a fixed
 * "back" row on top. From there the user can add, replace, delete or export entries through the
 * toolbar or by drag-and-drop. UpdatePreview picks the node to show and rebuilds the rows, and
 * each row subscribes to its entry's Changed event so the status column stays current.
 * SyncNodeList handles NodeAdded/NodeRemoved by adding or removing only the rows that differ.
 * Dropping without Ctrl adds paths to the shown node; dropping with Ctrl replaces the single row
 * under the cursor when file/folder kind matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Interactive;
using FSLib.Windows.Win32;
using UniversalPackageBuilder3.Properties;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    /// <summary>
    /// 文件预览控件 － 显示文件或文件夹的详细信息
    /// </summary>
    public class FolderPreview : PreviewControlBase, IPreviewControl
    {
        /// <summary>
        /// Used by tsSave_Click only when exactly one non-directory entry is selected; its FileName
        /// is preset to that entry's name before showing.
        /// </summary>
        private SaveFileDialog _sfdSave = new SaveFileDialog { Title = "文件另存为...", Filter = "所有文件(*.*)|*.*" };

        /// <summary>
        /// Used by tsSave_Click for several entries or a directory; each entry is copied into the
        /// chosen folder under its own FileName.
        /// </summary>
        private FolderBrowserDialog _fbdExport = new FolderBrowserDialog
        {
            Description = "选择要保存选定的节点的文件夹"
        };

        private bool _isInDrag;

        /// <summary>
        /// tsReplace_Click picks this dialog or _ofdReplace depending on whether the selected entry
        /// is a directory.
        /// </summary>
        private FolderBrowserDialog _fbdReplace = new FolderBrowserDialog
        {
            Description = "要替换的是文件夹，请选择一个要替换其内容的目标文件夹。"
        };

        private OpenFileDialog _ofdReplace = new OpenFileDialog { Title = "打开新文件...", Filter = "所有文件(*.*)|*.*" };

        private FolderBrowserDialog _fbdAdd = new FolderBrowserDialog
        {
            Description = "选择要添加的文件夹。"
        };

        /// <summary>
        /// Multiselect lets tsAddFile_Click add each chosen file with its own AddFile call.
        /// </summary>
        private OpenFileDialog _ofdAdd = new OpenFileDialog { Title = "打开新文件...", Filter = "所有文件(*.*)|*.*", Multiselect = true };

        /// <summary>
        /// Lower-cased extensions that have a handler icon registered in imgList; AddNodeToList
        /// uses membership here to choose the row image, falling back to "file".
        /// </summary>
        private string[] _supportKeys;
        /// <summary>
        /// The node whose children are listed; UpdatePreview compares it by reference to skip
        /// rebuilding, and the add/import actions target its PackageEntry.
        /// </summary>
        private FileNodeBase _nodeBase;

        private FolderBrowserDialog _fbdImport = new FolderBrowserDialog
        {
            Description = "选择要导入的文件夹。"
        };

        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton tsImport;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsReplace;
        private ToolStripButton tsDelete;
        private ToolStripButton tsSave;
        private ListView fileList;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ImageList imgList;
        private ColumnHeader columnHeader5;
        private ToolStripDropDownButton tsAdd;
        private ToolStripMenuItem tsAddFile;
        private ToolStripMenuItem tsAddFolder;

        public FolderPreview()
        {
            // Must run first: every control and imgList used below is created inside
            // InitializeComponent.
            InitializeComponent();

            ClientSizeChanged += FolderPreview_ClientSizeChanged;
            fileList.DoubleClick += fileList_DoubleClick;

            AllowDrop = true;

            //初始化关联文件图标
            imgList.Images.Add("file", Resources.file);
            // These keys are referenced by AddNodeToList ("file", "folder") and by the back row in
            // UpdatePreview ("back").
            imgList.Images.Add("folder", Resources.folder_16);
            imgList.Images.Add("back", Resources.up_16);

            // Only handlers with an icon whose PreviewType is DetailFileNode contribute; each of
            // their extensions becomes an image key in lower case.
            var supports = ProcessorManager.PreviewHandlers.Where(s => s.Icon != null && s.PreviewType == NodeType.DetailFileNode).ToArray();
            foreach (IPreviewHandler item in supports)
                item.SupportExtensions.ForEach(s => imgList.Images.Add(s.ToLower(), item.Icon));

            // Built from the same handlers and the same lower-casing as the image keys above, so
            // any key AddNodeToList picks from this array exists in imgList.
            _supportKeys = supports.SelectMany(s => s.SupportExtensions).Select(s => s.ToLower()).ToArray();

            fileList.ItemDrag += fileList_ItemDrag;

            // Runs after the image setup; InitEvents also computes the initial toolbar enabled
            // state.
            InitEvents();
        }

        private void fileList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            //根据鼠标拖动，生成拖动列表
            if (fileList.SelectedItems.Count == 0)
                return;

            StringCollection sc = new StringCollection();
            // Rows whose Tag is not a FileNodeBase, including the back row, are dropped by
            // ExceptNull; of the rest, only those with a PackageEntry supply their LocalFilePath.
            sc.AddRange((from s in fileList.SelectedItems.Cast<ListViewItem>().Select(s => s.Tag as FileNodeBase).ExceptNull()
                         where s.PackageEntry != null
                         select s.PackageEntry.LocalFilePath).ToArray());
            // With no usable path, no drag operation is started.
            if (sc.Count == 0)
                return;

            DataObject data = new DataObject();
            data.SetFileDropList(sc);

            fileList.DoDragDrop(data, DragDropEffects.Copy);
        }

        private void fileList_DoubleClick(object sender, EventArgs e)
        {
            if (fileList.SelectedItems.Count == 0)
                return;

            // Only the first selected row counts; the back row has a null Tag, so it navigates to
            // the parent instead of switching nodes.
            var entry = fileList.SelectedItems[0].Tag as IPackageEntry;
            if (entry != null)
                MainForm.InstanceForm.SwitchNode(Package, entry);
            else //上层
                MainForm.InstanceForm.NavigateParent();
        }

        private void FolderPreview_ClientSizeChanged(object sender, EventArgs e)
        {
            // A non-empty list sizes columns to their content; an empty one sizes them to the
            // header text.
            fileList.AutoResizeColumns(fileList.Items.Count > 0 ? ColumnHeaderAutoResizeStyle.ColumnContent : ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        /// <summary>
        /// 根据节点状态更新相关显示信息
        /// </summary>
        private void UpdateStyleInfo(ListViewItem item)
        {
            // The back row carries no entry and is left unstyled; SubItems[4] is the status
            // column, fifth in the designer's column order.
            var node = item.Tag as IPackageEntry;
            if (node == null)
                return;

            // A status other than the four listed leaves the row's text and colour unchanged.
            switch (node.Status)
            {
                case NodeStatus.Original:
                    item.SubItems[4].Text = "<未修改>";
                    item.ForeColor = SystemColors.ControlText;
                    break;
                case NodeStatus.New:
                    item.SubItems[4].Text = "+ 新增";
                    item.ForeColor = Color.Blue;
                    break;
                case NodeStatus.Modified:
                    item.SubItems[4].Text = "* 已修改";
                    item.ForeColor = Color.Green;
                    break;
                case NodeStatus.Deleted:
                    item.SubItems[4].Text = "x 已删除";
                    item.ForeColor = Color.Red;
                    break;
            }
        }

        /// <summary>
        /// Ctrl at entry selects Link, which this control uses for replace mode, and Copy for add
        /// mode; data without a file drop list leaves Effect untouched, so the drop is refused.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);

            var data = drgevent.Data as DataObject;
            if (!data.ContainsFileDropList())
                return;
            drgevent.Effect = drgevent.IsCtrlPressed() ? DragDropEffects.Link : DragDropEffects.Copy;
            _isInDrag = true;
        }

        /// <summary>
        /// Effect is recomputed on every move because the user can press or release Ctrl mid-drag,
        /// switching between add and replace mode.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);

            if (!drgevent.IsCtrlPressed())
            {
                //添加模式
                drgevent.Effect = DragDropEffects.Copy;
                MainForm.InstanceForm.SetStatusText("添加拖放的文件或文件夹到当前节点");
                return;
            }

            //替换模式
            string[] paths = (drgevent.Data as DataObject).GetAvailableFileItem(true, true, null).ToArray();
            // Replace mode maps one dropped path onto one existing entry, so any other count is
            // refused.
            if (paths.Length != 1)
            {
                drgevent.Effect = DragDropEffects.None;
                MainForm.InstanceForm.SetStatusText("替换模式只能拖动一个文件或文件夹");
                return;
            }

            //获取鼠标下的节点
            Point pt = fileList.PointToClient(new Point(drgevent.X, drgevent.Y));
            var item = fileList.GetItemAt(pt.X, pt.Y);
            if (item != null)
            {
                // Selecting the row under the cursor shows which entry the drop will replace.
                fileList.SelectedItems.Clear();
                item.Selected = true;
            }
            else
            {
                drgevent.Effect = DragDropEffects.None;
                MainForm.InstanceForm.SetStatusText("替换模式：请拖动到要替换的文件或文件夹上。");
                return;
            }

            //判断拖动文件(夹)与节点属性相匹配
            var targetNode = item.Tag as IPackageEntry;
            if (targetNode == null)
            {
                drgevent.Effect = DragDropEffects.None;
                MainForm.InstanceForm.SetStatusText("替换模式：请拖动到要替换的文件或文件夹上。");
                return;
            }
            // XOR is true when exactly one side is a directory: dragging a folder onto a file row
            // gives true ^ false, so it is refused. The message names the kind the dragged item
            // matches, e.g. a file dragged over a folder row is told to go onto a file.
            if (Directory.Exists(paths[0]) ^ targetNode.IsDirectory)
            {
                drgevent.Effect = DragDropEffects.None;
                MainForm.InstanceForm.SetStatusText("替换模式：请拖动到要替换的" + (targetNode.IsDirectory ? "文件" : "文件夹") + "上。");
                return;
            }

            drgevent.Effect = DragDropEffects.Link;
            MainForm.InstanceForm.SetStatusText("替换指定的节点");
        }

        /// <summary>
        /// OnDragOver only sets Effect, so the drop repeats its own checks: replace mode again
        /// requires a row under the cursor whose Tag is an entry.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            //处理拖动添加文件(夹)
            bool replace = drgevent.IsCtrlPressed();
            string[] paths = (drgevent.Data as DataObject).GetAvailableFileItem(true, true, null).ToArray();

            Point pt = fileList.PointToClient(new Point(drgevent.X, drgevent.Y));
            if (replace)
            {
                //替换操作
                ListViewItem item = fileList.GetItemAt(pt.X, pt.Y);
                if (item == null)
                    return;

                var node = item.Tag as IPackageEntry;
                if (node == null)
                    return;

                // A folder replaces a directory entry through AddDirectory, after asking whether
                // files missing from the new folder should be deleted. A file replaces a file
                // entry by recording ReplacedFilePath. When the kinds differ, neither branch runs.
                if (node.IsDirectory && Directory.Exists(paths[0]))
                    _nodeBase.Package.AddDirectory(node, paths[0], false, null, Question("是否要删除目标文件夹而新文件夹中没有的文件？", true),
                        s => true, MainForm.InstanceForm.AddDirectoryCallback);

                if (!node.IsDirectory && File.Exists(paths[0]))
                    node.ReplacedFilePath = paths[0];
            }
            else
            {
                // Add mode puts every dropped path under the shown node: folders via AddDirectory
                // and anything else via AddFileNode, all inside one UI dispatcher scope that is
                // disposed after the last path.
                using (MainForm.CreateUIDispatcher(0, "正在添加..."))
                    paths.ForEach(s =>
                    {
                        if (Directory.Exists(s))
                            _nodeBase.Package.AddDirectory(_nodeBase.PackageEntry, s, true, null, false, null, MainForm.InstanceForm.AddDirectoryCallback);
                        else
                            MainForm.InstanceForm.AddFileNode(_nodeBase.Package, _nodeBase.PackageEntry, s, true);
                    });
            }

            // Reached after any add, and after a replace that found a row with an entry; the early
            // returns skip this message.
            MainForm.InstanceForm.SetStatusText("操作已经完成。");
        }

        public override void UpdatePreview()
        {
            base.UpdatePreview();

            var curNode = NodeBase;
            if (curNode == null)
                return;

            // A node with no children, such as a file, is shown through its parent, so the list
            // displays it among its siblings; a parent that is not a FileNodeBase becomes null and
            // leaves the list empty.
            if (curNode.Nodes.Count == 0 && curNode.Parent != null)
                curNode = curNode.Parent as FileNodeBase;

            // Re-showing the same node keeps the existing rows, which also avoids subscribing
            // every entry's Changed handler a second time.
            if (_nodeBase == curNode)
                return;
            _nodeBase = curNode;

            //解除原来注册的事件
            UnbindEvents();

            fileList.Items.Clear();
            if (_nodeBase == null)
                return;

            //从这里开始往下需要重新设置列表数据
            fileList.Items.Add(new ListViewItem(new[] { "", "<..>", "返回上层" }, "back"));

            MainForm.InstanceForm.SetStatusText("拖动文件或文件夹到列表中来添加指定项；拖动时按Ctrl替换指定文件。");

            //创建列表
            int i = 0;
            foreach (FileNodeBase item in _nodeBase.Nodes)
                fileList.Items.Add(AddNodeToList(item.PackageEntry, ref i));

            fileList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// 添加节点到列表中
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private ListViewItem AddNodeToList(IPackageEntry item, ref int index)
        {
            ListViewItem lvi;

            // index is shared by ref with the caller and incremented once per row. Directories get
            // empty size and offset cells.
            if (item.IsDirectory)
            {
                lvi = new ListViewItem(new[] { (++index).ToString(), item.FileName, "<文件夹>", "", "" }, "folder")
                {
                    Tag = item
                };
            }
            else
            {
                string extension = item.Extension.ToLower();
                // The offset is shown in hex with a 0x prefix, e.g. DataOffset 4096 becomes
                // "0x1000"; the extension is lower-cased before lookup, so "PNG" matches the key
                // "png" if a handler registered it.
                lvi = new ListViewItem(new[] { (++index).ToString(), item.FileName, item.Size.ToSizeDescription(), "0x" + item.DataOffset.ToString("X"), "" }, _supportKeys.Contains(extension) ? extension : "file")
                {
                    Tag = item
                };
            }

            // Every row added here subscribes once; UnbindEvents and the removal path in
            // SyncNodeList are the matching unsubscribes.
            item.Changed += PackageEntry_Changed;
            UpdateStyleInfo(lvi);

            return lvi;
        }

        private void UnbindEvents()
        {
            //解除每个子项的事件绑定
            foreach (ListViewItem item in fileList.Items)
            {
                var entry = item.Tag as IPackageEntry;
                if (entry != null)
                    entry.Changed -= PackageEntry_Changed;
            }
        }

        private void PackageEntry_Changed(object sender, EventArgs e)
        {
            //事件回调，更新样式信息
            var src = sender as IPackageEntry;

            // Rows are matched to the sender by reference; a sender no longer shown in the list is
            // ignored.
            var item = fileList.Items.Cast<ListViewItem>().Where(s => s.Tag != null).FirstOrDefault(s => (s.Tag as IPackageEntry) == src);
            if (item == null)
                return;

            UpdateStyleInfo(item);
        }

        protected override void RegisteEvents()
        {
            base.RegisteEvents();

            if (Package == null)
                return;

            // Root-level display has no CurrentEntry, so the package's own add/remove events are
            // watched instead; UnregisteEvents must take the same branch to detach from the same
            // source.
            if (CurrentEntry == null)
            {
                Package.NodeAdded += SyncNodeList;
                Package.NodeRemoved += SyncNodeList;
            }
            else
            {
                CurrentEntry.NodeAdded += SyncNodeList;
                CurrentEntry.NodeRemoved += SyncNodeList;
            }
        }

        /// <summary>
        /// 同步节点列表
        /// </summary>
        private void SyncNodeList(object sender, NodeEventArgs e)
        {
            // The sender is either an entry or the package itself, and its SubList is the
            // authoritative child list to compare the rows against.
            IEnumerable<IPackageEntry> nodes = null;
            var item = sender as IPackageEntry;
            if (item != null)
                nodes = item.SubList;
            else
                nodes = (sender as IPackage).SubList;

            // The back row is excluded by its null Tag; building the dictionary relies on each
            // entry appearing in at most one row.
            var itemsDic = fileList.Items.Cast<ListViewItem>().Where(s => s.Tag != null).ToDictionary(s => s.Tag as IPackageEntry, s => s);
            var packageEntries = itemsDic.Keys.ToArray();

            //先把新添加的项目加入进去。
            var list = nodes.Except(packageEntries);
            //“返回上层”一行不计入序号
            int index = fileList.Items.Count - 1;
            list.ForEach(s => fileList.Items.Add(AddNodeToList(s, ref index)));
            packageEntries.Except(nodes).ForEach(s =>
                                {
                                    // Unsubscribing before removing the row stops a removed entry
                                    // from calling back into this list.
                                    s.Changed -= PackageEntry_Changed;
                                    fileList.Items.Remove(itemsDic[s]);
                                });

            fileList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        protected override void UnregisteEvents()
        {
            base.UnregisteEvents();

            if (Package == null)
                return;

            if (CurrentEntry == null)
            {
                Package.NodeAdded -= SyncNodeList;
                Package.NodeRemoved -= SyncNodeList;
            }
            else
            {
                CurrentEntry.NodeAdded -= SyncNodeList;
                CurrentEntry.NodeRemoved -= SyncNodeList;
            }

        }

        private IPackageEntry[] SelectedEntry
        {
            // Excludes the back row, so callers get only real entries.
            get { return fileList.SelectedItems.Cast<ListViewItem>().Where(s => s.Tag != null).Select(s => s.Tag as IPackageEntry).ToArray(); }
        }

        private void InitEvents()
        {
            fileList.SelectedIndexChanged += fileList_SelectedIndexChanged;

            tsImport.Click += tsImport_Click;
            tsAddFile.Click += tsAddFile_Click;
            tsAddFolder.Click += tsAddFolder_Click;
            tsReplace.Click += tsReplace_Click;
            tsSave.Click += tsSave_Click;
            tsDelete.Click += tsDelete_Click;

            // Called with nulls to set the initial state: with nothing selected, Replace, Save and
            // Delete start disabled.
            fileList_SelectedIndexChanged(null, null);
        }

        private void tsDelete_Click(object sender, EventArgs e)
        {
            var sels = SelectedEntry;

            if (sels.Length == 0 || !Question("确定要标记这 {0} 个文件(夹)为删除？".SFormat(sels.Length), true))
                return;

            // MarkRemove is called on each selected entry; no rows are removed here.
            sels.ForEach(s => s.MarkRemove());
        }

        private void fileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The back row is not counted. For example, selecting the back row plus two entries
            // gives 2, which disables Replace and enables Save and Delete.
            int selCount = fileList.SelectedItems.Cast<ListViewItem>().Count(s => s.Tag != null);

            tsReplace.Enabled = selCount == 1;
            tsSave.Enabled = selCount > 0;
            tsDelete.Enabled = selCount > 0;
        }

        private void tsSave_Click(object sender, EventArgs e)
        {
            var sels = SelectedEntry;
            if (sels.Length == 0)
                return;

            if (sels.Length == 1 && !sels[0].IsDirectory)
            {
                _sfdSave.FileName = sels[0].FileName;
                if (_sfdSave.ShowDialog() != DialogResult.OK)
                    return;

                // Copies the entry's current file to the chosen name through a shell copy that
                // suppresses confirmation prompts.
                Explorer.ShellOperation(Handle, sels[0].CurrentFilePath, _sfdSave.FileName, "复制中...", UnsafeNativeMethods.FO.FO_COPY,
                        UnsafeNativeMethods.FOF.FOF_NOCONFIRMATION);
            }
            else
            {
                if (_fbdExport.ShowDialog() != DialogResult.OK)
                    return;

                // The shell file-operation API takes null-separated path lists, and
                // FOF_MULTIDESTFILES pairs each source with the destination at the same position.
                // Entries a and b exported to folder D give sources "a-path\0b-path" and targets
                // "D\a\0D\b".
                Explorer.ShellOperation(Handle, sels.Select(s => s.CurrentFilePath).Join("\0"),
                                        sels.Select(s => Path.Combine(_fbdExport.SelectedPath, s.FileName)).Join("\0"),
                                        "复制中...", UnsafeNativeMethods.FO.FO_COPY,
                                        UnsafeNativeMethods.FOF.FOF_MULTIDESTFILES);


            }
        }

        private void tsReplace_Click(object sender, EventArgs e)
        {
            var sels = SelectedEntry;

            // The button is enabled only when exactly one entry row is selected, which is what
            // this relies on.
            var selNode = sels[0];
            if (selNode == null)
                return;

            if (selNode.IsDirectory)
            {
                if (_fbdReplace.ShowDialog() != DialogResult.OK)
                    return;

                // Same AddDirectory form as the Ctrl-drop replace, with an always-true predicate
                // in place of null.
                selNode.Package.AddDirectory(selNode, _fbdReplace.SelectedPath, false, (x, y) => true,
                                         Question("是否删除原文件夹中存在而新文件夹中没有的文件？", true),
                                         s => true, MainForm.InstanceForm.AddDirectoryCallback);
            }
            else
            {
                if (_ofdReplace.ShowDialog() != DialogResult.OK)
                    return;

                // A file replacement only records the new source path on the entry; nothing is
                // copied here.
                selNode.ReplacedFilePath = _ofdReplace.FileName;
            }
        }

        private void tsAddFolder_Click(object sender, EventArgs e)
        {
            if (_fbdAdd.ShowDialog() != DialogResult.OK)
                return;

            // Same call as tsImport_Click except that the third argument is true, matching what a
            // drag-and-drop add passes.
            _nodeBase.Package.AddDirectory(_nodeBase.PackageEntry, _fbdAdd.SelectedPath, true, (x, y) => true, false, null, MainForm.InstanceForm.AddDirectoryCallback);
        }

        private void tsAddFile_Click(object sender, EventArgs e)
        {
            if (_ofdAdd.ShowDialog() != DialogResult.OK)
                return;

            // Each chosen file is added separately under the shown node with an always-true
            // callback.
            _ofdAdd.FileNames.ForEach(s => _nodeBase.Package.AddFile(_nodeBase.PackageEntry, s, () => true));
        }

        private void tsImport_Click(object sender, EventArgs e)
        {
            if (_fbdImport.ShowDialog() != DialogResult.OK)
                return;

            _nodeBase.Package.AddDirectory(_nodeBase.PackageEntry, _fbdImport.SelectedPath, false, (x, y) => true, false, null, MainForm.InstanceForm.AddDirectoryCallback);
        }

        protected override void Dispose(bool disposing)
        {
            // components holds imgList, which was constructed with this container.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the order of the five columns fixes the SubItems indices used by
        /// AddNodeToList and UpdateStyleInfo, and fileList takes its row images from imgList.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsImport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsAdd = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsAddFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.tsReplace = new System.Windows.Forms.ToolStripButton();
            this.tsDelete = new System.Windows.Forms.ToolStripButton();
            this.tsSave = new System.Windows.Forms.ToolStripButton();
            this.fileList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsImport,
            this.toolStripSeparator1,
            this.tsAdd,
            this.tsReplace,
            this.tsDelete,
            this.tsSave});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(557, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsImport
            // 
            this.tsImport.Image = Resources.folder_16;
            this.tsImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsImport.Name = "tsImport";
            this.tsImport.Size = new System.Drawing.Size(52, 22);
            this.tsImport.Text = "导入";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsAdd
            // 
            this.tsAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsAddFile,
            this.tsAddFolder});
            this.tsAdd.Image = Resources.plus_16;
            this.tsAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsAdd.Name = "tsAdd";
            this.tsAdd.Size = new System.Drawing.Size(61, 22);
            this.tsAdd.Text = "添加";
            // 
            // tsAddFile
            // 
            this.tsAddFile.Name = "tsAddFile";
            this.tsAddFile.Size = new System.Drawing.Size(152, 22);
            this.tsAddFile.Text = "文件(&F)...";
            // 
            // tsAddFolder
            // 
            this.tsAddFolder.Name = "tsAddFolder";
            this.tsAddFolder.Size = new System.Drawing.Size(152, 22);
            this.tsAddFolder.Text = "文件夹(&D)...";
            // 
            // tsReplace
            // 
            this.tsReplace.Image = Resources.Cut;
            this.tsReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsReplace.Name = "tsReplace";
            this.tsReplace.Size = new System.Drawing.Size(52, 22);
            this.tsReplace.Text = "替换";
            // 
            // tsDelete
            // 
            this.tsDelete.Image = Resources.delete_16;
            this.tsDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsDelete.Name = "tsDelete";
            this.tsDelete.Size = new System.Drawing.Size(52, 22);
            this.tsDelete.Text = "删除";
            // 
            // tsSave
            // 
            this.tsSave.Image = Resources.save_32;
            this.tsSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSave.Name = "tsSave";
            this.tsSave.Size = new System.Drawing.Size(52, 22);
            this.tsSave.Text = "另存";
            // 
            // fileList
            // 
            this.fileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.fileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileList.FullRowSelect = true;
            this.fileList.HideSelection = false;
            this.fileList.Location = new System.Drawing.Point(0, 25);
            this.fileList.Name = "fileList";
            this.fileList.Size = new System.Drawing.Size(557, 290);
            this.fileList.SmallImageList = this.imgList;
            this.fileList.TabIndex = 1;
            this.fileList.UseCompatibleStateImageBehavior = false;
            this.fileList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "索引";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "文件名";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "文件大小";
            this.columnHeader3.Width = 84;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "数据偏移";
            this.columnHeader4.Width = 75;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "状态";
            // 
            // imgList
            // 
            this.imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgList.ImageSize = new System.Drawing.Size(16, 16);
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FolderPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fileList);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FolderPreview";
            this.Size = new System.Drawing.Size(557, 315);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
