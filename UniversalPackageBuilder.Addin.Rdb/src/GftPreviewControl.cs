/*
 * Shows the image held in the selected GFT entry and lets the user export it, or overwrite the
 * entry's file with a PNG or BMP. The host passes a package and node to the public UpdatePreview,
 * and those two fields drive IsPreviewingGft. The private UpdatePreview then decodes the entry's
 * physical file through GftProcessor into the picture box and info label. Replacing, from the
 * toolbar or a dropped file, copies the new file over the entry's physical file and refreshes the
 * preview.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FSLib.Extension;
using FSLib.Windows.Forms;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// 显示GFT文件的预览
    /// </summary>
    public partial class GftPreviewControl : FunctionalUserControl, IPreviewControl
    {
        /// <summary>
        /// 当前节点所表示的文件包
        /// </summary>
        private IPackage _package = null;


        /// <summary>
        /// 当前节点的数据
        /// </summary>
        private FileNodeBase _nodeBase = null;

        public GftPreviewControl()
        {
            InitializeComponent();
            // Dropped files of the png and bmp types listed below go to the same replace path as
            // the toolbar button.
            EnableDropFile = true;
            EnableFileType = new[] { "png", "bmp" };
            FileSystemDroped += GftPreviewControl_FileSystemDroped;
        }

        void GftPreviewControl_FileSystemDroped(object sender, FileSystemDropEventArgs e)
        {
            ReplaceWithNewFile(e.File);
        }

        /// <summary>
        /// 获取预览用的控件
        /// </summary>
        public Control PreviewControl { get { return this; } }

        /// <summary>
        /// 更新预览
        /// </summary>
        /// <param name="package">要预览的包数据</param>
        /// <param name="nodeBase">要预览的节点</param>
        public void UpdatePreview(IPackage package, FileNodeBase nodeBase)
        {
            // Selecting the same package and node again skips decoding and keeps the current
            // picture; a change to either value reloads it.
            if (package == _package && nodeBase == _nodeBase)
            {
                return;
            }
            _nodeBase = nodeBase;
            _package = package;
            UpdatePreview();
        }

        /// <summary>
        /// 获取或设置持有当前预览器的预览管理器实例
        /// </summary>
        public IPreviewHandler PreviewHandler { get; set; }

        /// <summary>
        /// 指示预览控件正要进行预览更新
        /// </summary>
        public void BeforeUpdatePreview()
        {

        }

        /// <summary>
        /// 当前选中的是否为GFT文件
        /// </summary>
        private bool IsPreviewingGft
        {
            // False until a node with an entry has been supplied, and false for folders or non-GFT
            // names; the extension test ignores case, so a name ending in .GFT also counts.
            get { return _nodeBase != null && _nodeBase.PackageEntry != null && _nodeBase.PackageEntry.FileName.EndsWith(".gft", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// 更新预览
        /// </summary>
        private void UpdatePreview()
        {
            // 换下的图片在换图后释放（资源图片每次取用都是新的副本，同样可以释放）
            Image oldImage = pbPreview.Image;
            if (!IsPreviewingGft)
            {
                pbPreview.Image = Resources.NoneImage;
                oldImage.Dispose();
                tsSaveAs.Enabled = false;
                tslInfo.Text = "";
                return;
            }

            string imageType;
            // A null result means the file could not be read or decoded, so saving is disabled and
            // the error picture is shown instead.
            Image image = GftProcessor.ConvertToImage(_package.GetFullPhysicsPath(_nodeBase.PackageEntry), out imageType);
            tsSaveAs.Enabled = image != null;

            pbPreview.Image = image ?? Resources.PreviewError;
            oldImage.Dispose();

            if (image == null)
            {
                tslInfo.Text = "";
            }
            else
            {
                tslInfo.Text = ("格式：{0}，解析度：{1}像素x{2}像素".FormatWith(imageType.ToUpper(), image.Width, image.Height));
            }
        }

        private void tsSaveAs_Click(object sender, EventArgs e)
        {
            string ext;
            string physicsPath = _package.GetFullPhysicsPath(_nodeBase.PackageEntry);

            // Works on the raw bytes rather than the displayed Image, so the saved file holds the
            // payload as stored, without any GFT header.
            byte[] buffer = GftProcessor.ConvertToDataBuffer(_package.GetFullPhysicsPath(_nodeBase.PackageEntry),
                out ext);

            if (buffer == null)
            {
                Information("没有可保存的图片数据。");
                return;
            }
            // The suggested name keeps the entry's file name with the guessed extension, e.g.
            // smile.gft with ext png becomes smile.png.
            saveDlg.FileName = Path.GetFileName(Path.ChangeExtension(physicsPath, ext));

            if (saveDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            File.WriteAllBytes(saveDlg.FileName, buffer);
            Information("已经成功保存。");
        }

        private void tsReplace_Click(object sender, EventArgs e)
        {
            if (openDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            ReplaceWithNewFile(openDlg.FileName);
        }

        private void ReplaceWithNewFile(string newFilePath)
        {
            // 未在预览GFT文件（尚未预览过、选中的是文件夹或其它文件）时没有可替换的文件
            if (!IsPreviewingGft)
            {
                Information("没有可替换的GFT文件。");
                return;
            }
            if (!Question("确定要使用指定文件替换吗？", true))
            {
                return;
            }

            string physicsPath = _package.GetFullPhysicsPath(_nodeBase.PackageEntry);
            // Overwrites the entry's physical file with the chosen image unchanged; the copy has
            // no GFT header, and ConvertToImage handles that by decoding the whole file.
            File.Copy(newFilePath, physicsPath, true);

            // Calls the private refresh directly, because the public UpdatePreview would return
            // early for the unchanged package and node.
            UpdatePreview();
        }
    }
}
