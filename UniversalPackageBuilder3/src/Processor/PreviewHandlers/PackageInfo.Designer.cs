namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    partial class PackageInfo
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblLocation;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblFileCount;
        private System.Windows.Forms.LinkLabel lnkOpen;
        private System.Windows.Forms.LinkLabel lnkOpenTemp;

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblLocation = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblFileCount = new System.Windows.Forms.Label();
            this.lnkOpen = new System.Windows.Forms.LinkLabel();
            this.lnkOpenTemp = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "包位置";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 84);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "包类型";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 110);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "包大小";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(19, 135);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "包含文件数";
            // 
            // lblLocation
            // 
            this.lblLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLocation.Location = new System.Drawing.Point(88, 20);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(334, 44);
            this.lblLocation.TabIndex = 0;
            this.lblLocation.Text = "包位置";
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(88, 84);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(271, 12);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "包类型";
            // 
            // lblSize
            // 
            this.lblSize.Location = new System.Drawing.Point(88, 110);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(271, 12);
            this.lblSize.TabIndex = 0;
            this.lblSize.Text = "包大小";
            // 
            // lblFileCount
            // 
            this.lblFileCount.Location = new System.Drawing.Point(88, 135);
            this.lblFileCount.Name = "lblFileCount";
            this.lblFileCount.Size = new System.Drawing.Size(295, 12);
            this.lblFileCount.TabIndex = 0;
            this.lblFileCount.Text = "包含文件数";
            // 
            // lnkOpen
            // 
            this.lnkOpen.AutoSize = true;
            this.lnkOpen.Location = new System.Drawing.Point(88, 68);
            this.lnkOpen.Name = "lnkOpen";
            this.lnkOpen.Size = new System.Drawing.Size(65, 12);
            this.lnkOpen.TabIndex = 1;
            this.lnkOpen.TabStop = true;
            this.lnkOpen.Text = "打开包位置";
            // 
            // lnkOpenTemp
            // 
            this.lnkOpenTemp.AutoSize = true;
            this.lnkOpenTemp.Location = new System.Drawing.Point(172, 68);
            this.lnkOpenTemp.Name = "lnkOpenTemp";
            this.lnkOpenTemp.Size = new System.Drawing.Size(101, 12);
            this.lnkOpenTemp.TabIndex = 2;
            this.lnkOpenTemp.TabStop = true;
            this.lnkOpenTemp.Text = "打开解包临时目录";
            this.lnkOpenTemp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOpenTemp_LinkClicked);
            // 
            // PackageInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lnkOpenTemp);
            this.Controls.Add(this.lnkOpen);
            this.Controls.Add(this.lblFileCount);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.lblLocation);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "PackageInfo";
            this.Size = new System.Drawing.Size(443, 316);
            this.Load += new System.EventHandler(this.PackageInfo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
