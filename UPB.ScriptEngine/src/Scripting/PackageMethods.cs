using System;
using System.FSLib;
using System.IO;
using System.Threading;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;

namespace UPB.ScriptEngine.Scripting
{
    public class PackageMethods : ActionBase
    {
        [Action("Open")]
        public void Open()
        {
            Open(GetRelativeFileLocation(GetParam(0)));
        }

        /// <summary>
        /// 通过主窗口打开包文件，等待加载完成后将其设为当前包。路径为空时询问要打开的文件，已打开的包直接使用。
        /// </summary>
        /// <param name="path">包文件的路径</param>
        public void Open(string path)
        {
            if (path.IsNullOrEmpty())
            {
                path = SelectFile();
            }
            if (path.IsNullOrEmpty())
            {
                Engine.IsTerminateRequest = true;
                return;
            }

            IPackage package = UiInvoke(() => MainForm.InstanceForm.FileList.GetOpenedPackage(path));
            if (package == null)
            {
                // 打开的结果在界面线程中以事件通知，脚本线程在此等待
                using (var done = new ManualResetEvent(false))
                {
                    EventHandler<PackageOperationEventArgs> opened = (s, e) =>
                    {
                        if (string.Compare(e.Path, path, true) == 0)
                        {
                            package = e.Package;
                            done.Set();
                        }
                    };
                    EventHandler<PackageOperationEventArgs> failed = (s, e) =>
                    {
                        if (string.Compare(e.Path, path, true) == 0)
                        {
                            done.Set();
                        }
                    };
                    FileHandlerEventsRouter.PackageOpened += opened;
                    FileHandlerEventsRouter.PackageOpenFailed += failed;
                    try
                    {
                        if (UiInvoke(() => MainForm.InstanceForm.OpenPackage(path)))
                        {
                            done.WaitOne();
                        }
                    }
                    finally
                    {
                        FileHandlerEventsRouter.PackageOpened -= opened;
                        FileHandlerEventsRouter.PackageOpenFailed -= failed;
                    }
                }
            }

            if (package == null)
            {
                Engine.IsTerminateRequest = true;
                return;
            }
            Package = package;
        }

        [Action("Save")]
        public void Save()
        {
            if (Package == null)
            {
                return;
            }
            // 与主窗口的保存相同，从未保存过的包先询问保存位置
            SaveTo(Package.Path.IsNullOrEmpty() ? SelectSaveName(Package.FileName) : Package.Path);
        }

        [Action("SaveAs")]
        public void SaveAs()
        {
            if (Package == null)
            {
                return;
            }
            string path = GetRelativeFileLocation(GetParam(0));
            SaveTo(path.IsNullOrEmpty() ? SelectSaveName(Path.GetFileName(Package.Path).DefaultForEmpty(Package.FileName)) : path);
        }

        /// <summary>
        /// 通过主窗口将当前包保存到指定的路径，并等待保存结束。路径为空或保存失败时终止脚本。
        /// </summary>
        /// <param name="path">保存的路径</param>
        private void SaveTo(string path)
        {
            if (path.IsNullOrEmpty())
            {
                Engine.IsTerminateRequest = true;
                return;
            }

            IPackage package = Package;
            bool saved = false;
            using (var done = new ManualResetEvent(false))
            {
                // 主窗口在 PackageCreateEnd 中复制文件并引发 PackageSaved，复制失败时则不引发任何事件，
                // 因此以 PackageCreateEnd 或 PackageCreateFailed 作为保存结束
                EventHandler<PackageOperationEventArgs> onSaved = (s, e) =>
                {
                    if (e.Package == package)
                    {
                        saved = true;
                    }
                };
                EventHandler<PackageOperationEventArgs> onEnd = (s, e) =>
                {
                    if (e.Package == package)
                    {
                        done.Set();
                    }
                };
                FileHandlerEventsRouter.PackageSaved += onSaved;
                FileHandlerEventsRouter.PackageCreateEnd += onEnd;
                FileHandlerEventsRouter.PackageCreateFailed += onEnd;
                try
                {
                    if (UiInvoke(() => MainForm.InstanceForm.SavePackage(package, path)))
                    {
                        done.WaitOne();
                    }
                }
                finally
                {
                    FileHandlerEventsRouter.PackageSaved -= onSaved;
                    FileHandlerEventsRouter.PackageCreateEnd -= onEnd;
                    FileHandlerEventsRouter.PackageCreateFailed -= onEnd;
                }
            }

            if (!saved)
            {
                Engine.IsTerminateRequest = true;
            }
        }

        [Action("Close")]
        public void Close()
        {
            if (Package == null)
            {
                return;
            }
            IPackage package = Package;
            if (UiInvoke(() => MainForm.InstanceForm.FileList.ClosePackage(package)))
            {
                Package = null;
                PackageEntry = null;
            }
        }

        public override string Name
        {
            get { return "UPB脚本引擎-包文件方法提供者"; }
        }

        public override string Description
        {
            get { return "提供在脚本中打开、保存和关闭包文件的函数"; }
        }
    }
}
