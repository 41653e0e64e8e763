/*
 * Shows a summary of a package: location, handler name, file size, file count, and links to open
 * its location or its temporary unpack folder. UpdatePreview stores the package that the link
 * handlers later use, and enables each link only when its target exists.
 */
using FSLib.Windows.Forms;
using System;
using System.IO;
using System.Windows.Forms;
using UniversalPackageBuilder3.UI.Controls;
using FSLib.Windows.Interactive;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    public partial class PackageInfo : UserControl, IPreviewControl
    {
        private IPackage _package;
        public PackageInfo()
        {
            InitializeComponent();
            // Stays disabled until UpdatePreview finds the saved package file on disk.
            lnkOpen.Click += (s, e) =>
            {
                Explorer.OpenLocationInExplorer(_package.Path);
            };
            lnkOpen.Enabled = false;
        }

        #region IPreviewControl 成员

        public Control PreviewControl
        {
            get { return this; }
        }

        public void UpdatePreview(IPackage package, FileNodeBase nodeBase)
        {
            _package = package;
            lblFileCount.Text = Extension.ComputeFileCount(package).ToString();

            // An empty path means the package has not been saved, so the location shows a
            // placeholder and the size is left unchanged.
            lblLocation.Text = package.Path.IsNullOrEmpty() ? "<尚未保存>" : package.Path;

            if (!package.Path.IsNullOrEmpty())
            {
                FileInfo file = new FileInfo(package.Path);
                lblSize.Text = file.Exists ? file.Length.ToSizeDescription() : "<尚未保存>";
                lnkOpen.Enabled = file.Exists;
            }
            else
            {
                lnkOpen.Enabled = false;
            }

            lblType.Text = package.Handler.Name;
            lnkOpenTemp.Enabled = Directory.Exists(package.TempRoot);
        }

        public IPreviewHandler PreviewHandler { get; set; }

        #endregion

        public void BeforeUpdatePreview()
        {
        }

        private void PackageInfo_Load(object sender, EventArgs e)
        {
        }

        private void lnkOpenTemp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A trailing backslash is appended to the temp root before it is opened.
            Explorer.OpenInExplorer(_package.TempRoot + "\\");
        }
    }
}
