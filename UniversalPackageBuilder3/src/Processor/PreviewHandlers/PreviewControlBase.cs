/*
 * Base for preview controls that follow one package node. UpdatePreview(package, node) ignores a
 * repeated pair, moves the Changed subscription from the old entry to the new one, then calls the
 * parameterless UpdatePreview that subclasses override. Later Changed events call that override
 * again. ValidateNode and the CurrentEntry, CurrentFile and CurrentDirectory helpers let
 * subclasses check and locate the selected entry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3.UI.Controls;
using FSLib.Windows.Forms;
using System.IO;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    public class PreviewControlBase : FunctionalUserControl
    {
        public Control PreviewControl { get { return this; } }

        public void UpdatePreview(IPackage package, FileNodeBase nodeBase)
        {
            // Compares both values by reference; selecting the same node again does no work and
            // keeps the existing subscription.
            if (package == Package && nodeBase == NodeBase)
                return;

            // Must run before Package and NodeBase are reassigned, because CurrentEntry is read
            // from NodeBase and would otherwise name the new entry.
            UnregisteEvents();

            Package = package;
            NodeBase = nodeBase;

            RegisteEvents();

            UpdatePreview();
        }
        public IPreviewHandler PreviewHandler { get; set; }

        public IPackage Package { get; set; }

        public FileNodeBase NodeBase { get; set; }

        /// <summary>
        /// 检查当前选中节点是否可以用本处理器处理
        /// </summary>
        /// <returns></returns>
        protected virtual bool ValidateNode()
        {
            string[] exts = PreviewHandler.SupportExtensions;
            NodeType type = PreviewHandler.PreviewType;

            // For example, a DetailFileNode handler listing "png" accepts "Logo.PNG", because its
            // extension becomes "PNG" and is compared ignoring case. Any other PreviewType value
            // accepts every node.
            if (type == NodeType.FolderNode)
                return CurrentEntry.IsDirectory;
            else if (type == NodeType.DetailFileNode)
                return (!CurrentEntry.IsDirectory) && exts.Contains(Path.GetExtension(CurrentEntry.FileName).Trim('.'), StringComparer.OrdinalIgnoreCase);
            return true;
        }

        protected virtual void UnregisteEvents()
        {
            if (CurrentEntry == null)
                return;
            CurrentEntry.Changed -= CurrentEntry_Changed;
        }

        void CurrentEntry_Changed(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        protected virtual void RegisteEvents()
        {
            if (CurrentEntry == null)
                return;
            CurrentEntry.Changed += CurrentEntry_Changed;
        }

        /// <summary>
        /// Does nothing by default; subclasses render here using CurrentEntry.
        /// </summary>
        public virtual void UpdatePreview() { }

        /// <summary>
        /// 当前对象
        ///  文件：打开当前文件
        /// </summary>
        public IPackageEntry CurrentEntry { get { return NodeBase != null ? NodeBase.PackageEntry : null; } }

        /// <summary>
        /// 当前文件路径
        ///  文件：当前文件
        ///  文件夹：null
        /// </summary>
        public string CurrentFile
        {
            get
            {
                IPackageEntry entry = CurrentEntry;
                // Returns null for a directory and when no entry is selected.
                if ((entry != null) && (!entry.IsDirectory))
                    return entry.CurrentFilePath;
                return null;
            }
        }

        /// <summary>
        /// 当前目录
        ///  文件：当前文件所在目录
        ///  文件夹：选定的文件夹
        /// </summary>
        public string CurrentDirectory
        {
            get
            {
                IPackageEntry entry = CurrentEntry;
                if (entry == null)
                    return null;
                if (!entry.IsDirectory)
                    return Path.GetDirectoryName(entry.CurrentFilePath);
                return entry.CurrentFilePath;
            }
        }

        public virtual void BeforeUpdatePreview()
        {
        }
    }
}
