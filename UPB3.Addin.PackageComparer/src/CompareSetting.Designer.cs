using System.Drawing;
using System.Windows.Forms;
using UPB3.Addin.PackageComparer.Properties;

namespace UPB3.Addin.PackageComparer
{
    partial class CompareSetting
    {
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareSetting));
            label1 = new Label();
            label2 = new Label();
            cbSrc = new ComboBox();
            cbDest = new ComboBox();
            chkCompareContent = new CheckBox();
            btnSync = new Button();
            label3 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(21, 21);
            label1.Name = "label1";
            label1.Size = new Size(41, 12);
            label1.TabIndex = 0;
            label1.Text = "参照包";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(21, 77);
            label2.Name = "label2";
            label2.Size = new Size(41, 12);
            label2.TabIndex = 0;
            label2.Text = "目标包";
            // 
            // cbSrc
            // 
            cbSrc.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSrc.FormattingEnabled = true;
            cbSrc.Location = new Point(90, 74);
            cbSrc.Name = "cbSrc";
            cbSrc.Size = new Size(356, 20);
            cbSrc.TabIndex = 1;
            // 
            // cbDest
            // 
            cbDest.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDest.FormattingEnabled = true;
            cbDest.Location = new Point(90, 18);
            cbDest.Name = "cbDest";
            cbDest.Size = new Size(356, 20);
            cbDest.TabIndex = 1;
            // 
            // chkCompareContent
            // 
            chkCompareContent.AutoSize = true;
            chkCompareContent.Checked = true;
            chkCompareContent.CheckState = CheckState.Checked;
            chkCompareContent.Location = new Point(90, 111);
            chkCompareContent.Name = "chkCompareContent";
            chkCompareContent.Size = new Size(174, 16);
            chkCompareContent.TabIndex = 2;
            chkCompareContent.Text = "比较文件的MD5确保内容一致";
            chkCompareContent.UseVisualStyleBackColor = true;
            // 
            // btnSync
            // 
            btnSync.Image = Resources.arrow_circle_double_135;
            btnSync.Location = new Point(343, 136);
            btnSync.Name = "btnSync";
            btnSync.Size = new Size(103, 31);
            btnSync.TabIndex = 3;
            btnSync.Text = "同步";
            btnSync.TextAlign = ContentAlignment.MiddleRight;
            btnSync.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnSync.UseVisualStyleBackColor = true;
            btnSync.Click += new System.EventHandler(btnSync_Click);
            // 
            // label3
            // 
            label3.Image = Resources.arrow_skip_270;
            label3.ImageAlign = ContentAlignment.MiddleLeft;
            label3.Location = new Point(88, 43);
            label3.Name = "label3";
            label3.Size = new Size(395, 29);
            label3.TabIndex = 0;
            label3.Text = "    比较上下包的不同，并将下面的包结构作出修改，直到和上面\r\n    的包一致。上面的包必须是未经修改的（或修改已保存）。";
            // 
            // CompareSetting
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(492, 179);
            Controls.Add(btnSync);
            Controls.Add(chkCompareContent);
            Controls.Add(cbDest);
            Controls.Add(cbSrc);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CompareSetting";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "同步包文件";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private Label label2;
        private ComboBox cbSrc;
        private ComboBox cbDest;
        private CheckBox chkCompareContent;
        private Button btnSync;
        private Label label3;
    }
}
