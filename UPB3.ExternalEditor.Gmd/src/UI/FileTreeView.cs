/*
 * Shows one GmdFile as an editable tree rooted at a FileNode, whose NodeBase subclasses wrap the
 * model nodes and report what each may accept, remove or rename. Setting File rebuilds the tree,
 * and every edit goes through the selected node: the context menu, its shortcut keys, double-click
 * value editors and drag and drop. Copy and cut record a pending source node, and paste adds a
 * clone of its model node to the target through AcceptAdd, removing the source for a cut. Drops
 * use the same clone, add and remove path, keyed by a fresh Guid per drag. ExportToFile writes the
 * tree's text with one tab per depth level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.FishLib;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UPB3.ExternalEditor.Gmd.UI.Dialogs;
using UPB3.ExternalEditor.Gmd.UI.TreeNodes;

namespace UPB3.ExternalEditor.Gmd.UI
{
    public class FileTreeView : TreeView
    {
        public FileTreeView()
        {
            // This must run before the subscriptions below, because ctx and its menu items are
            // created inside it.
            InitializeComponent();
            NodeMouseDoubleClick += FileTreeView_NodeMouseDoubleClick;

            ctx.Opening += Ctx_Opening;
            ctxRename.Click += (s, e) => { Rename(); };
            ctxRemove.Click += (s, e) => { DeleteNode(); };
            ctxAdd.Click += (s, e) => { InsertNode(); };
            ctxCopy.Click += (s, e) =>
            {
                // Both slots are cleared first, so at most one of copy and cut is pending at any
                // time.
                _copySrc = _cutSrc = null;
                if (SelectedGmdNode == null)
                {
                    return;
                }
                _copySrc = SelectedNode as NodeBase;
            };
            ctxCut.Click += (s, e) =>
            {
                _copySrc = _cutSrc = null;
                if (SelectedGmdNode == null)
                {
                    return;
                }
                // A node that cannot be removed cannot be cut, because pasting a cut removes its
                // source.
                if (!(SelectedNode as NodeBase).CanRemove)
                {
                    return;
                }
                _cutSrc = SelectedNode as NodeBase;
            };
            ctxPaste.Click += (s, e) =>
            {
                // The copy source wins when set, otherwise the cut source is used.
                var item = _copySrc ?? _cutSrc;
                var dest = SelectedNode as NodeBase;
                // A cut node is not pasted onto itself or into its own subtree, as a drop there is
                // refused.
                if (IsInCutSubtree(dest))
                {
                    return;
                }
                // Nodes with an empty name skip the name check; a named node is refused if the
                // target already holds a child of that name.
                if (!item.Node.NodeName.IsNullOrEmpty())
                {
                    if (dest.Nodes.Cast<NodeBase>().Any(x => x.Node.NodeName == item.Node.NodeName))
                    {
                        MessageDialog.Information(this, "看起来指定节点下已经有同名的节点或属性了呢.....");
                        return;
                    }
                }
                // The model node is cloned, so the target gets its own subtree; the tree node that
                // AcceptAdd returns becomes the selection.
                SelectedNode = dest.AcceptAdd(item.Node.Clone() as GmdNodeBase);
                // A cut source is removed only after its clone is in place.
                if (_cutSrc != null)
                {
                    item.Remove();
                }
                // Both slots are cleared, so every paste needs a fresh copy or cut.
                _cutSrc = _copySrc = null;
            };

            // ItemDrag starts a drag, DragEnter and DragOver choose the effect, and DragDrop
            // applies it.
            AllowDrop = true;
            ItemDrag += FileTreeView_ItemDrag;
            DragEnter += FileTreeView_DragEnter;
            DragOver += FileTreeView_DragOver;
            DragDrop += FileTreeView_DragDrop;
        }

        /// <summary>
        /// A single dialog is reused for every export; its file name is reset on each call.
        /// </summary>
        SaveFileDialog _exportDialog = new SaveFileDialog
        {
            Title = "导出为文本文件",
            Filter = "文本文件(*.txt)|*.txt"
        };

        /// <summary>
        /// With no path, a save dialog asks for one. An empty tree, a cancelled dialog or an empty
        /// name writes nothing. Otherwise each node becomes one line, its Text prefixed by one tab
        /// per level, e.g. root "a.gmd" with child "[x]   1" gives "a.gmd" then "\t[x]   1".
        /// </summary>
        public void ExportToFile(string path = null)
        {
            if (Nodes.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(path))
            {
                // File is this view's GmdFile property here, not System.IO.File; the proposed name
                // is its path plus ".txt".
                _exportDialog.FileName = File.FilePath + ".txt";
                if (_exportDialog.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return;
                }
                path = _exportDialog.FileName;
            }
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            var result = Nodes.OfType<TreeNode>().SelectMany(s => NodeToString("", s)).ToList();
            IOUtility.WriteAllLines(path, result.ToArray());
        }

        /// <summary>
        /// Depth-first, parent before children: yields the node's line, then every child's lines
        /// with one more tab added to the prefix.
        /// </summary>
        IEnumerable<string> NodeToString(string prefix, TreeNode node)
        {
            yield return prefix + node.Text;
            foreach (TreeNode n in node.Nodes)
            {
                foreach (var item in NodeToString(prefix + "\t", n))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Only data that is a Guid equal to _dragGuid is accepted, that is a drag started by this
        /// view's ItemDrag; files and other data get None. The checks run on each move, because the
        /// node under the cursor and the Ctrl state both change.
        /// </summary>
        void FileTreeView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Guid)) && (Guid)e.Data.GetData(typeof(Guid)) == _dragGuid)
            {
                var src = _dragSrc;
                // e.X and e.Y are screen coordinates; GetNodeAt needs client coordinates.
                var pt = PointToClient(new System.Drawing.Point(e.X, e.Y));
                var dest = GetNodeAt(pt) as NodeBase;
                if (dest == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                // A drag without Ctrl is a move, so it is refused when the source cannot be removed.
                if (!e.IsCtrlPressed() && !src.CanRemove)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                // Refused: the source itself, its current parent, any node inside the source's
                // subtree, or a target whose CanAccept rejects the source's model node.
                if (src == dest || (src.Parent == dest) || (dest.IsDescendantOf(src)) || !dest.CanAccept(src.Node))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                // The target under the cursor is selected while hovering, so the selection follows
                // the drag.
                SelectedNode = dest;
                // Ctrl gives Copy, otherwise Move; DragDrop reads this effect to decide whether to
                // remove the source.
                e.Effect = e.IsCtrlPressed() ? DragDropEffects.Copy : DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Runs only where DragEnter or DragOver left an effect other than None, so the target has
        /// already passed their checks. _dragSrc is cleared first, so a later drop of other data
        /// finds it null.
        /// </summary>
        private void FileTreeView_DragDrop(object sender, DragEventArgs e)
        {
            var item = _dragSrc;
            var pt = PointToClient(new System.Drawing.Point(e.X, e.Y));
            var dest = GetNodeAt(pt) as NodeBase;
            _dragSrc = null;
            // Dropped files carry no source node; they are left to the control that holds this view.
            if (item == null)
            {
                return;
            }
            // Same sibling-name rule as paste: an empty name skips it.
            if (!item.Node.NodeName.IsNullOrEmpty())
            {
                if (dest.Nodes.Cast<NodeBase>().Any(s => s.Node.NodeName == item.Node.NodeName))
                {
                    MessageDialog.Information(this, "看起来指定节点下已经有同名的节点或属性了呢.....");
                    return;
                }
            }
            SelectedNode = dest.AcceptAdd(item.Node.Clone() as GmdNodeBase);
            // A copy leaves the source in place; only a move removes it, after the clone has been
            // added.
            if (e.Effect == DragDropEffects.Move)
            {
                item.Remove();
            }
        }

        /// <summary>
        /// Applies the same checks as DragOver, so the cursor gets the right effect as soon as it
        /// enters, before any DragOver.
        /// </summary>
        void FileTreeView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Guid)) && (Guid)e.Data.GetData(typeof(Guid)) == _dragGuid)
            {
                var src = _dragSrc;
                System.Drawing.Point pt = PointToClient(new System.Drawing.Point(e.X, e.Y));
                var dest = GetNodeAt(pt) as NodeBase;
                if (dest == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                if (!e.IsCtrlPressed() && !src.CanRemove)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                if (src == dest || (src.Parent == dest) || (dest.IsDescendantOf(src)) || !dest.CanAccept(src.Node))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                if (dest != null)
                {
                    SelectedNode = dest;
                }
                e.Effect = e.IsCtrlPressed() ? DragDropEffects.Copy : DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Backing field of File; the tree is rebuilt only when it changes.
        /// </summary>
        GmdFile _file;

        /// <summary>
        /// Filled in InitializeComponent with the image keys file, node, array, property and
        /// arrayitem.
        /// </summary>
        ImageList icons;
        /// <summary>
        /// Node being dragged: set in ItemDrag, cleared at the start of DragDrop.
        /// </summary>
        NodeBase _dragSrc = null;
        /// <summary>
        /// Pending copy source; copy, cut and paste each reset it along with _cutSrc.
        /// </summary>
        NodeBase _copySrc = null;
        NodeBase _cutSrc = null;
        /// <summary>
        /// Replaced on each drag, so data from an earlier drag never matches.
        /// </summary>
        Guid _dragGuid;

        /// <summary>
        /// 指定节点是否为剪切中的节点或其子节点
        /// </summary>
        bool IsInCutSubtree(NodeBase node)
        {
            return node == _cutSrc || node.IsDescendantOf(_cutSrc);
        }

        /// <summary>
        /// Assigning the same instance does nothing. Otherwise the tree is cleared; a non-null file
        /// gets a single FileNode root, which is expanded and selected, and null leaves the tree
        /// empty.
        /// </summary>
        public GmdFile File
        {
            get { return _file; }
            set
            {
                if (_file == value)
                {
                    return;
                }
                Nodes.Clear();
                _file = value;
                if (value != null)
                {
                    Nodes.Add(new FileNode(value));
                    ExpandAll();
                    SelectedNode = Nodes[0];
                }
            }
        }
        /// <summary>
        /// The model node behind the selected tree node, or null when nothing is selected.
        /// </summary>
        public GmdNodeBase SelectedGmdNode
        {
            get
            {
                if (SelectedNode == null)
                {
                    return null;
                }
                return (SelectedNode as NodeBase).Node;
            }
        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends; both Move and Copy are offered, and the handlers
        /// narrow them to one.
        /// </summary>
        private void FileTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var it = e.Item as NodeBase;
            _dragSrc = null;
            _dragGuid = Guid.NewGuid();
            if (it != null)
            {
                _dragSrc = it;

                DoDragDrop(_dragGuid, DragDropEffects.Move | DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Needs a model node, CanRename and a non-empty name; the dialog starts with the current
        /// name, and sel.Rename runs only on OK.
        /// </summary>
        private void Rename()
        {
            var sel = SelectedNode as NodeBase;
            var node = sel?.Node;
            if (node == null)
            {
                return;
            }
            if (!sel.CanRename)
            {
                return;
            }
            if (node.NodeName.IsNullOrEmpty())
            {
                return;
            }
            using (var diag = new RenameNode { OriginalName = node.NodeName })
            {
                if (diag.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    sel.Rename(diag.NewName);
                }
            }
        }

        /// <summary>
        /// Removes without confirmation, and only when CanRemove allows it.
        /// </summary>
        private void DeleteNode()
        {
            var sel = SelectedNode as NodeBase;
            var node = sel?.Node;
            if (node == null)
            {
                return;
            }
            if (!sel.CanRemove)
            {
                return;
            }
            sel.Remove();
        }

        /// <summary>
        /// No dialog for arrays or array elements: an array gets a new element holding one empty
        /// GmdNode, and an element gets one empty GmdNode. Otherwise the dialog's type picks the
        /// model: Data gives a named GmdNode, Array gives a named array holding one such element,
        /// Buffer gives an attribute holding the dialog's bytes, and any other type an attribute
        /// holding its Value. The new node is selected.
        /// </summary>
        private void InsertNode()
        {
            var sel = SelectedNode as NodeBase;
            var node = sel?.Node;
            if (node == null)
            {
                return;
            }
            if (!sel.CanAddElement)
            {
                return;
            }
            if (node is GmdArray)
            {
                GmdArrayElement ele = new GmdArrayElement();
                ele.AddNode(new GmdNode());
                SelectedNode = sel.AcceptAdd(ele);
                return;
            }
            if (node is GmdArrayElement)
            {
                SelectedNode = sel.AcceptAdd(new GmdNode());
                return;
            }
            using (var diag = new AddGmdNode())
            {
                if (diag.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (diag.NodeType == GmdNodeType.Data)
                {
                    SelectedNode = sel.AcceptAdd(new GmdNode(diag.NodeName));
                }
                else if (diag.NodeType == GmdNodeType.Array)
                {
                    var arr = new GmdArray(diag.NodeName);
                    var ele = new GmdArrayElement();
                    ele.AddNode(new GmdNode());
                    arr.AddNode(ele);
                    SelectedNode = sel.AcceptAdd(arr);
                }
                else if (diag.NodeType == GmdNodeType.Buffer)
                {
                    SelectedNode = sel.AcceptAdd(new GmdAttribute(diag.NodeName, GmdNodeType.Buffer, diag.Buffer));
                }
                else
                {
                    SelectedNode = sel.AcceptAdd(new GmdAttribute(diag.NodeName, diag.NodeType, diag.Value));
                }
            }
        }

        /// <summary>
        /// Cancelled with no selection or on the file root, so the root offers neither the menu nor
        /// its shortcuts, since ProcessCmdKey runs this too. Copy is never disabled here.
        /// </summary>
        private void Ctx_Opening(object sender, CancelEventArgs e)
        {
            var sel = SelectedNode as NodeBase;
            if (sel == null || sel is FileNode)
            {
                e.Cancel = true;
                return;
            }
            ctxAdd.Enabled = sel.CanAddElement;
            ctxRename.Enabled = sel.CanRename;
            // Paste is enabled only when the pending node is one this target accepts, and not for a
            // cut node onto itself or into its own subtree.
            ctxPaste.Enabled = sel.CanAccept((_cutSrc ?? _copySrc)?.Node) && !IsInCutSubtree(sel);
            // Cut and Remove share CanRemove, because a pasted cut removes its source.
            ctxCut.Enabled = sel.CanRemove;
            ctxRemove.Enabled = sel.CanRemove;
        }

        /// <summary>
        /// Mono does not run the shortcut keys of a context menu that is not open, so they are run
        /// here, after the same checks as opening the menu.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The key must equal an item's ShortcutKeys exactly, e.g. Ctrl+C finds ctxCopy, Insert
            // ctxAdd, F2 ctxRename.
            var item = ctx.Items.OfType<ToolStripMenuItem>().FirstOrDefault(s => s.ShortcutKeys == keyData);
            if (item == null)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
            var e = new CancelEventArgs();
            Ctx_Opening(ctx, e);
            if (!e.Cancel && item.Enabled)
            {
                item.PerformClick();
            }
            // A matched key is consumed even when the menu is cancelled or the item disabled, so
            // it never reaches the base TreeView.
            return true;
        }

        /// <summary>
        /// Acts only on attribute nodes and picks the editor by type: Buffer, Bool, or the common
        /// editor for every other type. The value is written back only on OK.
        /// </summary>
        private void FileTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var node = SelectedNode;
            if (node == null)
            {
                return;
            }
            if (!(node is AttributeNode))
            {
                return;
            }
            var attr = ((node as AttributeNode).Node) as GmdAttribute;
            var dataType = attr.NodeType;
            if (dataType == GmdNodeType.Buffer)
            {
                using (var diag = new DataBufferEditor(attr))
                {
                    if (diag.ShowDialog() == DialogResult.OK)
                    {
                        attr.Value = diag.Value;
                    }
                }
            }
            else if (dataType == GmdNodeType.Bool)
            {
                using (var diag = new DataBoolEditor(attr))
                {
                    if (diag.ShowDialog() == DialogResult.OK)
                    {
                        attr.Value = diag.Value;
                    }
                }
            }
            else
            {
                using (var diag = new DataCommonEditor(attr))
                {
                    if (diag.ShowDialog() == DialogResult.OK)
                    {
                        attr.Value = diag.Value;
                    }
                }
            }
        }

        #region Designer
        /// <summary>
        /// ProcessCmdKey finds ctx's items through the ShortcutKeys set on them in
        /// InitializeComponent.
        /// </summary>
        IContainer components;
        ContextMenuStrip ctx;
        ToolStripMenuItem ctxAdd;
        ToolStripMenuItem ctxCopy;
        ToolStripMenuItem ctxCut;
        ToolStripMenuItem ctxPaste;
        ToolStripSeparator toolStripSeparator1;
        ToolStripMenuItem ctxRename;
        ToolStripMenuItem ctxRemove;

        /// <summary>
        /// Loads the icons from resources, with index 0 keyed "file" as the default image. Builds
        /// the context menu in the order Add, Copy, Cut, Paste, Remove, separator, Rename, with
        /// their shortcut keys, and attaches it as this view's ContextMenuStrip.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(FileTreeView));
            icons = new System.Windows.Forms.ImageList(components);
            ctx = new System.Windows.Forms.ContextMenuStrip(components);
            ctxAdd = new ToolStripMenuItem();
            ctxCopy = new ToolStripMenuItem();
            ctxCut = new ToolStripMenuItem();
            ctxPaste = new ToolStripMenuItem();
            ctxRemove = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            ctxRename = new ToolStripMenuItem();
            ctx.SuspendLayout();
            SuspendLayout();

            icons.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("icons.ImageStream");
            icons.TransparentColor = System.Drawing.Color.Transparent;
            icons.Images.SetKeyName(0, "file");
            icons.Images.SetKeyName(1, "node");
            icons.Images.SetKeyName(2, "array");
            icons.Images.SetKeyName(3, "property");
            icons.Images.SetKeyName(4, "arrayitem");

            ctx.Items.AddRange(new ToolStripItem[] { ctxAdd, ctxCopy, ctxCut, ctxPaste, ctxRemove, toolStripSeparator1, ctxRename });
            ctx.Name = "ctx";
            ctx.Size = new System.Drawing.Size(163, 142);

            ctxAdd.Name = "ctxAdd";
            ctxAdd.ShortcutKeys = Keys.Insert;
            ctxAdd.Size = new System.Drawing.Size(162, 22);
            ctxAdd.Text = "添加(&A)";

            ctxCopy.Name = "ctxCopy";
            ctxCopy.ShortcutKeys = Keys.Control | Keys.C;
            ctxCopy.Size = new System.Drawing.Size(162, 22);
            ctxCopy.Text = "复制(&C)";

            ctxCut.Name = "ctxCut";
            ctxCut.ShortcutKeys = Keys.Control | Keys.X;
            ctxCut.Size = new System.Drawing.Size(162, 22);
            ctxCut.Text = "剪切(C)";

            ctxPaste.Name = "ctxPaste";
            ctxPaste.ShortcutKeys = Keys.Control | Keys.V;
            ctxPaste.Size = new System.Drawing.Size(162, 22);
            ctxPaste.Text = "粘贴(&P)";

            ctxRemove.Name = "ctxRemove";
            ctxRemove.ShortcutKeys = Keys.Delete;
            ctxRemove.Size = new System.Drawing.Size(162, 22);
            ctxRemove.Text = "删除(&D)";

            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(159, 6);

            ctxRename.Name = "ctxRename";
            ctxRename.ShortcutKeyDisplayString = "";
            ctxRename.ShortcutKeys = Keys.F2;
            ctxRename.Size = new System.Drawing.Size(162, 22);
            ctxRename.Text = "重命名(&R)";

            ContextMenuStrip = ctx;
            FullRowSelect = true;
            ImageIndex = 0;
            ImageList = icons;
            LineColor = System.Drawing.Color.Black;
            SelectedImageIndex = 0;
            ctx.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
