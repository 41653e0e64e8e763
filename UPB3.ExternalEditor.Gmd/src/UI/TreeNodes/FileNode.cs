/*
 * Root tree node of the tree: shows the file name from the file's path, with DefaultForEmpty
 * supplying the fallback text, and uses the "file" icon.
 */
using System.IO;

namespace UPB3.ExternalEditor.Gmd.UI.TreeNodes
{
    class FileNode : NodeBase
    {
        public GmdFile File { get; private set; }
        public FileNode(GmdFile file) : base(file, null)
        {
            File = file;
            Text = Path.GetFileName(file.FilePath).DefaultForEmpty("<新建文件>");
            ImageKey = SelectedImageKey = "file";
        }
    }
}
