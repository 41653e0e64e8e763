/*
 * Registers the image preview for file nodes with bmp, png, jpg, jpeg or ico extensions and
 * creates an ImageFilePreviewControl bound back to this handler. The other members supply display
 * info, with the version read from the running assembly.
 */
using System;
using System.Drawing;
using UniversalPackageBuilder3.UI.Controls;
using System.Reflection;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    public class ImageFilePreviewHandler : IPreviewHandler, IBasicInfo
    {
        public NodeType PreviewType
        {
            get { return NodeType.DetailFileNode; }
        }

        public string[] SupportExtensions
        {
            // Listed without dots. ValidateNode strips the dot from a file's extension and
            // compares ignoring case, so "a.JPG" matches.
            get { return new string[] { "bmp", "png", "jpg", "jpeg", "ico" }; }
        }

        public IPreviewControl CreatePreview(MainForm parentForm)
        {
            return new ImageFilePreviewControl() { PreviewHandler = this };
        }


        public Image Icon
        {
            get { return Properties.Resources.image; }
        }

        public string Name
        {
            get { return "图像文件"; }
        }

        public string Description
        {
            get { return "提供对常规图片文件的支持"; }
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetFileVersionInfo().FileVersion; }
        }

        public string Author
        {
            get { return "示例作者"; }
        }
    }
}
