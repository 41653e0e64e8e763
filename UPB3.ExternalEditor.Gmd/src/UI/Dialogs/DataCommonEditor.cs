using System;
using System.Drawing;
using System.Windows.Forms;
using FSLib.Windows.Forms;

namespace UPB3.ExternalEditor.Gmd.UI.Dialogs
{
    /// <summary>
    /// 编辑数值或字符串属性，输入按属性原有值的类型解析
    /// </summary>
    public class DataCommonEditor : FunctionalForm
    {
        private TextBox txtValue;
        private Type _valueType;

        public DataCommonEditor(GmdAttribute attribute)
        {
            InitializeComponent();
            _valueType = attribute.Value.GetType();
            this.Text = "编辑 {0}（{1}）".FormatWith(attribute.NodeName, attribute.NodeType);
            this.txtValue.Text = attribute.Value.ToString();
        }

        /// <summary>
        /// 新的值，类型与属性原有的值相同
        /// </summary>
        public object Value { get; private set; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult != DialogResult.OK)
                return;
            try
            {
                Value = Convert.ChangeType(this.txtValue.Text, _valueType);
            }
            catch (Exception)
            {
                Information("看起来阁下输入的内容不怎么对劲...");
                e.Cancel = true;
            }
        }

        private void InitializeComponent()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.txtValue = new TextBox { Dock = DockStyle.Fill };
            table.Controls.Add(new Label { Text = "值(&V)：", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(this.txtValue, 1, 0);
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
        }
    }
}
