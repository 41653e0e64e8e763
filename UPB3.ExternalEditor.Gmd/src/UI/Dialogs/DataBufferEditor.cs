using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FSLib.Windows.Forms;

namespace UPB3.ExternalEditor.Gmd.UI.Dialogs
{
    /// <summary>
    /// 以十六进制编辑字节数组属性
    /// </summary>
    public class DataBufferEditor : FunctionalForm
    {
        private TextBox txtValue;

        public DataBufferEditor(GmdAttribute attribute)
        {
            InitializeComponent();
            this.Text = "编辑 {0}".FormatWith(attribute.NodeName);
            this.txtValue.Text = BitConverter.ToString((byte[])attribute.Value).Replace("-", " ");
        }

        /// <summary>
        /// 新的值
        /// </summary>
        public byte[] Value { get; private set; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult != DialogResult.OK)
                return;
            // 空白与连字符只作分隔，其余必须是成对的十六进制数字，如“0A FF 12”
            var hex = Regex.Replace(this.txtValue.Text, @"[\s-]", "");
            if (hex.Length % 2 != 0 || !Regex.IsMatch(hex, "^[0-9a-fA-F]*$"))
            {
                Information("看起来阁下输入的内容不怎么对劲...请输入十六进制数据，如 0A FF 12");
                e.Cancel = true;
                return;
            }
            Value = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private void InitializeComponent()
        {
            this.txtValue = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk });
            this.Controls.Add(this.txtValue);
            this.Controls.Add(buttons);
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(360, 160);
            this.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
