using System;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder3.UI.Dialogs
{
    /// <summary>
    /// 有多个文件处理器支持同一个文件时，由用户选择其中一个
    /// </summary>
    public class MultiFileHandlerFound : FunctionalForm
    {
        private ListView lstHandlers;
        private Button btnOk;
        private Button btnCancel;

        public MultiFileHandlerFound()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 可供选择的文件处理器
        /// </summary>
        public IFileHandler[] Handlers { get; set; }

        /// <summary>
        /// 选中的文件处理器
        /// </summary>
        public IFileHandler SelectedHandler
        {
            // Null when no row is selected or the row's Tag is not an IFileHandler.
            get { return this.lstHandlers.SelectedItems.Count == 0 ? null : this.lstHandlers.SelectedItems[0].Tag as IFileHandler; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Config.Current.RestoreFormStat(this);
            this.lstHandlers.SmallImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new System.Drawing.Size(16, 16) };
            // A null Handlers shows an empty list, and the FormClosing rule then blocks closing
            // with OK.
            foreach (var handler in Handlers ?? new IFileHandler[0])
            {
                // Icons are keyed by the handler's type name.
                var key = handler.GetType().FullName;
                if (handler.Icon != null)
                    this.lstHandlers.SmallImageList.Images.Add(key, handler.Icon);
                // A handler without an icon still gets the key; with no image under it, the row
                // shows none.
                var item = new ListViewItem(handler.Name, key) { Tag = handler };
                item.SubItems.Add(handler.Description);
                this.lstHandlers.Items.Add(item);
            }
            // The first row is preselected so OK works without clicking.
            if (this.lstHandlers.Items.Count > 0)
                this.lstHandlers.Items[0].Selected = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Config.Current.SaveFormStat(this);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The FormClosing handler added at the end keeps the dialog open when OK is chosen with
        /// nothing selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstHandlers = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            this.lstHandlers.Columns.Add("类型", 160);
            this.lstHandlers.Columns.Add("说明", 260);
            this.lstHandlers.DoubleClick += (s, e) => this.btnOk.PerformClick();
            this.btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            this.btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { this.btnCancel, this.btnOk });
            this.Controls.Add(this.lstHandlers);
            this.Controls.Add(buttons);
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(440, 240);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "请选择文件类型";
            this.FormClosing += (s, e) =>
            {
                if (this.DialogResult == DialogResult.OK && this.SelectedHandler == null)
                    e.Cancel = true;
            };
        }
    }
}
