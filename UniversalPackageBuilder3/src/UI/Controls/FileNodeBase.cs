/*
 * Builds a tree of nodes that mirrors a package's entries. Folder nodes create child nodes for
 * their sub-entries recursively, then follow the entry's NodeAdded and NodeRemoved events to keep
 * their children in step. Every node colors itself from its entry's Status and recolors when
 * StatusChanged fires. Nodes find their owning package by walking up to a PackageNode ancestor,
 * and search downward through folders by entry reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3.Processor;
using System.IO;

namespace UniversalPackageBuilder3.UI.Controls
{
    public class DetailFileNode : FileNodeBase
    {
        public DetailFileNode(IPackageEntry entry)
        {
            this.PackageEntry = entry;
            this.NodeType = NodeType.DetailFileNode;
            // The icon key is the lowercased extension when ProcessorManager accepts it, so ".TXT"
            // and ".txt" share one image; otherwise the default file image is used.
            this.SelectedImageKey = this.ImageKey = ProcessorManager.IsExtensionIconValid(entry.Extension) ? entry.Extension.ToLower() : OpenedFileList.DefaultFileImageKey;
            this.Text = entry.FileName;
        }
    }

    public abstract class FileNodeBase : TreeNode
    {
        IPackageEntry _packageEntry;
        public IPackageEntry PackageEntry
        {
            get { return _packageEntry; }
            set
            {
                // Reassigning the same entry returns early, so the handler is not subscribed
                // twice. The old entry is unsubscribed before switching, and a null value leaves
                // the color as it was.
                if (value == _packageEntry) return;
                if (_packageEntry != null) _packageEntry.StatusChanged -= new EventHandler(value_StatusChanged);
                _packageEntry = value;
                if (value == null) return;
                value.StatusChanged += new EventHandler(value_StatusChanged);
                this.RefreshStyle();
            }
        }

        void value_StatusChanged(object sender, EventArgs e)
        {
            this.RefreshStyle();
        }


        public virtual NodeType NodeType { get; protected set; }

        public virtual NodeStatus NodeStatus
        {
            get
            {
                return this.PackageEntry.Status;
            }
        }

        protected void RefreshStyle()
        {
            // Statuses other than the four listed keep the current ForeColor.
            switch (this.PackageEntry.Status)
            {
                case NodeStatus.Original:
                    this.ForeColor = SystemColors.ControlText;
                    break;
                case NodeStatus.New:
                    this.ForeColor = Color.Blue;
                    break;
                case NodeStatus.Modified:
                    this.ForeColor = Color.Red;
                    break;
                case NodeStatus.Deleted:
                    this.ForeColor = Color.Gray;
                    break;
                default:
                    break;
            }
        }


        public PackageNode GetPackageNode()
        {
            FileNodeBase parent = this;
            // Walks Parent links upward from this node until it reaches a PackageNode, which may
            // be the node itself.
            while (!(parent is PackageNode))
            {
                parent = parent.Parent as FileNodeBase;
            }
            return parent as PackageNode;
        }

        public virtual IPackage Package
        {
            get
            {
                return this.GetPackageNode().Package;
            }
        }

        /// <summary>
        /// Depth-first search that compares entries by reference. Only FolderNode children are
        /// descended into, and null is returned when nothing matches.
        /// </summary>
        public FileNodeBase FindNode(IPackageEntry entry)
        {
            foreach (FileNodeBase node in this.Nodes)
            {
                if (node.PackageEntry == entry) return node;
                if (node is FolderNode)
                {
                    FileNodeBase found = node.FindNode(entry);
                    if (found != null) return found;
                }
            }
            return null;
        }
    }

    public class FolderNode : FileNodeBase
    {
        public FolderNode(IPackageEntry entry)
        {
            this.PackageEntry = entry;
            this.NodeType = NodeType.FolderNode;
            this.SelectedImageKey = OpenedFileList.DefaultFolderOpenImageKey;
            this.ImageKey = OpenedFileList.DefaultFolderImageKey;
            // Shows only the last path segment, so an entry named a\b\c displays as c.
            this.Text = Path.GetFileName(entry.FileName);
            foreach (IPackageEntry item in entry.SubList)
            {
                FileNodeBase node = null;
                if (item.IsDirectory)
                    node = new FolderNode(item);
                else
                    node = new DetailFileNode(item);
                this.Nodes.Add(node);
            }
            // Subscribed after the initial children exist, so later additions and removals are
            // applied one at a time.
            entry.NodeAdded += new EventHandler<NodeEventArgs>(entry_NodeAdded);
            entry.NodeRemoved += new EventHandler<NodeEventArgs>(entry_NodeRemoved);
        }

        void entry_NodeRemoved(object sender, NodeEventArgs e)
        {
            // Expects a child whose entry is the removed one; First throws when there is none.
            this.Nodes.Cast<FileNodeBase>().First(s => s.PackageEntry == e.Node).Remove();
        }

        void entry_NodeAdded(object sender, NodeEventArgs e)
        {
            IPackageEntry entry = e.Node;
            FileNodeBase node;
            if (entry.IsDirectory)
                node = new FolderNode(entry);
            else
             node = new DetailFileNode(entry);
            // Inserts before the first child whose entry compares greater. With children x and z,
            // adding y lands at z's index; if no child compares greater, the node is appended.
            FileNodeBase insertPos = this.Nodes.Cast<FileNodeBase>().FirstOrDefault(s => s.PackageEntry.CompareTo(entry) > 0);
            if (insertPos == null) this.Nodes.Add(node);
            else
                this.Nodes.Insert(insertPos.Index, node);
        }
    }
}
