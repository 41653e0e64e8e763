using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Forms;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// 从RDB文件目录中选择一个RDB文件
    /// </summary>
    public class RdbSelector : FunctionalForm
    {
        private Label lblPath;
        private ListBox lstFiles;

        /// <summary>
        /// 列表中各项对应的文件完整路径
        /// </summary>
        private string[] _files = new string[0];

        public RdbSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 确定后返回选中的RDB文件路径
        /// </summary>
        public string SelectedFile { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadFiles();
        }

        /// <summary>
        /// 列出目录下所有的RDB文件
        /// </summary>
        private void LoadFiles()
        {
            var path = RdbShell.PathCollection["qq"];
            this.lstFiles.Items.Clear();
            // Without a usable directory, _files is emptied as well, so no stale path can be
            // matched to a list index.
            if (path.IsNullOrEmpty() || !Directory.Exists(path))
            {
                this.lblPath.Text = "尚未设置RDB文件所在的目录，请点击“选择目录”。";
                _files = new string[0];
                return;
            }
            this.lblPath.Text = path;
            // _files and the list items share indexes. OnFormClosing maps SelectedIndex back
            // through _files, so both must be filled in the same order.
            _files = IOUtility.GetAllFiles(path).Where(s => s.EndsWith(".rdb", StringComparison.OrdinalIgnoreCase)).ToArray();
            // Names are shown relative to the directory. For example, the directory "D:\rdb" and
            // the file "D:\rdb\a\b.rdb" show as "a\b.rdb".
            this.lstFiles.Items.AddRange(_files.Select(s => (object)s.Substring(path.Length).TrimStart('\\', '/')).ToArray());
        }

        private void btnFolder_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog { Description = "选择RDB文件所在的目录", SelectedPath = RdbShell.PathCollection["qq"] ?? "" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The directory is saved to the config at once, even if this selector is then
                // cancelled.
                RdbShell.SetQqPath(dlg.SelectedPath);
            }
            LoadFiles();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only an OK close needs a selection. Cancel or closing the window leaves SelectedFile
            // unset.
            if (this.DialogResult != DialogResult.OK)
                return;
            if (this.lstFiles.SelectedIndex == -1)
            {
                Information("请选择一个RDB文件。");
                // Cancelling the close keeps the dialog open so a file can still be picked.
                e.Cancel = true;
                return;
            }
            SelectedFile = _files[this.lstFiles.SelectedIndex];
        }

        private void InitializeComponent()
        {
            this.lblPath = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0) };
            this.lstFiles = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            var btnFolder = new Button { Text = "选择目录(&D)...", AutoSize = true };
            btnFolder.Click += this.btnFolder_Click;
            this.lstFiles.DoubleClick += (s, e) =>
            {
                if (this.lstFiles.SelectedIndex != -1)
                {
                    this.DialogResult = DialogResult.OK;
                }
            };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk, btnFolder });
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(buttons);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(420, 300);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "选择RDB文件";
        }
    }
}
