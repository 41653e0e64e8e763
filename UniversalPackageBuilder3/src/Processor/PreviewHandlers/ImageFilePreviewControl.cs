/*
 * Previews an image entry of a package and lets the user save a copy or replace it. UpdatePreview
 * tries FileLoaderManager first, then icon extraction for .ico files, then decoding the raw bytes,
 * and for JPEG files a FluxJpeg decoder. If all of these fail it shows an error image. Replacing,
 * by dialog or by dropping a file, asks for confirmation, sets the entry's ReplacedFilePath and
 * re-renders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using UniversalPackageBuilder3.Configuration;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    /// <summary>
    /// 图像文件预览控件
    /// </summary>
    public class ImageFilePreviewControl : PreviewControlBase, IPreviewControl
    {
        private System.ComponentModel.IContainer components;

        private ToolStrip toolStrip1;
        private Panel panel1;
        private PictureBox pbPreview;
        private ToolStripButton tsSaveAs;
        private ToolStripButton tsReplace;
        private SaveFileDialog saveDlg;
        private OpenFileDialog openDlg;
        private ToolStripLabel tslInfo;

        /// <summary>
        /// 初始化 PreviewControl 的新实例
        /// </summary>
        public ImageFilePreviewControl()
        {
            InitializeComponent();

            // Drops are accepted only for these types and go through ReplaceWithNewFile, the same
            // confirmed path the toolbar button uses.
            EnableDropFile = true;
            EnableFileType = new string[] { "png", "bmp", "jpg", "jpeg", "ico" };
            FileSystemDroped += ImageFilePreviewControl_FileSystemDroped;
        }

        void ImageFilePreviewControl_FileSystemDroped(object sender, FSLib.Windows.Forms.FileSystemDropEventArgs e)
        {
            ReplaceWithNewFile(e.File);
        }

        public override void UpdatePreview()
        {
            base.UpdatePreview();

            // Both buttons start disabled so every early return below leaves them off; only a
            // successful decode re-enables them.
            this.tsSaveAs.Enabled = false;
            tsReplace.Enabled = false;

            // 只允许使用图像文件
            if (CurrentEntry == null || (!this.ValidateNode()))
            {
                pbPreview.Image = Properties.Resources.NoneImage;
                this.tslInfo.Text = "";
                return;
            }

            string path = CurrentEntry.CurrentFilePath;

            Image img = FileLoaderManager.LoadContent<Image>(path);
            if (img == null)
            {
                 if (path.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
                {
                    // The icon is converted to a bitmap so the Icon can be disposed while the
                    // image stays usable.
                    using (Icon icon = Icon.ExtractAssociatedIcon(path))
                        img = icon.ToBitmap();
                }
                else
                {
                    byte[] buffer = File.ReadAllBytes(path);
                    img = buffer.ToImage();
                    if (img == null)
                    {
                        // Only .jpg and .jpeg files get a second attempt with the FluxJpeg
                        // decoder.
                        if (path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                        {
                            img = DecodeUsingFjCore(buffer);
                        }
                    }
                }
            }
           
            pbPreview.Image = img ?? Properties.Resources.PreviewError;

            if (img == null)
            {
                tslInfo.Text = "";
                MainForm.InstanceForm.SetStatusText("无法显示预览");
                return;
            }

            // For example, a 640x480 ARGB PNG shows Format32bppArgb with 640 and 480 in the info
            // label.
            tslInfo.Text = "格式：{0}，解析度：{1}像素x{2}像素".FormatWith(img.PixelFormat.ToString(), img.Width, img.Height);
            tsReplace.Enabled = tsSaveAs.Enabled = true;
            MainForm.InstanceForm.SetStatusText("拖动图片到预览区域替换");
        }

        /// <summary>
        /// Any decoder exception yields null, so the caller falls back to the error image.
        /// </summary>
        private Image DecodeUsingFjCore(byte[] buffer)
        {
            try
            {
                using (var ms = new MemoryStream(buffer))
                {
                    var decoder = new FluxJpeg.Core.Decoder.JpegDecoder(ms);
                    return decoder.Decode().Image.ToBitmap();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void UphdatePreview()
        {
        }

        private void tsSaveAs_Click(object sender, EventArgs e)
        {
            // Copies from the entry's physical file; if that file does not exist, a message is
            // shown and nothing is copied.
            string path = this.Package.GetFullPhysicsPath(CurrentEntry);
            if (!File.Exists(path))
            {
                Information("没有可保存的图片数据。");
                return;
            }

            saveDlg.FileName = Path.GetFileName(path);
            if (saveDlg.ShowDialog() != DialogResult.OK)
                return;

            // Overwrites any existing file at the chosen path.
            File.Copy(path, saveDlg.FileName, true);
            Information("已经成功保存。");
        }

        private void tsReplace_Click(object sender, EventArgs e)
        {
            if (openDlg.ShowDialog() != DialogResult.OK)
                return;

            ReplaceWithNewFile(openDlg.FileName);
        }

        private void ReplaceWithNewFile(string newFilePath)
        {
            if (!Question("确定要使用指定文件替换吗？", true))
                return;
            // Re-renders right after the replacement so the new image and its info appear.
            CurrentEntry.ReplacedFilePath = newFilePath;
            UpdatePreview();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// pbPreview auto-sizes to the image inside an auto-scrolling panel, so large images scroll
        /// at full size instead of being scaled.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsSaveAs = new System.Windows.Forms.ToolStripButton();
            this.tsReplace = new System.Windows.Forms.ToolStripButton();
            this.tslInfo = new System.Windows.Forms.ToolStripLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.openDlg = new System.Windows.Forms.OpenFileDialog();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsSaveAs,
            this.tsReplace,
            this.tslInfo});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(354, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsSaveAs
            // 
            this.tsSaveAs.Image = global::UniversalPackageBuilder3.Properties.Resources.save_32;
            this.tsSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSaveAs.Name = "tsSaveAs";
            this.tsSaveAs.Size = new System.Drawing.Size(64, 22);
            this.tsSaveAs.Text = "另存为";
            this.tsSaveAs.Click += new System.EventHandler(this.tsSaveAs_Click);
            // 
            // tsReplace
            // 
            this.tsReplace.Image = global::UniversalPackageBuilder3.Properties.Resources.Cut;
            this.tsReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsReplace.Name = "tsReplace";
            this.tsReplace.Size = new System.Drawing.Size(52, 22);
            this.tsReplace.Text = "替换";
            this.tsReplace.Click += new System.EventHandler(this.tsReplace_Click);
            // 
            // tslInfo
            // 
            this.tslInfo.Name = "tslInfo";
            this.tslInfo.Size = new System.Drawing.Size(0, 22);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pbPreview);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(354, 217);
            this.panel1.TabIndex = 1;
            // 
            // pbPreview
            // 
            this.pbPreview.Location = new System.Drawing.Point(0, 0);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(134, 24);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbPreview.TabIndex = 0;
            this.pbPreview.TabStop = false;
            // 
            // saveDlg
            // 
            this.saveDlg.Filter = "图片文件(*.bmp;*.png;*.jpg;*.gif;)|*.png;*.bmp;*.jpg;*.gif;";
            this.saveDlg.Title = "图片另存为";
            // 
            // openDlg
            // 
            this.openDlg.Filter = "图片文件(*.bmp;*.png;*.jpg;*.gif;)|*.png;*.bmp;*.jpg;*.gif;";
            this.openDlg.Title = "打开图片文件";
            // 
            // ImageFilePreviewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ImageFilePreviewControl";
            this.Size = new System.Drawing.Size(354, 242);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
