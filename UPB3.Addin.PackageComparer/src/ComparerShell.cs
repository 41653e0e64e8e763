using System.Windows.Forms;
using UniversalPackageBuilder3.UI.EmbedShell;
using UPB3.Addin.PackageComparer.Properties;

namespace UPB3.Addin.PackageComparer
{
    /// <summary>
    /// 在工具菜单中添加包对比同步的菜单项
    /// </summary>
    class ComparerShell : ShellBase
    {
        public override void Connect()
        {
            var toolui = new ToolStripMenuItem("包对比同步...", Resources.arrow_circle_double_135);
            toolui.Click += this.menu_Click;
            this.MainForm.ToolbarToolMenu.DropDownItems.Add(toolui);
        }

        private void menu_Click(object sender, System.EventArgs e)
        {
            using (var frm = new CompareSetting())
                frm.ShowDialog(this.MainForm);
        }
        #region IBasicInfo
        public new string Name
        {
            get { return "包对比同步"; }
        }

        public new string Description
        {
            get { return "比较两个已打开的包，并将一个包同步为另一个包的内容"; }
        }
        #endregion
    }
}
