// Stand-in for the FSLib library's FSLib.Windows.Forms (not served by any package registry):
// message boxes, forms with message helpers, waiting dialogs and the option window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FSLib.Windows.Forms
{
    public static class MessageDialog
    {
        public static void Information(string message) { Information(null, message); }
        public static void Information(IWin32Window owner, string message) { Show(owner, message, MessageBoxIcon.Information); }
        public static void Error(string message) { Error(null, message); }
        public static void Error(IWin32Window owner, string message) { Show(owner, message, MessageBoxIcon.Error); }
        public static void Stop(string message) { Stop(null, message); }
        public static void Stop(IWin32Window owner, string message) { Show(owner, message, MessageBoxIcon.Stop); }
        public static bool Question(string message) { return Question(null, message, true); }
        public static bool Question(string message, bool defaultYes) { return Question(null, message, defaultYes); }

        public static bool Question(IWin32Window owner, string message, bool defaultYes)
        {
            return MessageBox.Show(owner, message, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                defaultYes ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private static void Show(IWin32Window owner, string message, MessageBoxIcon icon)
        {
            MessageBox.Show(owner, message, "提示", MessageBoxButtons.OK, icon);
        }
    }

    /// <summary>A form with the message helpers of <see cref="MessageDialog"/>.</summary>
    public class FunctionalForm : Form
    {
        public static void Information(string message) { MessageDialog.Information(message); }
        public static void Error(string message) { MessageDialog.Error(message); }
        public static void Stop(string message) { MessageDialog.Stop(message); }
        public static bool Question(string message) { return MessageDialog.Question(message); }
        public static bool Question(string message, bool defaultYes) { return MessageDialog.Question(message, defaultYes); }
    }

    public class FileSystemDropEventArgs : EventArgs
    {
        public FileSystemDropEventArgs(string file) { File = file; }
        public string File { get; private set; }
    }

    /// <summary>A user control with message helpers that can accept a dropped file of given types.</summary>
    public class FunctionalUserControl : UserControl
    {
        public bool EnableDropFile
        {
            get { return AllowDrop; }
            set { AllowDrop = value; }
        }

        /// <summary>Extensions (without dot) a dropped file may have; null accepts any.</summary>
        public string[] EnableFileType { get; set; }

        public event EventHandler<FileSystemDropEventArgs> FileSystemDroped;

        public static void Information(string message) { MessageDialog.Information(message); }
        public static void Error(string message) { MessageDialog.Error(message); }
        public static bool Question(string message) { return MessageDialog.Question(message); }
        public static bool Question(string message, bool defaultYes) { return MessageDialog.Question(message, defaultYes); }

        private string GetDroppedFile(DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length != 1 || !System.IO.File.Exists(files[0]))
                return null;
            var ext = Path.GetExtension(files[0]).Trim('.');
            if (EnableFileType != null && !EnableFileType.Contains(ext, StringComparer.OrdinalIgnoreCase))
                return null;
            return files[0];
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (EnableDropFile && GetDroppedFile(drgevent) != null)
                drgevent.Effect = DragDropEffects.Copy;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            var file = EnableDropFile ? GetDroppedFile(drgevent) : null;
            if (file != null && FileSystemDroped != null)
                FileSystemDroped(this, new FileSystemDropEventArgs(file));
        }
    }

    public static class ControlExtensionMethods
    {
        /// <summary>Runs the method on the control's thread and waits for it.</summary>
        public static object Invoke(Control control, Delegate method, params object[] args)
        {
            return control.InvokeRequired ? control.Invoke(method, args) : method.DynamicInvoke(args);
        }
    }

    public interface IWaitingDialog
    {
        string Title { get; set; }
        int Progress { get; set; }
        int ProgressMax { get; set; }
        string Information { get; set; }
        object ResultData { get; set; }
    }

    /// <summary>Runs WorkerCallback on a worker thread while showing its progress; closes when it ends.</summary>
    public class WaitingDialog : Form, IWaitingDialog
    {
        private readonly Label _label = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Label _info = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Top, Height = 20, Style = ProgressBarStyle.Marquee };

        public WaitingDialog()
        {
            Text = "请稍等...";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 80);
            Padding = new Padding(6);
            Controls.Add(_bar);
            Controls.Add(_info);
            Controls.Add(_label);
        }

        public Action<object, IWaitingDialog> WorkerCallback { get; set; }
        public object Data { get; set; }
        public object ResultData { get; set; }
        public Exception Exception { get; private set; }

        public string Title
        {
            get { return _label.Text; }
            set { UiInvoke(() => _label.Text = value); }
        }

        public string Information
        {
            get { return _info.Text; }
            set { UiInvoke(() => _info.Text = value); }
        }

        public int ProgressMax
        {
            get { return _bar.Maximum; }
            set { UiInvoke(() => { _bar.Style = value > 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee; _bar.Maximum = Math.Max(value, 0); }); }
        }

        public int Progress
        {
            get { return _bar.Value; }
            set { UiInvoke(() => _bar.Value = Math.Max(_bar.Minimum, Math.Min(_bar.Maximum, value))); }
        }

        private void UiInvoke(Action action)
        {
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var thread = new Thread(() =>
            {
                try
                {
                    if (WorkerCallback != null)
                        WorkerCallback(Data, this);
                }
                catch (Exception ex)
                {
                    Exception = ex;
                }
                try
                {
                    BeginInvoke(new Action(Close));
                }
                catch (InvalidOperationException)
                {
                    // The dialog was closed already.
                }
            }) { IsBackground = true };
            thread.Start();
        }
    }

    public interface IYetAnotherWaitingInfo
    {
        string Title { get; set; }
        int TaskCount { get; set; }
        int TaskIndex { get; set; }
    }

    /// <summary>A waiting dialog whose work reports a task count and the index of the task being done.</summary>
    public class YetAnotherWaitingDialog : IDisposable, IYetAnotherWaitingInfo
    {
        private readonly WaitingDialog _dialog = new WaitingDialog();
        private int _taskIndex;

        public Action<IYetAnotherWaitingInfo> WorkCallbackAdvanced { get; set; }
        public Exception Exception { get { return _dialog.Exception; } }

        public string Title
        {
            get { return _dialog.Title; }
            set { _dialog.Title = value; }
        }

        public int TaskCount
        {
            get { return _dialog.ProgressMax; }
            set { _dialog.ProgressMax = value; }
        }

        public int TaskIndex
        {
            get { return _taskIndex; }
            set { _dialog.Progress = _taskIndex = value; }
        }

        public DialogResult ShowDialog()
        {
            _dialog.WorkerCallback = (data, dlg) => WorkCallbackAdvanced(this);
            return _dialog.ShowDialog();
        }

        public void Dispose()
        {
            _dialog.Dispose();
        }
    }

    /// <summary>The option window: a list of pages on the left, the selected page on the right, OK saves every page.</summary>
    public class OptionConfigForm : Form
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Left, Width = 140, View = View.LargeIcon, MultiSelect = false, HideSelection = false };
        private readonly Panel _host = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6) };
        private readonly List<AbstractOptionConfigUI> _pages = new List<AbstractOptionConfigUI>();

        public OptionConfigForm()
        {
            Text = "选项";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            _list.LargeImageList = new ImageList { ImageSize = new Size(32, 32), ColorDepth = ColorDepth.Depth32Bit };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "确定" };
            ok.Click += (s, e) =>
            {
                if (_pages.All(p => p.Save()))
                {
                    DialogResult = DialogResult.OK;
                }
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_host);
            Controls.Add(_list);
            Controls.Add(buttons);
            _list.SelectedIndexChanged += (s, e) =>
            {
                if (_list.SelectedItems.Count == 0)
                    return;
                _host.Controls.Clear();
                var page = (AbstractOptionConfigUI)_list.SelectedItems[0].Tag;
                page.Dock = DockStyle.Fill;
                _host.Controls.Add(page);
            };
        }

        public void AddOptionPage(AbstractOptionConfigUI page)
        {
            _pages.Add(page);
            var key = _pages.Count.ToString();
            if (page.BigImage != null)
                _list.LargeImageList.Images.Add(key, page.BigImage);
            _list.Items.Add(new ListViewItem(page.DisplayText, key) { Tag = page });
            if (_pages.Count == 1)
                _list.Items[0].Selected = true;
        }

        /// <summary>A page of the option window.</summary>
        public class AbstractOptionConfigUI : UserControl
        {
            public virtual string DisplayText { get; set; }
            public virtual Image Image { get; set; }
            public virtual Image BigImage { get; set; }
            public virtual bool Save() { return true; }
        }
    }
}
