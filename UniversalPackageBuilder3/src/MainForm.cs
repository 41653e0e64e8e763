/*
 * Hosts the main window: it builds the menus, file tree, search box, preview, package info and log
 * panes, and routes package events from the handlers onto the UI thread through UiInvoke. The
 * constructor connects each non-null shell extension after the menus exist, so extensions can add
 * items to ToolbarToolMenu. It also publishes the form through the static InstanceForm for callers
 * such as CreateUIDispatcher. Opening and creating packages go through FileList and the file
 * handlers. Saving writes to a temporary file, records that save in _pendingSaves, and finishes in
 * OnPackageCreated when the handler's create-end or create-failed event arrives. Closing asks
 * about unsaved packages, disconnects the shells and tries to delete each package's working
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Controls;
using FSLib.Windows.Forms;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.Processor.PreviewHandlers;
using UniversalPackageBuilder3.UI.Controls;
using UniversalPackageBuilder3.UI.Dialogs;
using UniversalPackageBuilder3.UI.Dialogs.OptionPanel;

namespace UniversalPackageBuilder3
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public class MainForm : FunctionalForm
    {
        /// <summary>
        /// 获取主窗口的实例
        /// </summary>
        public static MainForm InstanceForm { get; private set; }

        /// <summary>
        /// 获取日志记录器
        /// </summary>
        public static LogManager Logger { get; private set; }

        /// <summary>
        /// Saves that are being written: the temporary file each one writes, and the file it then
        /// replaces.
        /// </summary>
        private readonly Dictionary<IPackage, KeyValuePair<string, string>> _pendingSaves = new Dictionary<IPackage, KeyValuePair<string, string>>();

        public MainForm()
        {
            // Set first, so code reached during the rest of construction can already use
            // InstanceForm.
            InstanceForm = this;
            InitializeComponent();
            // Must follow InitializeComponent, which is where logView is created; before that call
            // the field is still null.
            Logger = new LogManager(this.logView);
            this.FileList.InitImageList();

            this.FileList.AfterSelect += (s, e) => this.UpdateSelection();
            this.search.RequestSearchNext += (s, e) => this.StepSearch(true);
            this.search.RequestSearchPrevious += (s, e) => this.StepSearch(false);
            this.search.SearchCanceled += (s, e) => this.FileList.SearchNext("");

            // The router events may be raised off the UI thread, so every handler goes through
            // UiInvoke, which marshals onto the form's thread when needed.
            FileHandlerEventsRouter.PackageOpened += (s, e) => this.UiInvoke(() => this.OnPackageOpened(s as IFileHandler, e));
            FileHandlerEventsRouter.PackageOpenFailed += (s, e) => this.UiInvoke(() => Logger.LogError("打开文件 “{0}” 失败：{1}", Path.GetFileName(e.Path), GetExceptionMessage(s)));
            // Both create-end and create-failed lead to OnPackageCreated. A null error there means
            // success; otherwise the text is the handler's exception message, or a generic text
            // when there is none.
            FileHandlerEventsRouter.PackageCreateEnd += (s, e) => this.UiInvoke(() => this.OnPackageCreated(e, null));
            FileHandlerEventsRouter.PackageCreateFailed += (s, e) => this.UiInvoke(() => this.OnPackageCreated(e, GetExceptionMessage(s)));
            // Progress protocol: (0,0) at start shows a marquee bar, each change shows ProgressMax
            // and Progress, and (0,-1) at the end hides the bar; see SetStatusProgress.
            FileHandlerEventsRouter.OperationStart += (s, e) => this.UiInvoke(() => this.SetStatusProgress(0, 0));
            FileHandlerEventsRouter.OperationProgressChanged += (s, e) => this.UiInvoke(() =>
            {
                this.SetStatusProgress(e.ProgressMax, e.Progress);
                if (!e.Message.IsNullOrEmpty())
                    this.SetStatusText(e.Message);
            });
            FileHandlerEventsRouter.OperationFinished += (s, e) => this.UiInvoke(() => this.SetStatusProgress(0, -1));

            // Null slots are skipped, and each shell is initialized before Connect. This runs
            // after InitializeComponent, so ToolbarToolMenu and the other UI already exist when
            // extensions attach to them.
            foreach (var shell in ProcessorManager.Shells.Where(s => s != null))
            {
                shell.Initialize();
                shell.Connect();
                UpbLogging.Log(LogLevel.Message, "已加载扩展 {0}", shell.Name);
            }
            Logger.LogInformation("已加载 {0} 个文件处理器，{1} 个预览处理器，{2} 个外壳扩展。",
                ProcessorManager.FileHandlers.Length, ProcessorManager.PreviewHandlers.Length, ProcessorManager.Shells.Length);
            // Restores the saved window state last, once the layout has been built.
            Config.Current.RestoreFormStat(this);
        }

        #region 属性

        /// <summary>
        /// 已打开的文件列表
        /// </summary>
        public OpenedFileList FileList { get; private set; }

        /// <summary>
        /// 工具菜单，扩展在这里添加自己的菜单项
        /// </summary>
        public ToolStripMenuItem ToolbarToolMenu { get; private set; }

        /// <summary>
        /// 状态栏文本
        /// </summary>
        public ToolStripStatusLabel StatusLabel { get; private set; }

        /// <summary>
        /// 当前选中的文件包
        /// </summary>
        public IPackage CurrentPackage
        {
            get { return this.FileList.SelectedPackage; }
        }

        /// <summary>
        /// 当前选中的文件项，选中包时为空
        /// </summary>
        public IPackageEntry CurrentPackageEntry
        {
            get { return this.FileList.SelectedPackageEntry; }
        }

        /// <summary>
        /// 所有已打开的文件包
        /// </summary>
        public IPackage[] AllPackages
        {
            // Top-level tree nodes are taken to be packages; Cast throws InvalidCastException if
            // any of them is not a PackageNode.
            get { return this.FileList.Nodes.Cast<PackageNode>().Select(s => s.Package).ToArray(); }
        }

        #endregion

        #region 状态栏

        public void SetStatusText(string text)
        {
            // OnPackageOpened passes null here to put the default ready text back.
            this.StatusLabel.Text = text.DefaultForEmpty("就绪");
        }

        /// <summary>
        /// 设置状态栏进度。max 为 0 时显示为不确定进度，value 为 -1 时隐藏进度条
        /// </summary>
        public void SetStatusProgress(int max, int value)
        {
            // Trace: (0,0) gives a visible marquee bar with Maximum 0; (100,150) gives a
            // continuous bar with Value clamped to 100; (5,-1) hides the bar and skips the rest. A
            // negative max is treated like 0.
            this.statusProgress.Visible = value != -1;
            if (value == -1)
                return;
            this.statusProgress.Style = max > 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
            this.statusProgress.Maximum = Math.Max(max, 0);
            // Maximum is set before Value, and Value is clamped into 0..Maximum, because the
            // progress bar throws ArgumentOutOfRangeException for a value outside its range.
            this.statusProgress.Value = Math.Max(0, Math.Min(value, this.statusProgress.Maximum));
            // Repaints the strip at once, so the change shows even while the UI thread is busy
            // with the operation.
            this.statusStrip.Refresh();
        }

        /// <summary>
        /// 开始一个操作：显示操作文本与进度（max 不大于 0 时为不确定进度）
        /// </summary>
        public void BeginOperation(int max, string text)
        {
            this.SetStatusText(text);
            // A max of zero or less becomes 0, which shows the marquee style; the wait cursor
            // stays on until EndOperation.
            this.SetStatusProgress(Math.Max(max, 0), 0);
            this.UseWaitCursor = true;
        }

        public void EndOperation()
        {
            this.SetStatusProgress(0, -1);
            this.UseWaitCursor = false;
        }

        /// <summary>
        /// 创建一个在释放时结束的操作
        /// </summary>
        public static IDisposable CreateUIDispatcher(int max, string text)
        {
            // Meant for a using block. The operation begins at once, and disposing the scope calls
            // EndOperation, so the bar is hidden and the cursor reset even if the body throws.
            // InstanceForm must already be set.
            InstanceForm.BeginOperation(max, text);
            return new OperationScope();
        }

        private class OperationScope : IDisposable
        {
            public void Dispose()
            {
                InstanceForm.EndOperation();
            }
        }

        public void Log(LogType type, string text)
        {
            Logger.AddLogInfo(type, text);
        }

        #endregion

        #region 浏览

        private void UpdateSelection()
        {
            // Only FileNodeBase nodes drive the panes; any other node, or no selection, hides the
            // info panel.
            var node = this.FileList.SelectedNode as FileNodeBase;
            this.packageInfo.Visible = node != null;
            if (node == null)
            {
                // Nothing is left selected after the last package is closed.
                this.previewTab.ClearPreview();
                return;
            }
            this.packageInfo.UpdatePreview(node.Package, node);
            var entry = node.PackageEntry;
            // Package nodes and directories bind the external editor menu to an empty path.
            this.editorMenu.BindExtension(entry != null && !entry.IsDirectory ? entry.CurrentFilePath : "");
            // The preview handler is chosen by node type and entry extension, with an empty
            // extension for package nodes; if none matches, no preview update is made here.
            var preview = this.previewTab.GetPreviewHandler(node.NodeType, entry == null ? "" : entry.Extension);
            if (preview != null)
                preview.UpdatePreview(node.Package, node);
            // When that option is on, focus is pulled back to the tree after the preview has
            // updated.
            if (Config.Current.KeepFileTreeFocus)
                this.FileList.Focus();
        }

        /// <summary>
        /// 在文件列表中选中指定的文件项
        /// </summary>
        public void SwitchNode(IPackage package, IPackageEntry entry)
        {
            // Selection changes only when the node is found; setting SelectedNode fires
            // AfterSelect and so UpdateSelection.
            var node = this.FileList.FindNode(package, entry);
            if (node != null)
                this.FileList.SelectedNode = node;
        }

        /// <summary>
        /// 选中当前节点的上级节点
        /// </summary>
        public void NavigateParent()
        {
            var node = this.FileList.SelectedNode;
            // Package nodes at the top level have no parent, so nothing happens there.
            if (node != null && node.Parent != null)
                this.FileList.SelectedNode = node.Parent;
        }

        private void StepSearch(bool next)
        {
            if (next)
                this.FileList.SearchNext(this.search.SearchKey);
            else
                this.FileList.SearchPrev(this.search.SearchKey);
            // After each step, the buttons are enabled only if more results exist in that
            // direction.
            this.search.IsSearchNextEnabled = this.FileList.HasNextSearchResult;
            this.search.IsSearchPrevEnabled = this.FileList.HasPrevSearchResult;
        }

        public void ResetSearch()
        {
            this.search.ResetSearch();
        }

        #endregion

        #region 编辑

        /// <summary>
        /// 向包中添加文件，已存在同名文件时如 askOverwrite 为真则询问是否覆盖
        /// </summary>
        public bool AddFileNode(IPackage package, IPackageEntry entry, string path, bool askOverwrite)
        {
            this.SetStatusText("正在添加 " + Path.GetFileName(path));
            // The lambda is the overwrite decision: with askOverwrite false it yields true without
            // asking; otherwise the user's answer decides.
            var added = package.AddFile(entry, path, () => !askOverwrite || Question("文件 “" + Path.GetFileName(path) + "” 已存在，是否覆盖？"));
            if (added)
                Logger.LogAddInformation("已添加文件 “{0}”", Path.GetFileName(path));
            return added;
        }

        /// <summary>
        /// 添加文件夹时的进度报告
        /// </summary>
        public void AddDirectoryCallback(int count, int index, string path)
        {
            // Index 0 announces a phase. For example, (12,0,"#file") shows an empty bar of 12
            // steps, while (0,0,"#file") and any "#delete" call hide it. After that,
            // (12,5,"a.txt") shows 5 of 12, and (12,12,…) hides the bar at the end.
            if (index == 0)
            {
                this.SetStatusText(path == "#delete" ? "正在检查要删除的文件..." : "正在添加文件...");
                // The delete phase reports no steps and an empty folder none at all, so the bar is
                // shown only while files are to come.
                this.SetStatusProgress(count, path == "#file" && count > 0 ? 0 : -1);
                return;
            }
            this.SetStatusText("正在添加 " + path);
            this.SetStatusProgress(count, index);
            if (index == count)
                this.SetStatusProgress(0, -1);
        }

        #endregion

        #region 文件包

        private static string GetExceptionMessage(object handler)
        {
            // The sender of a router event is passed here; anything that is not an IFileHandler,
            // or has no exception, yields the generic text.
            var fileHandler = handler as IFileHandler;
            return fileHandler == null || fileHandler.Exception == null ? "未知错误" : fileHandler.Exception.Message;
        }

        private void UiInvoke(Action action)
        {
            // Invoke is synchronous, so the thread that raised the event waits until the UI work
            // finishes.
            if (this.InvokeRequired)
                this.Invoke(action);
            else
                action();
        }

        private void OnPackageOpened(IFileHandler handler, PackageOperationEventArgs e)
        {
            // Open events that carry no package are ignored.
            if (e.Package == null)
                return;
            this.FileList.AddPackage(e.Package, handler);
            Logger.LogSuccess("已打开文件 “{0}”", Path.GetFileName(e.Path));
            this.SetStatusText(null);
        }

        /// <summary>
        /// 打开指定的文件
        /// </summary>
        public bool OpenPackage(string path)
        {
            return this.FileList.AddFile(path);
        }

        /// <summary>
        /// 新建指定类型的文件包
        /// </summary>
        public IPackage CreateNewPackage(IFileHandler handler)
        {
            // A new package gets a fresh working folder as TempRoot, which OnFormClosing later
            // tries to delete. It has no Path yet, so its first Save goes through Save As. The
            // handler is stored so SavePackage can pack it.
            var package = Env.CreatePackage();
            package.TempRoot = Env.GetNewRandomWorkingDirectory();
            package.Handler = handler;
            this.FileList.AddPackage(package, handler);
            Logger.LogAddInformation("已新建 {0}", handler.Name);
            return package;
        }

        /// <summary>
        /// 保存文件包到指定的路径。文件先写入临时文件，成功后再替换目标文件
        /// </summary>
        /// <returns>是否已开始保存</returns>
        public bool SavePackage(IPackage package, string path)
        {
            var handler = package.Handler;
            // Packages without a handler, or whose handler cannot pack, are refused with a
            // message.
            if (handler == null || !handler.SupportPack)
            {
                Information("很抱歉，这种类型的文件包不支持保存。");
                return false;
            }
            // Only one save per package may be pending, because _pendingSaves holds one entry per
            // package and the completion event is matched by package.
            if (this._pendingSaves.ContainsKey(package))
                return false;
            package.AcceptChanges();
            var temp = Env.GetNewRandomPackageFilePath();
            // If the temporary file cannot be opened, nothing is recorded and false is returned.
            var stream = Env.OpenFileWrite(temp);
            if (stream == null)
                return false;
            // Recorded before CreatePackage, so a completion event raised while that call is still
            // running finds the entry.
            this._pendingSaves[package] = new KeyValuePair<string, string>(temp, path);
            Logger.LogStartInformation("正在保存 “{0}”", Path.GetFileName(path));
            // Returns once packing has started; the outcome arrives through PackageCreateEnd or
            // PackageCreateFailed and is handled in OnPackageCreated.
            handler.CreatePackage(temp, stream, package);
            return true;
        }

        private void OnPackageCreated(PackageOperationEventArgs e, string error)
        {
            KeyValuePair<string, string> save;
            // Events for packages that have no pending save here are ignored.
            if (e.Package == null || !this._pendingSaves.TryGetValue(e.Package, out save))
                return;
            // Removed first, so a later save of this package is accepted again whatever the
            // outcome.
            this._pendingSaves.Remove(e.Package);
            if (error == null)
            {
                try
                {
                    // The target is replaced only after the handler succeeds, so a failed pack
                    // leaves the existing file as it was; a copy error becomes the save error.
                    File.Copy(save.Key, save.Value, true);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }
            try
            {
                // The temporary file is removed after success and after failure; an error while
                // deleting it is ignored.
                File.Delete(save.Key);
            }
            catch (Exception)
            {
            }
            if (error != null)
            {
                Logger.LogError("保存 “{0}” 失败：{1}", Path.GetFileName(save.Value), error);
                this.SetStatusText("保存失败。");
                Error("保存文件失败：" + error);
                return;
            }
            // The path changes only on success, so later plain Saves write here; the tree node's
            // text is refreshed from the new file name.
            e.Package.Path = save.Value;
            var node = this.FileList.FindNode(e.Package, "");
            if (node != null)
            {
                node.Text = e.Package.FileName;
                if (this.CurrentPackage == e.Package)
                    this.packageInfo.UpdatePreview(e.Package, node);
            }
            Logger.LogSuccess("已保存 “{0}”", Path.GetFileName(save.Value));
            this.SetStatusText("保存完成。");
            // PackageSaved is raised only after the copy succeeded.
            FileHandlerEventsRouter.OnPackageSaved(this, new PackageOperationEventArgs { Package = e.Package, Path = save.Value, Type = OperationType.Pack });
        }

        private string AskSaveFileName(IPackage package)
        {
            // With no handler or no default extension, the filter has only the all-files entry.
            // For example, a handler named "Zip" with extension "zip" gives "Zip(*.zip)|*.zip|"
            // followed by the all-files filter.
            var ext = package.Handler == null ? null : package.Handler.DefaultExtension;
            using (var dlg = new SaveFileDialog
            {
                Title = "另存为...",
                FileName = package.Path.IsNullOrEmpty() ? package.FileName : Path.GetFileName(package.Path),
                DefaultExt = ext,
                Filter = (ext.IsNullOrEmpty() ? "" : package.Handler.Name + "(*." + ext + ")|*." + ext + "|") + "所有文件(*.*)|*.*"
            })
            {
                // Returns null when cancelled, and callers then skip the save.
                return dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
            }
        }

        private void menuNew_Click(object sender, EventArgs e)
        {
            // Only handlers that can pack are offered, since a new package is useless if it cannot
            // be saved.
            var handlers = ProcessorManager.FileHandlers.Where(s => s.SupportPack).ToArray();
            using (var dlg = new MultiFileHandlerFound { Handlers = handlers, Text = "新建文件包" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    this.CreateNewPackage(dlg.SelectedHandler);
            }
        }

        private void menuOpen_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Title = "打开文件...", Filter = "所有文件(*.*)|*.*", Multiselect = true })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    dlg.FileNames.ForEach(s => this.OpenPackage(s));
            }
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            var package = this.CurrentPackage;
            if (package == null)
                return;
            // A package that has never been saved has no path, so Save falls back to Save As.
            if (package.Path.IsNullOrEmpty())
                this.menuSaveAs_Click(sender, e);
            else
                this.SavePackage(package, package.Path);
        }

        private void menuSaveAs_Click(object sender, EventArgs e)
        {
            var package = this.CurrentPackage;
            if (package == null)
                return;
            var path = this.AskSaveFileName(package);
            if (path != null)
                this.SavePackage(package, path);
        }

        private void menuClose_Click(object sender, EventArgs e)
        {
            this.FileList.ClosePackage();
        }

        private void menuRestore_Click(object sender, EventArgs e)
        {
            var package = this.CurrentPackage;
            // The question is asked only when a package is selected.
            if (package == null || !Question("确定要撤销对 “" + package.FileName + "” 的所有修改吗？"))
                return;
            package.Restore();
            Logger.LogInformation("已撤销对 “{0}” 的修改", package.FileName);
        }

        #endregion

        #region 工具与帮助

        private void menuOption_Click(object sender, EventArgs e)
        {
            using (var dlg = new OptionConfigForm())
            {
                dlg.AddOptionPage(new GeneralOption());
                dlg.AddOptionPage(new ExternalEditor());
                // The dialog's window state is restored before it is shown and saved after it
                // closes, whatever the result.
                Config.Current.RestoreFormStat(dlg);
                dlg.ShowDialog(this);
                Config.Current.SaveFormStat(dlg);
            }
        }

        private void menuCheckUpdate_Click(object sender, EventArgs e)
        {
            AutoUpdateManager.Current.CheckUpdate(true);
        }

        private void menuAddinList_Click(object sender, EventArgs e)
        {
            using (var dlg = new AddinList())
                dlg.ShowDialog(this);
        }

        #endregion

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            AutoUpdateManager.Current.CheckUpdate(false);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Any package node whose status is not Original counts as modified; cancelling returns
            // before window state is saved or shells are disconnected.
            if (this.FileList.Nodes.Cast<PackageNode>().Any(s => s.NodeStatus != NodeStatus.Original)
                && !Question("有文件包已修改但尚未保存，确定要退出吗？"))
            {
                e.Cancel = true;
                return;
            }
            Config.Current.SaveFormStat(this);
            foreach (var shell in ProcessorManager.Shells.Where(s => s != null))
                shell.Disconnect();
            foreach (PackageNode node in this.FileList.Nodes)
            {
                try
                {
                    // Each package's working folder is removed recursively; any error is swallowed
                    // so the window can still close.
                    Directory.Delete(node.Package.TempRoot, true);
                }
                catch (Exception)
                {
                }
            }
        }

        #region 界面

        /// <summary>
        /// These controls are created in InitializeComponent; the constructor and every handler
        /// assume it has run.
        /// </summary>
        private PreviewTabControl previewTab;
        private PackageInfo packageInfo;
        private LogView logView;
        private Search search;
        private StatusStrip statusStrip;
        private ToolStripProgressBar statusProgress;
        private ExternalEditorMenuItem editorMenu;

        /// <summary>
        /// The menu and the toolbar share the same click handlers. leftSplit is added first, so it
        /// is docked last and fills what the toolbar, menu and status strip leave. The splitter
        /// distances are set after PerformLayout, once the containers have their docked sizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            var menu = new MenuStrip();
            var toolbar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
            var fileMenu = new ToolStripMenuItem("文件(&F)");
            var helpMenu = new ToolStripMenuItem("帮助(&H)");
            this.ToolbarToolMenu = new ToolStripMenuItem("工具(&T)");
            fileMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("新建(&N)...", Properties.Resources.plus_16, this.menuNew_Click, Keys.Control | Keys.N),
                new ToolStripMenuItem("打开(&O)...", Properties.Resources.folder_16, this.menuOpen_Click, Keys.Control | Keys.O),
                new ToolStripMenuItem("保存(&S)", Properties.Resources.save_32, this.menuSave_Click, Keys.Control | Keys.S),
                new ToolStripMenuItem("另存为(&A)...", null, this.menuSaveAs_Click),
                new ToolStripMenuItem("关闭(&C)", Properties.Resources.delete_16, this.menuClose_Click),
                new ToolStripSeparator(),
                new ToolStripMenuItem("撤销修改(&R)", Properties.Resources._132, this.menuRestore_Click),
                new ToolStripSeparator(),
                new ToolStripMenuItem("退出(&X)", null, (s, e) => this.Close())
            });
            this.ToolbarToolMenu.DropDownItems.Add(new ToolStripMenuItem("选项(&O)...", Properties.Resources.home_16, this.menuOption_Click));
            helpMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("检查更新(&U)", Properties.Resources.up_16, this.menuCheckUpdate_Click),
                new ToolStripMenuItem("插件列表(&L)...", Properties.Resources.info_16, this.menuAddinList_Click)
            });
            menu.Items.AddRange(new ToolStripItem[] { fileMenu, this.ToolbarToolMenu, helpMenu });

            this.editorMenu = new ExternalEditorMenuItem();
            toolbar.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripButton("新建", Properties.Resources.plus_16, this.menuNew_Click),
                new ToolStripButton("打开", Properties.Resources.folder_16, this.menuOpen_Click),
                new ToolStripButton("保存", Properties.Resources.save_32, this.menuSave_Click),
                new ToolStripButton("另存为", null, this.menuSaveAs_Click),
                new ToolStripButton("关闭", Properties.Resources.delete_16, this.menuClose_Click),
                new ToolStripSeparator(),
                this.editorMenu
            });

            this.FileList = new OpenedFileList();
            this.search = new Search { Dock = DockStyle.Top };
            this.packageInfo = new PackageInfo { Dock = DockStyle.Bottom, Height = 170, Visible = false };
            this.previewTab = new PreviewTabControl { Dock = DockStyle.Fill };
            this.logView = new LogView { Dock = DockStyle.Fill };

            var leftSplit = new SplitContainer { Dock = DockStyle.Fill };
            var rightSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            leftSplit.Panel1.Controls.Add(this.FileList);
            leftSplit.Panel1.Controls.Add(this.search);
            leftSplit.Panel1.Controls.Add(this.packageInfo);
            leftSplit.Panel2.Controls.Add(rightSplit);
            rightSplit.Panel1.Controls.Add(this.previewTab);
            rightSplit.Panel2.Controls.Add(this.logView);

            this.statusStrip = new StatusStrip();
            this.StatusLabel = new ToolStripStatusLabel("就绪") { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            this.statusProgress = new ToolStripProgressBar { Visible = false };
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.StatusLabel, this.statusProgress });

            this.Controls.Add(leftSplit);
            this.Controls.Add(toolbar);
            this.Controls.Add(menu);
            this.Controls.Add(this.statusStrip);
            this.MainMenuStrip = menu;
            this.ClientSize = new Size(1000, 680);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Universal Package Builder 3";
            this.ResumeLayout(false);
            this.PerformLayout();
            leftSplit.SplitterDistance = 300;
            rightSplit.SplitterDistance = 440;
        }

        #endregion
    }
}
