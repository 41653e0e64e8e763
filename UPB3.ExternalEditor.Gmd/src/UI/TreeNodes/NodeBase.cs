/*
 * Builds a Windows Forms tree that mirrors a parsed GMD file. Each tree entry wraps one file item,
 * or the file itself at the root when the item is null, and creates entries for that item's
 * children. The constructor sets the label, the image key and the menu permission flags from the
 * item's runtime type. It also subscribes to the item's StateChanged event so the entry turns red
 * while the item is marked changed. CanAccept, AcceptAdd, Remove and Rename keep the data model
 * and the tree in step: they decide whether an item may be added, insert or detach it in both
 * places, and update names and labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace UPB3.ExternalEditor.Gmd.UI.TreeNodes
{
    class NodeBase : System.Windows.Forms.TreeNode
    {
        /// <summary>
        /// Null for the root entry built without an item; the editing methods below then fall back
        /// to File.Root.
        /// </summary>
        public GmdNodeBase Node { get; set; }

        public GmdFile File { get; set; }

        public NodeBase(GmdFile file, GmdNodeBase node)
        {
            // All four permissions start off, so an item whose type none of the branches below
            // match gets no menu actions and keeps an empty label.
            CanAddElement = false;
            CanRemove = false;
            CanRename = false;
            CanCopy = false;
            File = file;
            Node = node;
            if (node == null)
            {
                //Root
                Text = Path.GetFileName(file.FilePath);
                ImageKey = SelectedImageKey = "file";
                //添加子节点
                if (file.Root is GmdNode)
                {
                    // Only the root item's children get entries; the root item itself is
                    // represented by this file entry.
                    AppendChildren(this, (file.Root as GmdNode).Nodes);
                }
                else if (file.Root is GmdArray)
                {
                    //嗯，这不可能吧
                    AppendChildren(this, (file.Root as GmdArray).Nodes.Cast<GmdNodeBase>().ToList());
                }
                CanAddElement = true;
            }
            else if (node is GmdNode)
            {
                // An item with an empty name is shown with the placeholder label instead of a
                // blank one.
                Text = node.NodeName.DefaultForEmpty("<数组节点>");
                ImageKey = SelectedImageKey = "node";
                AppendChildren(this, (node as GmdNode).Nodes);
                //任何节点都可以删除
                CanRemove = true;
                //非数组节点可以改名
                CanRename = !node.NodeName.IsNullOrEmpty();
                CanCopy = true;
                CanAddElement = true;
            }
            else if (node is GmdAttribute)
            {
                Text = node.NodeName;
                ImageKey = SelectedImageKey = "property";
                //任何节点都可以删除
                CanRemove = true;
                //Attribute可以改名
                CanRename = true;
                CanCopy = true;
            }
            else if (node is GmdArray)
            {
                Text = node.NodeName;
                ImageKey = SelectedImageKey = "array";
                CanCopy = true;
                CanRemove = true;
                CanAddElement = true;
                CanRename = true;
            }
            else if (node is GmdArrayElement)
            {
                Text = "<数组节点>";
                ImageKey = SelectedImageKey = "arrayelement";
                CanCopy = true;
                CanRemove = true;
                CanAddElement = true;
            }

            if (node == null)
            {
                // The handler reads File and Node when the event fires, so it uses whatever those
                // properties hold at that moment.
                file.Root.StateChanged += (s, e) => ForeColor = File.Root.IsChanged ? Color.Red : SystemColors.ControlText;
            }
            else
            {
                node.StateChanged += (s, e) => ForeColor = Node.IsChanged ? Color.Red : SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Each child becomes an entry of the class matching its runtime type, and that entry
        /// builds its own children in turn, so one call builds a whole subtree. An item of any
        /// other type throws and stops the loop partway, leaving the earlier children already
        /// added.
        /// </summary>
        protected void AppendChildren(NodeBase parent, List<GmdNodeBase> list)
        {
            foreach (var child in list)
            {
                if (child is GmdAttribute)
                {
                    parent.Nodes.Add(new AttributeNode(File, child));
                }
                else if (child is GmdNode)
                {
                    parent.Nodes.Add(new GmdTreeNode(File, child));
                }
                else if (child is GmdArray)
                {
                    parent.Nodes.Add(new ArrayNode(File, child));
                }
                else if (child is GmdArrayElement)
                {
                    parent.Nodes.Add(new ElementNode(File, child));
                }
                else
                {
                    throw new System.Exception("为毛会跑到这里来？？");
                }
            }
        }

        /// <summary>
        /// 节点注释。
        /// </summary>
        public string Remark { get; protected set; }

        /// <summary>
        /// 节点可以添加子元素。
        /// 本来在 MenuStrip.Opening 里用 is 判断就行了。__(:з」∠)_
        /// </summary>
        public bool CanAddElement { get; protected set; }

        /// <summary>
        /// 如果可以则菜单中出现“删除当前节点”
        /// </summary>
        public bool CanRemove { get; protected set; }

        /// <summary>
        /// 如果可以则菜单中出现“重命名...”
        /// </summary>
        public bool CanRename { get; protected set; }

        /// <summary>
        /// 如果可以则菜单中出现Copy
        /// </summary>
        public bool CanCopy { get; protected set; }

        /// <summary>
        /// 节点通过收到的 node。
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool CanAccept(GmdNodeBase node)
        {
            // A null item is refused before any type checks.
            if (node == null) return false;
            // The root entry has a null Node, so it takes what the file's root item takes.
            var target = Node ?? File.Root;

            // For example, an element dropped on an array entry is accepted, but the same element
            // dropped on a named node is refused.
            if (node is GmdArrayElement)
                return target is GmdArray;
            if (node is GmdNode && (node.NodeName.IsNullOrEmpty()))
            {
                //如果是数组节点（没有NodeName）只能添加到GmdArrayElement里
                return target is GmdArrayElement;
            }

            //其它节点只能添加到GmdNode里
            return target is GmdNode;
        }

        /// <summary>
        /// 节点添加核准的节点。
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public NodeBase AcceptAdd(GmdNodeBase node)
        {
            // As in CanAccept, the root entry adds to the file's root item.
            var target = Node ?? File.Root;
            // The model call is chosen by the target's type; when the target is an array, the
            // explicit cast throws for anything that is not a GmdArrayElement.
            if (target is GmdNode)
                (target as GmdNode).AddNode(node);
            else if (target is GmdArrayElement)
                (target as GmdArrayElement).AddNode(node);
            else if (target is GmdArray)
                (target as GmdArray).AddNode((GmdArrayElement)node);

            // Both the parent and the new item are marked so that each tree entry listening to
            // them turns red; the new item's entry is made first, so that it is listening.
            AppendChildren(this, new List<GmdNodeBase> { node });
            target.MarkChanged();
            node.MarkChanged();

            // AppendChildren adds at the end, so the last child is the new entry; it is expanded
            // so its subtree shows at once and is then returned.
            var last = Nodes.Cast<NodeBase>().LastOrDefault();
            if (last != null)
                last.ExpandAll();

            return last;
        }

        /// <summary>
        /// 节点被从树中删除。
        /// </summary>
        public void Remove()
        {
            // Callers must check CanRemove; the root entry and items of unmatched types throw
            // here.
            if (!CanRemove)
                throw new System.InvalidOperationException();

            // The root entry has a null Node, so for a direct child of the root the file's root
            // item is the parent.
            var parent = (Parent as NodeBase).Node ?? File.Root;

            // The removal call is chosen by the parent item's type, mirroring the dispatch in
            // AcceptAdd.
            if (parent is GmdNode)
                (parent as GmdNode).RemoveNode(Node);
            else if (parent is GmdArray)
                (parent as GmdArray).RemoveNode(Node as GmdArrayElement);
            else if (parent is GmdArrayElement)
                (parent as GmdArrayElement).RemoveNode(Node);

            // The parent is marked rather than the removed item, because the removed item's entry
            // is about to leave the tree.
            parent.MarkChanged();

            // This removes only the tree entry; the model removal has already been done above.
            base.Remove();
        }

        /// <summary>
        /// 节点重命名。
        /// </summary>
        /// <param name="name"></param>
        public void Rename(string name)
        {
            // Unnamed items cannot be renamed, and an empty or unchanged name is ignored without
            // marking anything.
            if (Node.NodeName.IsNullOrEmpty()
                || name.IsNullOrEmpty()
                || Node.NodeName == name)
                return;

            //暂时用<>来包起来表示匿名数组节点
            bool anonymous = Node.NodeName.StartsWith("<");

            // For example, renaming "<abc>" to "xyz" gives "<xyz>" and keeps the angle brackets,
            // while renaming "abc" gives "xyz".
            Node.NodeName = (anonymous ? "<" : "") + name + (anonymous ? ">" : "");
            Node.MarkChanged();
            // RefreshValue is virtual, so subclasses can show more than the name in the label.
            RefreshValue();
        }

        /// <summary>
        /// 刷新值，给重载用。
        /// </summary>
        protected virtual void RefreshValue()
        {
            Text = Node.NodeName;
        }

        /// <summary>
        /// 节点克隆
        /// </summary>
        /// <returns></returns>
        public GmdNodeBase Copy()
        {
            // The result is cast with as, so it is null if Clone returns something that is not a
            // GmdNodeBase.
            return Node.Clone() as GmdNodeBase;
        }
    }
}
