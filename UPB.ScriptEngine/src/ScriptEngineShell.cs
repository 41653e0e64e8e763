using System;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UPB.ScriptEngine.Scripting;
using UPB.ScriptEngine.UI;
using UniversalPackageBuilder3.UI.EmbedShell;

namespace UPB.ScriptEngine
{
    /// <summary>
    /// 脚本引擎的外壳扩展，在工具菜单中提供运行与生成脚本的命令
    /// </summary>
    public class ScriptEngineShell : ShellBase
    {
        public override void Initialize()
        {
            EngineManager.InitializeAction();
        }

        public override void Connect()
        {
            this.MainForm.ToolbarToolMenu.DropDownItems.Add(new ToolStripMenuItem("运行脚本...", null, this.menuRun_Click));
            this.MainForm.ToolbarToolMenu.DropDownItems.Add(new ToolStripMenuItem("生成脚本...", null, this.menuGenerate_Click));
        }

        private void menuRun_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Title = "运行脚本...", Filter = "脚本文件(*.txt)|*.txt|所有文件(*.*)|*.*" })
            {
                if (dlg.ShowDialog(this.MainForm) != DialogResult.OK)
                {
                    return;
                }
                // 脚本在原位置运行，工作路径即脚本本身
                new ExecuteEngine(dlg.FileName, dlg.FileName).Execute();
            }
        }

        private void menuGenerate_Click(object sender, EventArgs e)
        {
            if (this.CurrentPackage == null)
            {
                FunctionalForm.Information("请先选择要生成脚本的文件包。");
                return;
            }
            using (var dlg = new CodeGeneratorDialog { Generator = new CodeGenerator(this.CurrentPackage) })
            {
                dlg.ShowDialog(this.MainForm);
            }
        }

        #region IBasicInfo
        public new string Name
        {
            get { return "UPB脚本引擎菜单"; }
        }

        public new string Description
        {
            get { return "提供运行包文件修改脚本以及根据包的修改生成脚本的菜单扩展"; }
        }
        #endregion
    }
}
