/*
 * Gives script command providers their shared plumbing: ActionAttribute names the script command
 * that a public method handles, and ActionBase subclasses reach the running ExecuteEngine through
 * Engine to get the variable stack, the current package and the current entry, all of which read
 * as null while no engine is bound. Before each call the engine stores the parsed line in
 * SourceSegment, whose first item is the command word, and GetParam reads the arguments after it
 * with variables expanded. Dialog helpers go through UiInvoke, which blocks the script's worker
 * thread until the main form's UI thread returns the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using System.IO;

namespace UPB.ScriptEngine.Scripting
{
    /// <summary>
    /// 脚本文件中 Action 函数的标记
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        /// <summary>
        /// 获取与其关联的 Action 函数对应的脚本命令的名称
        /// </summary>
        public string ActionName { get; private set; }

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        /// <param name="actionName">对应脚本命令的名字</param>
        public ActionAttribute(string actionName)
        {
            ActionName = actionName;
        }

    }

    /// <summary>
    /// 提供实现脚本引擎的方式的抽象类
    /// </summary>
    /// <remarks>使用脚本引擎时，继承自 ActionBase，并且将执行代码标记为 Action 有如下方法定义：
    /// [Action("RuleNameOne")]
    /// public void Execute() { }
    /// 这样便创建了一个名为 RuleNameOne 的命令。引擎会自动加载当前程序集或 DLL 中的引擎类。
    /// </remarks>
    public abstract class ActionBase : BasicInfo, IBasicInfo
    {
        /// <summary>
        /// 获取命令提供者的名称
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 获取命令提供者的描述
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// 获取或设置当前正在使用的脚本引擎
        /// </summary>
        public ExecuteEngine Engine { get; set; }

        /// <summary>
        /// 获取当前的变量栈
        /// </summary>
        public Stack<string> VariableStack
        {
            get
            {
                return Engine == null ? null : Engine.VariableStack;
            }
        }

        /// <summary>
        /// 获取或设置当前正在使用的包对象
        /// </summary>
        public IPackage Package
        {
            get
            {
                return Engine == null ? null : Engine.Package;
            }
            set
            {
                // With no engine bound, as after EngineManager.ResetAction, the assignment is
                // dropped without error.
                if (Engine != null)
                {
                    Engine.Package = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置当前正在的的包条目
        /// </summary>
        public IPackageEntry PackageEntry
        {
            get
            {
                return Engine == null ? null : Engine.PackageEntry;
            }
            set
            {
                if (Engine != null)
                {
                    Engine.PackageEntry = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置任务当前执行位置的脚本内容
        /// </summary>
        public string[] SourceSegment { get; set; }

        /// <summary>
        /// 获取当前执行位置脚本内容中给定命令行参数的值。当参数不存在时，返回空值。
        /// </summary>
        /// <param name="index">参数的位置</param>
        /// <returns></returns>
        public string GetParam(int index)
        {
            // Argument n sits at SourceSegment[n + 1] because index 0 is the command word. For the
            // line Replace "a" the segment has length 2, so GetParam(0) returns "a" expanded and
            // GetParam(1) returns an empty string.
            if (SourceSegment.Length <= index + 1)
            {
                return string.Empty;
            }
            // Expansion can pop the engine's variable stack for {n} placeholders, so the order in
            // which a command reads its arguments decides which popped values each one gets.
            return Engine.ParseVariables(SourceSegment[index + 1]);
        }

        /// <summary>
        /// This is the command word as written in the script; lookup is case-insensitive, so its
        /// case may differ from the Action name.
        /// </summary>
        public string CurrentMethod
        {
            get
            {
                return SourceSegment[0];
            }
        }

        /// <summary>
        /// 获取一个由脚本引擎自动根据工作目录搜索文件，如果给定的路径是绝对路径，则不作任何变更并返回路径字符串。
        /// </summary>
        /// <param name="path">文件的相对或绝对路径</param>
        /// <returns>文件的绝对路径</returns>
        public string GetRelativeFileLocation(string path)
        {
            if (path.IsNullOrEmpty())
            {
                return string.Empty;
            }
            // Relative paths resolve against the folder of the working script copy, not the
            // original script's folder: "files\\a.bin" with a working copy in D:\work becomes
            // D:\work\files\a.bin.
            if (!Path.IsPathRooted(path))
            {
                return Path.Combine(Engine.WorkingScriptLocation, path);
            }
            return path;
        }

        /// <summary>
        /// 获取应该在用户界面线程中执行的，并且带有返回类型的回调函数
        /// </summary>
        /// <typeparam name="T">回调函数带有的返回值的类型</typeparam>
        /// <param name="callback">UI线程中执行的回调函数</param>
        /// <returns></returns>
        protected T UiInvoke<T>(Func<T> callback)
        {
            // Control.Invoke runs the callback synchronously on the main form's thread, and the
            // returned object is cast back to T.
            return (T)MainForm.InstanceForm.Invoke(callback);
        }

        protected void UiInvoke(Action callback)
        {
            MainForm.InstanceForm.Invoke(callback);
        }

        /// <summary>
        /// The argument is handed to Invoke in an object array and passed to the callback on the UI
        /// thread.
        /// </summary>
        protected TR UiInvoke<T1, TR>(Func<T1, TR> callback, T1 p1)
        {
            return (TR)MainForm.InstanceForm.Invoke(callback, new object[] { p1 });
        }

        protected string SelectFile()
        {
            // Returns null when the dialog is cancelled, and callers treat that like a missing
            // file.
            return UiInvoke(() =>
                {
                    if (OpenFileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return null;
                    }
                    return OpenFileDialog.FileName;
                });
        }

        private OpenFileDialog _ofdOpenFile;
        protected OpenFileDialog OpenFileDialog
        {
            get
            {
                // Created on first use and reused by later calls on this provider. It is first
                // read inside UiInvoke callbacks, so it is created on the UI thread.
                return _ofdOpenFile ?? (_ofdOpenFile = new OpenFileDialog { Title = "打开文件...", Filter = "所有文件(*.*)|*.*" });
            }
        }

        private SaveFileDialog _sfdSave;
        protected SaveFileDialog SaveFileDialog
        {
            get
            {
                return _sfdSave ?? (_sfdSave = new SaveFileDialog());
            }
        }

        private FolderBrowserDialog _fbdSelectFolder;
        protected FolderBrowserDialog SelectFolderDialog
        {
            get { return _fbdSelectFolder ?? (_fbdSelectFolder = new FolderBrowserDialog()); }
        }

        protected string SelectSaveName(string defaultName)
        {
            // Title, file name and filter are set on every call because the dialog instance is
            // shared with earlier calls.
            return UiInvoke(dn =>
            {
                SaveFileDialog sfd = SaveFileDialog;
                sfd.Title = "另存包文件....";
                sfd.FileName = dn;
                sfd.Filter = "所有文件(*.*)|*.*";
                if (sfd.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return sfd.FileName;
            }, defaultName);
        }

        protected string SelectFolder()
        {
            return UiInvoke(() =>
            {
                FolderBrowserDialog fbd = SelectFolderDialog;
                fbd.Description = "请选择文件夹路径";
                if (fbd.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return fbd.SelectedPath;
            });
        }
    }
}
