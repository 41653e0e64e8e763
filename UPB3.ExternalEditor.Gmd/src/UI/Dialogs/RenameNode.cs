using System;
using System.Drawing;
using System.Windows.Forms;
using FSLib.Windows.Forms;

namespace UPB3.ExternalEditor.Gmd.UI.Dialogs
{
    /// <summary>
    /// 重命名节点
    /// </summary>
    public class RenameNode : FunctionalForm
    {
        private TextBox txtName;
        private string _originalName;

        public RenameNode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 原名称。以尖括号包裹的名称只显示括号内的文字，重命名时括号会保留
        /// </summary>
        public string OriginalName
        {
            get { return _originalName; }
            set
            {
                _originalName = value;
                this.txtName.Text = value.Length > 1 && value.StartsWith("<") && value.EndsWith(">") ? value.Substring(1, value.Length - 2) : value;
                this.txtName.SelectAll();
            }
        }

        /// <summary>
        /// 新名称
        /// </summary>
        public string NewName { get; private set; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult != DialogResult.OK)
                return;
            if (this.txtName.Text.Trim().IsNullOrEmpty())
            {
                Information("请输入新名称。");
                e.Cancel = true;
                return;
            }
            NewName = this.txtName.Text;
        }

        private void InitializeComponent()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.txtName = new TextBox { Dock = DockStyle.Fill };
            table.Controls.Add(new Label { Text = "新名称(&N)：", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(this.txtName, 1, 0);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk });
            this.Controls.Add(table);
            this.Controls.Add(buttons);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(320, 74);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "重命名";
        }
    }
}
