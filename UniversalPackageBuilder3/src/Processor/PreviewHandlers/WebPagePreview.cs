/*
 * Shows a package file in an embedded browser and lets a file dropped on the browser replace the
 * entry after a confirmation.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Controls;
using System.IO;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    public class WebPagePreview : PreviewControlBase, IPreviewControl
    {
        private IContainer components;
        private WebBrowserEx browser;

        public WebPagePreview()
        {
            InitializeComponent();
        }

        public override void UpdatePreview()
        {
            base.UpdatePreview();
            if (CurrentEntry != null)
            {
                browser.Navigate(CurrentEntry.CurrentFilePath);
                MainForm.InstanceForm.SetStatusText("拖放文件到预览区域替换文件");
            }

        }

        private void browser_DragFile(object sender, DragFileEventArgs e)
        {
            // Only the first dropped path is used. Nothing happens when no entry is selected or
            // when that path does not exist.
            if (CurrentEntry == null || e.Files.Length < 1 || !File.Exists(e.Files[0]))
                return;
            string file = e.Files.First();
            if (!Question("确定使用 “{0}” 来替换？".FormatWith(file), true))
                return;
            // Unlike the image control, this does not call UpdatePreview itself; the Changed
            // subscription from PreviewControlBase re-renders if the entry raises that event.
            CurrentEntry.ReplacedFilePath = e.Files.First();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.browser = new FSLib.Windows.Controls.WebBrowserEx();
            this.SuspendLayout();
            // 
            // browser
            // 
            this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.EnableFileDrag = true;
            this.browser.Location = new System.Drawing.Point(0, 0);
            this.browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.browser.Name = "browser";
            this.browser.Size = new System.Drawing.Size(150, 150);
            this.browser.TabIndex = 0;
            this.browser.DragFile += new FSLib.Windows.Controls.DragFileEventHandler(this.browser_DragFile);
            // 
            // WebPagePreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.browser);
            this.Name = "WebPagePreview";
            this.ResumeLayout(false);
        }
    }
}
