/*
 * Hosts one tab per preview handler, each holding a single preview control, and reuses those tabs
 * across selections. GetPreviewHandler looks for an existing tab whose handler fits the node type,
 * and the extension for files. When none fits, it asks ProcessorManager for a handler and builds a
 * new tab. The outgoing preview is notified before the switch, and each newly selected tab
 * refreshes with the main form's current package and selected node.
 */
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder3.UI.Controls
{
    public class PreviewTabControl : TabControl
    {
        public PreviewTabControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);

            ImageList = new ImageList
            {
                ImageSize = new System.Drawing.Size(16, 16),
                ColorDepth = ColorDepth.Depth32Bit
            };

        }

        /// <summary>
        /// 清空预览缓存与历史预览
        /// </summary>
        /// <remarks>不建议使用的方法</remarks>
        public void ClearPreview()
        {
            // Removes the tabs and releases them with their preview controls; GetPreviewHandler
            // creates new ones as needed.
            var pages = this.TabPages.Cast<TabPage>().ToArray();
            // The collection is cleared before the pages are disposed, so no disposed page stays
            // in TabPages.
            this.TabPages.Clear();
            pages.ForEach(s => s.Dispose());
        }
        /// <summary>
        /// 获取指定节点的预览窗体
        /// </summary>
        /// <param name="type">预览窗体支持的节点类型</param>
        /// <param name="extension">预览窗体请求的扩展名</param>
        /// <returns>如果找到则返回预览窗体，否则返回空</returns>
        public IPreviewControl GetPreviewHandler(NodeType type, string extension)
        {
            IPreviewHandler previewHandler = null;
            TabPage tabPage = null;
            IPreviewControl preview = null;

            foreach (TabPage item in this.TabPages)
            {
                // Each tab must hold its preview control as its first child control.
                IPreviewControl tabPreview = item.Controls[0] as IPreviewControl;
                IPreviewHandler handler = tabPreview.PreviewHandler;
                // The handler's PreviewType must contain every flag of type. File nodes also need
                // a case-insensitive extension match, while other types match by type alone; the
                // first fitting tab wins.
                if ((handler.PreviewType & type) == type)
                {
                    if (type == NodeType.DetailFileNode)
                    {
                        if (handler.SupportExtensions.Contains(extension, System.StringComparer.OrdinalIgnoreCase))
                        {
                            previewHandler = handler;
                            preview = tabPreview;
                            tabPage = item;
                            break;
                        }
                    }
                    else
                    {
                        previewHandler = handler;
                        preview = tabPreview;
                        tabPage = item;
                        break;
                    }
                }
            }
            if (previewHandler == null)
            {
                previewHandler = ProcessorManager.GetPreviewHandler(type, extension);
                if (previewHandler == null)
                    return null;
                // Without an icon, no image is added, so IndexOfKey gives -1 and the tab shows no
                // image.
                if (previewHandler.Icon != null)
                    this.ImageList.Images.Add(previewHandler.GetType().FullName, previewHandler.Icon);
                tabPage = new TabPage(previewHandler.Name)
                {
                    ImageKey = previewHandler.GetType().FullName,
                    ImageIndex = ImageList.Images.IndexOfKey(previewHandler.GetType().FullName)
                };
                // The tab is filled with a new preview control docked to fill it before it is
                // added, since adding the first tab already selects it.
                preview = previewHandler.CreatePreview(MainForm.InstanceForm);

                var control = preview.PreviewControl;
                control.Dock = DockStyle.Fill;
                tabPage.Controls.Add(control);
                this.TabPages.Add(tabPage);
            }
            // The outgoing preview is told before SelectTab, which can raise
            // OnSelectedIndexChanged and refresh the incoming one.
            if (this.SelectedTab != null)
                (this.SelectedTab.Controls[0] as IPreviewControl).BeforeUpdatePreview();
            SelectTab(tabPage);
            return preview;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // With no tab selected there is nothing to refresh, so the method returns.
            if (this.SelectedTab == null)
                return;
            (this.SelectedTab.Controls[0] as IPreviewControl).UpdatePreview(MainForm.InstanceForm.CurrentPackage, MainForm.InstanceForm.FileList.SelectedNode as FileNodeBase);
        }
    }
}
