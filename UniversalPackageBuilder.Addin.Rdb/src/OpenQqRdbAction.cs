/*
 * Exposes an OpenQqRdb script action that lets the user pick an RDB file in RdbSelector and then
 * opens it as a package through the script engine's PackageMethods.
 */
using UPB.ScriptEngine.Scripting;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// 定义一个打开QQ的视频和表情文件的方法
    /// </summary>
    public class OpenQqRdbAction : ActionBase
    {
        [Action("OpenQqRdb")]
        public void OpenQqRdb()
        {
            // The dialog runs inside UiInvoke so it is shown from the UI thread; cancelling it
            // yields null.
            string filePath = UiInvoke(() =>
            {
                RdbSelector selector = new RdbSelector();
                if (selector.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }
                return selector.SelectedFile;
            }
   );

            EngineManager.GetScriptInstance<PackageMethods>().Open(filePath);
        }

        public override string Name
        {
            get
            {
                return "UPB脚本引擎-提供针对RDB文件的函数";

            }
        }

        public override string Description
        {
            get
            {
                return "提供在脚本中可供调用的操作RDB文件的函数";
            }
        }
    }
}
