/*
 * Registers GFT preview support with the host by claiming detail file nodes with the gft
 * extension. When the host asks, it builds a GftPreviewControl whose PreviewHandler points back at
 * this handler. The other properties supply the name, description, icon, author and file version
 * shown for the add-in.
 */
using System;
using System.Reflection;
using FSLib.Extension;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// 提供GFT文件的预览支持
    /// </summary>
    public class GftPreviewHandler : IPreviewHandler, IBasicInfo
    {
        /// <summary>
        /// Holds the main form passed to the most recent CreatePreview call.
        /// </summary>
        private MainForm _mainForm;

        /// <summary>
        /// 获取当前预览管理器所对应的文件预览类型
        /// </summary>
        public NodeType PreviewType { get { return NodeType.DetailFileNode; } }

        /// <summary>
        /// 获取当前预览管理器支持的文件格式
        /// </summary>
        public string[] SupportExtensions { get { return new[] { "gft" }; } }

        /// <summary>
        /// 创建一个目录文件预览控件的实例
        /// </summary>
        /// <param name="parentForm">主窗体实例</param>
        /// <returns></returns>
        public IPreviewControl CreatePreview(MainForm parentForm)
        {
            _mainForm = parentForm;
            // Each call returns a new control instance.
            return new GftPreviewControl { PreviewHandler = this };
        }

        /// <summary>
        /// 获取图标
        /// </summary>
        public System.Drawing.Image Icon { get { return Resources.Picture; } }

        /// <summary>
        /// 获取名称
        /// </summary>
        public string Name { get { return "GFT文件"; } }

        /// <summary>
        /// 获取描述
        /// </summary>
        public string Description { get { return "提供对GFT文件的预览、处理支持"; } }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        public string Version { get { return Assembly.GetExecutingAssembly().GetFileVersionInfo().FileVersion; } }

        /// <summary>
        /// 获取作者信息
        /// </summary>
        public string Author { get { return "示例作者"; } }
    }
}
