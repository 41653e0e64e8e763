using System;
using System.Drawing;
using System.Windows.Forms;
using FSLib.Windows.Forms;

namespace UPB3.ExternalEditor.Gmd.UI.Dialogs
{
    /// <summary>
    /// 编辑逻辑值属性
    /// </summary>
    public class DataBoolEditor : FunctionalForm
    {
        private CheckBox chkValue;

        public DataBoolEditor(GmdAttribute attribute)
        {
            InitializeComponent();
            this.Text = "编辑 {0}".FormatWith(attribute.NodeName);
            this.chkValue.Checked = (bool)attribute.Value;
        }

        /// <summary>
        /// 新的值
        /// </summary>
        public bool Value
        {
            get { return this.chkValue.Checked; }
        }

        private void InitializeComponent()
        {
            this.chkValue = new CheckBox { Text = "值为真(&T)", AutoSize = true, Location = new Point(12, 12) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk });
            this.Controls.Add(this.chkValue);
            this.Controls.Add(buttons);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(240, 74);
            this.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
