/*
 * Registers the web preview for file nodes with one of the listed extensions and creates a
 * WebPagePreview bound back to this handler. The other members supply display info, with the
 * version taken from the running assembly's file version.
 */
using System;
using UniversalPackageBuilder3.UI.Controls;
using System.Reflection;
using System.Drawing;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    /// <summary>
    /// 网页预览
    /// </summary>
    class WebPagePreviewHandler : IPreviewHandler, IBasicInfo
    {
        public NodeType PreviewType
        {
            get { return NodeType.DetailFileNode; }
        }

        public string[] SupportExtensions
        {
            get
            {
                // Matched without the dot and ignoring case; besides markup types, this also sends
                // txt and gif files to the browser.
                return new string[] { "htm", "html", "mht", "xml", "txt", "gif" };
            }
        }

        public IPreviewControl CreatePreview(MainForm parentForm)
        {
            return new WebPagePreview() { PreviewHandler = this };
        }

        public Image Icon
        {
            get { return Properties.Resources.webpage; }
        }

        public string Name
        {
            get { return "网页预览"; }
        }

        public string Description
        {
            get { return "提供对网页格式文件的预览"; }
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
