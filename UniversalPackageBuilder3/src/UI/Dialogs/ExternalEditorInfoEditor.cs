/*
 * Dialog that edits one external editor entry: extension pattern, program path and argument.
 * Setting Editor copies the entry into the text boxes, so it must be set after construction and
 * cannot be null. When the dialog closes with OK, an empty extension or program cancels the close
 * with a message. Otherwise the trimmed values are written into the given entry, or into a new one
 * when none was set, and Editor then returns it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FSLib.Windows.Forms;

namespace UniversalPackageBuilder3.UI.Dialogs
{
    /// <summary>
    /// 添加或编辑一个外部编辑器
    /// </summary>
    public class ExternalEditorInfoEditor : FunctionalForm
    {
        private TextBox txtExtension;
        private TextBox txtProgram;
        private TextBox txtArgument;

        public ExternalEditorInfoEditor()
        {
            InitializeComponent();
        }

        private Configuration.ExternalEditor _editor;

        /// <summary>
        /// 编辑的外部编辑器。未设置时，确定后返回一个新的编辑器
        /// </summary>
        public Configuration.ExternalEditor Editor
        {
            get { return _editor; }
            set
            {
                _editor = value;
                // A null value throws NullReferenceException here.
                this.txtExtension.Text = value.Extension;
                this.txtProgram.Text = value.ExecuteFile;
                this.txtArgument.Text = value.Argument;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Config.Current.RestoreFormStat(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Closing any other way skips validation, leaves Editor unchanged and does not save
            // the window state.
            if (this.DialogResult != DialogResult.OK)
                return;
            if (this.txtExtension.Text.Trim().IsNullOrEmpty() || this.txtProgram.Text.Trim().IsNullOrEmpty())
            {
                Information("请输入扩展名和程序路径。");
                e.Cancel = true;
                return;
            }
            // Writes into the object the caller passed, so an edited entry changes in place.
            var editor = _editor ?? new Configuration.ExternalEditor();
            editor.Extension = this.txtExtension.Text.Trim();
            editor.ExecuteFile = this.txtProgram.Text.Trim();
            // The argument keeps its spaces; only the extension and the program path are trimmed.
            editor.Argument = this.txtArgument.Text;
            _editor = editor;
            Config.Current.SaveFormStat(this);
        }

        private void InitializeComponent()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 4, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.txtExtension = new TextBox { Dock = DockStyle.Fill };
            this.txtProgram = new TextBox { Dock = DockStyle.Fill };
            this.txtArgument = new TextBox { Dock = DockStyle.Fill, Text = "\"{0}\"" };
            var btnBrowse = new Button { Text = "浏览(&B)..." };
            btnBrowse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog { Title = "选择编辑器程序", Filter = "所有文件(*.*)|*.*" })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        this.txtProgram.Text = dlg.FileName;
                }
            };
            table.Controls.Add(new Label { Text = "扩展名(&E)：", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(this.txtExtension, 1, 0);
            table.Controls.Add(new Label { Text = "如 htm*;txt", AutoSize = true, Anchor = AnchorStyles.Left }, 2, 0);
            table.Controls.Add(new Label { Text = "程序(&P)：", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(this.txtProgram, 1, 1);
            table.Controls.Add(btnBrowse, 2, 1);
            table.Controls.Add(new Label { Text = "参数(&A)：", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
            table.Controls.Add(this.txtArgument, 1, 2);
            table.Controls.Add(new Label { Text = "{0} 为文件路径", AutoSize = true, Anchor = AnchorStyles.Left }, 2, 2);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk });
            this.Controls.Add(table);
            this.Controls.Add(buttons);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(460, 150);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "外部编辑器";
        }
    }
}
