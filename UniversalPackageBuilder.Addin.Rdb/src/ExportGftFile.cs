/*
 * Exports the GFT files found under the physical folder of the main window's current package
 * entry, decoding each into the chosen folder, and can also copy common image files. btnOk_Click
 * only checks that a path was typed, then calls DoExport, reports the count and closes. DoExport
 * runs on the UI thread and mirrors each file's path relative to the entry folder under the
 * target. It updates the tip bar as it goes, and IsImageFile decides which non-GFT files are
 * included.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3;

namespace UniversalPackageBuilder.Addin.Rdb
{
    public class ExportGftFile : FunctionalForm
    {
        public ExportGftFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Entries carry the leading dot so they compare directly with Path.GetExtension results.
        /// </summary>
        string[] imageFileExtensions = new[] { ".gif", ".jpg", ".png", ".bmp", ".ico" };

        /// <summary>
        /// txtPath changes only when the folder dialog returns OK, so cancelling keeps any typed or
        /// dropped path.
        /// </summary>
        private void btnBrowser_Click(object sender, EventArgs e)
        {
            if (fbdPath.ShowDialog() != DialogResult.OK)
                return;
            txtPath.Text = fbdPath.SelectedPath;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Only a blank path is rejected. A folder that does not exist yet is created by
            // DoExport through CreateDirectory.
            if (string.IsNullOrWhiteSpace(txtPath.Text))
            {
                Information("请选择导出的目录！");
                return;
            }
            // An exception from DoExport leaves this handler before Close, so the form stays open.
            var exportedCount = DoExport(txtPath.Text);
            Information(string.Format("已经成功导出了 {0} 个文件。", exportedCount));
            Close();
        }

        private int DoExport(string savepath)
        {
            var fm = MainForm.InstanceForm;
            // The trailing separator makes Substring(dirIndex) return a relative path with no
            // leading separator. Otherwise Path.Combine would treat it as rooted and drop
            // savepath.
            var dir = fm.CurrentPackage.GetFullPhysicsPath(fm.CurrentPackageEntry).EnsureEndWith(Path.DirectorySeparatorChar.ToString());
            var dirIndex = dir.Length;
            var include = chkIncludeImages.Checked;
            tipBarMessage1.ApplyColorSchema(FSLib.Windows.Drawing.ColorSchema.GetSysColorSchema(0));
            tipBarMessage1.Image = Resources._131;
            tipBarMessage1.Text = "准备导出....";
            // The export runs on the UI thread, so DoEvents lets the tip bar repaint between
            // files.
            Application.DoEvents();
            // Lists everything recursively, then keeps .gft files in any letter case, plus images
            // when the checkbox is on. Because of the short-circuit, IsImageFile is called only in
            // that case.
            var files = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories).Where(s =>
                s.EndsWith(".gft", StringComparison.OrdinalIgnoreCase) || (include && IsImageFile(s))).ToArray();
            foreach (var item in files)
            {
                var filePath = item.Substring(dirIndex);
                tipBarMessage1.Text = "正在导出 " + filePath + " ...";
                Application.DoEvents();
                var path = Path.Combine(savepath, filePath);
                // Recreates the package's subfolder layout under savepath.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // GFT files are decoded and their extension replaced. Other images are copied,
                // overwriting any file already there.
                if (item.EndsWith(".gft", StringComparison.OrdinalIgnoreCase))
                {
                    string ext;
                    var buffer = GftProcessor.ConvertToDataBuffer(item, out ext);
                    File.WriteAllBytes(System.IO.Path.ChangeExtension(path, ext), buffer);
                }
                else
                    System.IO.File.Copy(item, path, true);
            }
            // The tip bar's color scheme and icon are switched at the end, just as they were at
            // the start.
            tipBarMessage1.ApplyColorSchema(FSLib.Windows.Drawing.ColorSchema.GetSysColorSchema(1));
            tipBarMessage1.Image = Resources.tick_16;
            tipBarMessage1.Text = string.Format("已经成功导出了 {0} 个文件。", files.Length);
            // The count includes copied plain images as well as converted GFT files.
            return files.Length;
        }

        /// <summary>
        /// Only the five extensions in imageFileExtensions count as images.
        /// </summary>
        private bool IsImageFile(string path)
        {
            // Case-insensitive, so ".PNG" matches ".png".
            return imageFileExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this form's InitializeComponent, so only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            FSLib.Windows.Components.CueInfo cueInfo1 = new FSLib.Windows.Components.CueInfo(true);
            this.label1 = new System.Windows.Forms.Label();
            this.btnBrowser = new FSLib.Windows.Controls.ButtonExtend();
            this.btnCancel = new FSLib.Windows.Controls.ButtonExtend();
            this.tipBarMessage1 = new FSLib.Windows.Controls.Common.TipBarMessage();
            this.chkIncludeImages = new System.Windows.Forms.CheckBox();
            this.fbdPath = new System.Windows.Forms.FolderBrowserDialog();
            this.txtPath = new FSLib.Windows.Controls.Common.ExTextBox();
            this.cueProvider1 = new FSLib.Windows.Components.CueProvider();
            this.btnOk = new FSLib.Windows.Controls.ButtonExtend();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "导出解码后的图片到:";
            // 
            // btnBrowser
            // 
            this.btnBrowser.Image = global::UniversalPackageBuilder.Addin.Rdb.Properties.Resources.folder_16;
            this.btnBrowser.Location = new System.Drawing.Point(423, 5);
            this.btnBrowser.Name = "btnBrowser";
            this.btnBrowser.ShowShield = false;
            this.btnBrowser.Size = new System.Drawing.Size(37, 21);
            this.btnBrowser.TabIndex = 2;
            this.btnBrowser.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnBrowser.UseVisualStyleBackColor = true;
            this.btnBrowser.Click += new System.EventHandler(this.btnBrowser_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = global::UniversalPackageBuilder.Addin.Rdb.Properties.Resources.block_16;
            this.btnCancel.Location = new System.Drawing.Point(396, 37);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ShowShield = false;
            this.btnCancel.Size = new System.Drawing.Size(64, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tipBarMessage1
            // 
            this.tipBarMessage1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(231)))));
            this.tipBarMessage1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(0)))), ((int)(((byte)(29)))));
            this.tipBarMessage1.BorderThickness = 1;
            this.tipBarMessage1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tipBarMessage1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(0)))), ((int)(((byte)(29)))));
            this.tipBarMessage1.Image = global::UniversalPackageBuilder.Addin.Rdb.Properties.Resources._050;
            this.tipBarMessage1.Location = new System.Drawing.Point(0, 79);
            this.tipBarMessage1.Name = "tipBarMessage1";
            this.tipBarMessage1.Padding = new System.Windows.Forms.Padding(3);
            this.tipBarMessage1.Size = new System.Drawing.Size(472, 24);
            this.tipBarMessage1.TabIndex = 4;
            this.tipBarMessage1.Text = "目标文件夹中的同名文件将会被覆盖，请尽量选择空文件夹。";
            // 
            // chkIncludeImages
            // 
            this.chkIncludeImages.AutoSize = true;
            this.chkIncludeImages.Location = new System.Drawing.Point(12, 41);
            this.chkIncludeImages.Name = "chkIncludeImages";
            this.chkIncludeImages.Size = new System.Drawing.Size(120, 16);
            this.chkIncludeImages.TabIndex = 5;
            this.chkIncludeImages.Text = "包含其它图片文件";
            this.chkIncludeImages.UseVisualStyleBackColor = true;
            // 
            // fbdPath
            // 
            this.fbdPath.Description = "选择导出的目录";
            // 
            // txtPath
            // 
            cueInfo1.Text = "请选择一个文件夹，或拖放一个文件夹到这里";
            this.cueProvider1.SetCue(this.txtPath, cueInfo1);
            this.txtPath.DragAcceptFile = false;
            this.txtPath.DragAcceptFileExtensions = null;
            this.txtPath.DragAcceptFolder = true;
            this.txtPath.DragAllowMultiple = false;
            this.txtPath.EnterToNextControl = false;
            this.txtPath.IgnoreOnProgramTextChange = false;
            this.txtPath.Location = new System.Drawing.Point(128, 5);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(289, 21);
            this.txtPath.TabIndex = 6;
            // 
            // btnOk
            // 
            this.btnOk.Image = global::UniversalPackageBuilder.Addin.Rdb.Properties.Resources.tick_16;
            this.btnOk.Location = new System.Drawing.Point(326, 37);
            this.btnOk.Name = "btnOk";
            this.btnOk.ShowShield = false;
            this.btnOk.Size = new System.Drawing.Size(64, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "确定";
            this.btnOk.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // ExportGftFile
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(472, 103);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.chkIncludeImages);
            this.Controls.Add(this.tipBarMessage1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnBrowser);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportGftFile";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "导出GFT文件";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        private System.Windows.Forms.Label label1;
        private FSLib.Windows.Controls.ButtonExtend btnBrowser;
        private FSLib.Windows.Controls.ButtonExtend btnOk;
        private FSLib.Windows.Controls.ButtonExtend btnCancel;
        private FSLib.Windows.Controls.Common.TipBarMessage tipBarMessage1;
        private System.Windows.Forms.CheckBox chkIncludeImages;
        private System.Windows.Forms.FolderBrowserDialog fbdPath;
        /// <summary>
        /// The designer lets this box accept a dropped folder, so the path may be typed, dropped or
        /// browsed, and it is not checked against the disk.
        /// </summary>
        private FSLib.Windows.Controls.Common.ExTextBox txtPath;
        private FSLib.Windows.Components.CueProvider cueProvider1;
    }
}
