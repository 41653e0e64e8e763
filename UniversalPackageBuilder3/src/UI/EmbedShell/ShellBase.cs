using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder3.UI.EmbedShell
{
    /// <summary>
    /// 外壳扩展的基类
    /// </summary>
    public abstract class ShellBase : BasicInfo, IShell
    {
        /// <summary>
        /// 主窗口
        /// </summary>
        public MainForm MainForm
        {
            // Always the single main window instance, not the window a shell was opened from.
            get { return MainForm.InstanceForm; }
        }

        /// <summary>
        /// 当前选中的文件包
        /// </summary>
        public IPackage CurrentPackage
        {
            get { return MainForm.CurrentPackage; }
        }

        /// <summary>
        /// 当前选中的文件项，选中包时为空
        /// </summary>
        public IPackageEntry CurrentEntry
        {
            get { return MainForm.CurrentPackageEntry; }
        }

        /// <summary>
        /// 文件列表的右键菜单
        /// </summary>
        public FileListContextMenu FileListContextMenu
        {
            // Null when the file list's menu is not a FileListContextMenu;
            // RegisterFileListContextMenuItem needs it set.
            get { return MainForm.FileList.ContextMenuStrip as FileListContextMenu; }
        }

        /// <summary>
        /// 向文件列表的右键菜单中添加（register 为真）或移除菜单项
        /// </summary>
        protected void RegisterFileListContextMenuItem(bool register, List<ToolStripItem> items)
        {
            // To undo a registration, pass register false with the same item instances that were
            // added.
            foreach (var item in items)
            {
                if (register)
                    FileListContextMenu.Items.Add(item);
                else
                    FileListContextMenu.Items.Remove(item);
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
        }

        public string Name
        {
            // Defaults to the concrete class name.
            get { return GetType().Name; }
        }

        public string Description
        {
            get { return ""; }
        }

        // A subclass may hide Name and Description with its own; the add-in list shows those.
        string IBasicInfo.Name
        {
            // A Name declared on the concrete class wins; otherwise the type name is shown.
            get { return GetHiddenText("Name") ?? Name; }
        }

        string IBasicInfo.Description
        {
            get { return GetHiddenText("Description") ?? Description; }
        }

        private string GetHiddenText(string property)
        {
            // DeclaredOnly searches only the most derived type, so a Name hidden in an
            // intermediate base class is not found.
            var info = GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // A property that returns something other than a string gives null, so the fallback
            // applies.
            return info == null ? null : info.GetValue(this, null) as string;
        }
    }
}
