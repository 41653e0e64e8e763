/*
 * Registers the folder preview. It applies to folder and package nodes, creates a FolderPreview
 * wired back to this handler, and reports display info, with the version taken from the running
 * assembly's file version.
 */
using System;
using System.Drawing;
using System.Reflection;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder3.Processor.PreviewHandlers
{
    public class FolderPreviewHandler : IPreviewHandler, IBasicInfo
    {
        public UI.Controls.NodeType PreviewType
        {
            // Returns both flags combined. PreviewControlBase.ValidateNode treats any value other
            // than exactly FolderNode or DetailFileNode as accepting every node.
            get { return NodeType.FolderNode | NodeType.PackageNode; }
        }

        public string[] SupportExtensions
        {
            get { return null; }
        }

        public IPreviewControl CreatePreview(MainForm parentForm)
        {
            return new FolderPreview() { PreviewHandler = this };
        }


        public Image Icon
        {
            get
            {
                return Properties.Resources.folder_16;
            }
        }

        public string Name
        {
            get
            {
                return "文件夹";
            }
        }

        public string Description
        {
            get
            {
                return "提供对文件夹信息的快速查看";
            }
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
