/*
 * Adds an export-all-GFT command to the file list's context menu. Connect builds the item,
 * attaches a visibility rule and registers the item list with the host. Clicking the item opens
 * the ExportGftFile dialog modally.
 */
using System;
using System.Collections.Generic;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI;
using UniversalPackageBuilder3.UI.EmbedShell;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// 驱动器扩展功能
    /// </summary>
    public class GftShell : ShellBase, IShell, IBasicInfo
    {
        /// <summary>
        /// 驱动扩展
        /// </summary>
        public override void Connect()
        {
            base.Connect();
            var menuItem = new System.Windows.Forms.ToolStripMenuItem("导出所有GFT文件(&T)...", Resources.Picture);
            // The item is visible only for a package opened by RdbFileHandler, and only when
            // nothing is selected or the selection is a directory.
            Func<bool> visibleDelegate = () => CurrentPackage != null && CurrentPackage.Handler is RdbFileHandler &&
                (CurrentEntry == null || CurrentEntry.IsDirectory);
            menuItem.Click += menuItem_Click;
            menuItems.Add(menuItem);
            FileListContextMenu.SetItemVisibleStateEvaluator(menuItem, visibleDelegate);
            RegisterFileListContextMenuItem(true, menuItems);
        }

        void menuItem_Click(object sender, EventArgs e)
        {
            var frm = new ExportGftFile();
            frm.ShowDialog();
        }

        #region IShell 成员

        /// <summary>
        /// 获取扩展名称
        /// </summary>
        public string Name
        {
            get { return "GFT文件外壳扩展"; }
        }

        /// <summary>
        /// 获取扩展描述
        /// </summary>
        public string Description
        {
            get { return "提供对GFT文件的导出操作"; }
        }
        #endregion

        /// <summary>
        /// Initialized at declaration so Connect can add to it, and passed as a whole to
        /// RegisterFileListContextMenuItem.
        /// </summary>
        private List<System.Windows.Forms.ToolStripItem> menuItems = new List<System.Windows.Forms.ToolStripItem>();
    }
}
