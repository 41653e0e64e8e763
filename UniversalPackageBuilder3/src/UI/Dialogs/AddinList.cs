/*
 * Dialog that lists loaded add-ins grouped by category. A static constructor subscribes once to
 * UpbEvents.FetchAddinList, adding the file handlers, preview handlers and shells under their
 * category names. On load the form raises that event, makes a list group for each returned
 * category, and adds a row of name, description, version and author for each non-null add-in.
 * Window state is restored on load and saved on close.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder3.UI.Dialogs
{
    /// <summary>
    /// 插件列表：按类别列出已加载的插件
    /// </summary>
    public class AddinList : FunctionalForm
    {
        private ListView lstAddins;

        static AddinList()
        {
            // Subscribing here adds the handler only once per process, however often the dialog is
            // opened, and it is in place before the first instance loads.
            UpbEvents.FetchAddinList += (s, e) =>
            {
                e.RegistedAddin.Add("文件处理器", ProcessorManager.FileHandlers);
                e.RegistedAddin.Add("预览处理器", ProcessorManager.PreviewHandlers);
                e.RegistedAddin.Add("外壳扩展", ProcessorManager.Shells);
            };
        }

        public AddinList()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Config.Current.RestoreFormStat(this);
            foreach (var category in UpbEvents.OnFetchAddinList())
            {
                var group = new ListViewGroup(category.Key);
                this.lstAddins.Groups.Add(group);
                foreach (var addin in category.Value.Where(s => s != null))
                    this.lstAddins.Items.Add(new ListViewItem(new[] { addin.Name, addin.Description, addin.Version, addin.Author }, group));
            }
            // Columns are sized to their content after all rows have been added.
            this.lstAddins.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Config.Current.SaveFormStat(this);
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.lstAddins = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            this.lstAddins.Columns.Add("名称", 180);
            this.lstAddins.Columns.Add("说明", 260);
            this.lstAddins.Columns.Add("版本", 80);
            this.lstAddins.Columns.Add("作者", 100);
            var btnClose = new Button { Text = "关闭", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            this.Controls.Add(this.lstAddins);
            this.Controls.Add(btnClose);
            this.CancelButton = btnClose;
            this.ClientSize = new Size(640, 400);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "插件列表";
        }
    }
}
