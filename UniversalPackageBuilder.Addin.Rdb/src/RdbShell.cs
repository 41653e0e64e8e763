/*
 * Adds a batch RDB export item to the host's tool menu and keeps the folder used to look for RDB
 * files in a static collection that other code in the add-in can read. Connect loads that folder
 * from configuration into the "qq" entry before wiring the menu item. SetQqPath updates the
 * collection and the stored setting together, so they stay in step. Clicking the item opens the
 * export dialog modally over the main window.
 */
using System.Collections.Specialized;
using System.Windows.Forms;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.UI.EmbedShell;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// 在工具菜单中添加批量导出RDB的菜单项，并保存RDB文件所在的目录
    /// </summary>
    public class RdbShell : ShellBase
    {
        /// <summary>
        /// 配置中保存RDB文件目录的键
        /// </summary>
        private const string QqPathKey = "rdb_qqpath";

        /// <summary>
        /// 路径集合。“qq” 为查找RDB文件的目录
        /// </summary>
        public static NameValueCollection PathCollection { get; private set; }

        /// <summary>
        /// The static constructor creates the collection before any instance exists, so SetQqPath
        /// and readers of PathCollection work even before Connect has run.
        /// </summary>
        static RdbShell()
        {
            PathCollection = new NameValueCollection();
        }

        public override void Connect()
        {
            // Overwrites whatever "qq" held with the stored setting each time the shell connects,
            // so the export dialog starts from the saved folder.
            PathCollection["qq"] = Config.Current.Cfg.GetConfig<string>(QqPathKey);
            var menuItem = new ToolStripMenuItem("批量导出RDB...", Resources.icon);
            menuItem.Click += this.menu_Click;
            this.MainForm.ToolbarToolMenu.DropDownItems.Add(menuItem);
        }

        /// <summary>
        /// 设置查找RDB文件的目录，并保存到配置中
        /// </summary>
        public static void SetQqPath(string path)
        {
            PathCollection["qq"] = path;
            // Also persisted so the folder survives a restart; Connect reads it back under the
            // same key.
            Config.Current.Cfg.SetConfig(QqPathKey, path);
        }

        private void menu_Click(object sender, System.EventArgs e)
        {
            using (var frm = new BatchExport())
                frm.ShowDialog(this.MainForm);
        }

        #region IBasicInfo
        /// <summary>
        /// Declared with new, so these members hide the base members rather than override them:
        /// code that reads Name or Description through a ShellBase-typed reference gets the base
        /// class's member, not this text.
        /// </summary>
        public new string Name
        {
            get { return "批量导出RDB"; }
        }

        public new string Description
        {
            get { return "在工具菜单中提供批量解包RDB文件的功能"; }
        }
        #endregion
    }
}
