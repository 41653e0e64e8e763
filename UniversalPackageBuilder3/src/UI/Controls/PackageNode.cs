/*
 * Builds the root tree node for one package, with a DetailFileNode for each top-level file and a
 * FolderNode for each top-level folder, then expands it. It subscribes to the package's NodeAdded
 * and NodeRemoved events so that root-level changes are mirrored in the tree. Its status is
 * derived from its direct children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalPackageBuilder3.Processor;
using System.Windows.Forms;
using System.Drawing;

namespace UniversalPackageBuilder3.UI.Controls
{
    public class PackageNode : FileNodeBase
    {
        public PackageNode(IPackage package, IFileHandler handler)
        {
            this.NodeType = Controls.NodeType.PackageNode;
            this.Package = package;
            this.FileHandler = handler;
            // Uses the handler's full type name when the handler has an icon, matching the key
            // InitImageList registers; otherwise it uses the default package key.
            StateImageKey = SelectedImageKey = ImageKey = handler.Icon == null ? OpenedFileList.DefaultPackageImageKey : handler.GetType().FullName;
            this.Text = package.FileName;
            foreach (var item in package.SubList)
            {
                FileNodeBase node = null;
                if (!item.IsDirectory)
                    node = new DetailFileNode(item);
                else
                    node = new FolderNode(item);
                this.Nodes.Add(node);
            }
            this.Expand();
            package.NodeAdded+= new EventHandler<NodeEventArgs>(package_NodeAdded);
            package.NodeRemoved+= new EventHandler<NodeEventArgs>(package_NodeRemoved);
        }

        void package_NodeRemoved(object sender, NodeEventArgs e)
        {
            RemovePackageEntry(e.Node, e.ParentNode);
        }

        void package_NodeAdded(object sender, NodeEventArgs e)
        {
            AddPackageEntry(e.Node, e.ParentNode);
        }

        public IPackage Package { get; private set; }
        public void AddPackageEntry(IPackageEntry entry, IPackageEntry parent)
        {
            // Only root-level entries, those with a null parent, are handled here; all others are
            // ignored.
            if (entry == null || parent != null)
                return;
            FileNodeBase node;
            if (!entry.IsDirectory)
                node = new DetailFileNode(entry);
            else
                node = new FolderNode(entry);
            // Inserts before the first child whose entry compares greater, which keeps children
            // ordered when they are already sorted by CompareTo; if none is greater, the node is
            // appended.
            var insertPos = this.Nodes.Cast<FileNodeBase>().FirstOrDefault(s => s.PackageEntry.CompareTo(entry) > 0);
            if (insertPos == null)
                this.Nodes.Add(node);
            else
                this.Nodes.Insert(insertPos.Index, node);
        }
        public void RemovePackageEntry(IPackageEntry entry, IPackageEntry parent)
        {
            if (entry == null || parent != null)
                return;
            // Matches by reference; First throws InvalidOperationException when no child holds
            // that entry.
            this.Nodes.Cast<FileNodeBase>().First(s => s.PackageEntry == entry).Remove();
        }

        public IFileHandler FileHandler { get; set; }

        /// <summary>
        /// Modified when any direct child is New, Modified or Deleted, otherwise Original; a
        /// package never reports New or Deleted.
        /// </summary>
        public override NodeStatus NodeStatus
        {
            get
            {
                if (this.Nodes.Cast<FileNodeBase>().Any(s => s.NodeStatus != NodeStatus.Original))
                    return NodeStatus.Modified;
                return NodeStatus.Original;
            }
        }
    }
}
