using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
namespace UPB.ScriptEngine
{
   

    /// <summary>
    /// 脚本自动生成器
    /// </summary>
    public class CodeGenerator
    {
        /// <summary>
        /// 需要修改的包文件
        /// </summary>
        public IPackage Package { get; set; }

        /// <summary>
        /// 是否包含新增文件
        /// </summary>
        public bool IncludeNew { get; set; }

        /// <summary>
        /// 是否包含文件的修改
        /// </summary>
        public bool IncludeMod { get; set; }

        /// <summary>
        /// 是否包含文件的删除
        /// </summary>
        public bool IncludeDel { get; set; }

        /// <summary>
        /// 是否在开始生成之前，提示脚本的信息
        /// </summary>
        public bool OptPrompt { get; set; }

        /// <summary>
        /// 是否为生成的修改复制到文件夹
        /// </summary>
        public bool OptCopyLocal { get; set; }

        /// <summary>
        /// 是否为生成的脚本添加注释
        /// </summary>
        public bool OptComment { get; set; }

        /// <summary>
        /// 获取或设置脚本保存文件的保存路径
        /// </summary>
        public string SavePath
        {
            get
            {
                return _savePath;
            }
            set
            {
                _savePath = value;
                // SaveDirectory always follows SavePath, so copied files land next to the script;
                // a bare file name gives an empty directory and a null path throws here.
                SaveDirectory = Path.GetDirectoryName(value);
            }
        }

        /// <summary>
        /// 获取当前脚本文件保存的路径
        /// </summary>
        public string SaveDirectory { get; private set; }

        /// <summary>
        /// 当前的脚本文件保存路径
        /// </summary>
        private string _savePath;

        /// <summary>
        /// 要修改的包文件的修改描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// When set, the script ends with Save and Close; otherwise the package is left open after
        /// the script runs.
        /// </summary>
        public bool AutoSave { get; set; }

        /// <summary>
        /// 初始化新的实例
        /// </summary>
        /// <param name="package">要生成脚本的包对象</param>
        public CodeGenerator(IPackage package)
        {
            Package = package;
        }

        /// <summary>
        /// 生成脚本
        /// </summary>
        public void Generate()
        {
            // Section order is header, optional prompt, Open, then new, modified and deleted
            // entries, then save; sections with no matching entries add nothing.
            var sb = new StringBuilder();
            if (OptComment)
            {
                sb.AppendLine("# UPB3 自动修改脚本");
                sb.AppendLine("# 生成时间：" + DateTime.Now.ToString());
                sb.AppendLine("# 原文件路径：" + Package.Path);
                sb.AppendLine("# --------------------------------------------------");
            }
            // This description line is written even when comments are off, so a null Desc still
            // yields a lone "# " line that the engine skips as a comment; each further line of a
            // multi-line description is commented too, a lone "\r" being a line break as well.
            sb.AppendLine("# " + (Desc ?? "").Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\n# "));
            if (OptComment)
            {
                sb.AppendLine("# --------------------------------------------------");
            }
            if (OptPrompt && !string.IsNullOrEmpty(Desc))
            {
                // Backslashes, quotes and line breaks are escaped so a multi-line description stays
                // one quoted argument on one script line.
                sb.AppendLine("MessageBox \"" + Desc.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"");
                if (OptComment)
                {
                    sb.AppendLine("# --------------------------------------------------");
                }
            }
            List<IPackageEntry> nodes = Package.GetNodesList();
            if (OptComment)
            {
                sb.AppendLine("# 打开文件。可以加上参数强行指定路径，或使用 OpenQQRDB 命令来打开RDB文件。");
            }

            // Open is always emitted, so every later command runs against an opened package.
            sb.AppendLine("Open");
            if (IncludeNew)
            {
                GenerateNew(sb, nodes);
            }
            if (IncludeMod)
            {
                GenerateMod(sb, nodes);
            }
            if (IncludeDel)
            {
                GenerateDel(sb, nodes);
            }
            if (AutoSave)
            {
                if (OptComment)
                {
                    sb.AppendLine("# --------------------------------------------------");
                    sb.AppendLine("# 保存包文件");
                }
                sb.AppendLine("Save");
                sb.AppendLine("Close");
                if (OptComment)
                {
                    sb.AppendLine("# 可用的命令：SaveAs，另存为；Close，关闭当前包");
                }
            }
            // Overwrites any existing file at SavePath; copies made by OptCopyLocal are already on
            // disk even if this write fails.
            File.WriteAllText(SavePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// 生成新添加文件的脚本
        /// </summary>
        /// <param name="sb">用于保存脚本内容的 StringBuilder</param>
        /// <param name="entries">要查找的包条目</param>
        private void GenerateNew(StringBuilder sb, List<IPackageEntry> entries)
        {
            IPackageEntry[] nodes = entries.Where(s => s.Status == NodeStatus.New).ToArray();
            if (nodes.Length == 0)
            {
                return;
            }

            if (OptComment)
            {
                sb.AppendLine("# --------------------------------------------------");
                sb.AppendLine("# 新增的文件");
            }

            foreach (IPackageEntry node in nodes)
            {
                // A new entry with no folder node is added at the package root, written as an
                // empty target path.
                IPackageEntry folder = node.GetFolderNode();
                string target = folder == null ? "" : folder.FullPath;


                if (OptCopyLocal)
                {
                    // The copy keeps the entry's folders below the script folder, so entries with
                    // the same name in different folders don't clash and the copy keeps the name
                    // that AddFile gives the entry.
                    string copyPath = node.FullPath.Replace('\\', Path.DirectorySeparatorChar);
                    FileInfo copy = new FileInfo(Path.Combine(SaveDirectory, copyPath));
                    copy.Directory.Create();
                    CopyLocal(node, copy.FullName);
                    // The second argument is that path relative to the script, resolved against the
                    // script's working folder when the script runs.
                    sb.AppendLine("AddFile \"" + EscapePath(target) + "\" \"" + EscapePath(copyPath) + "\"");
                }
                else
                {
                    // With no file argument, AddFile asks for the file through a dialog when the
                    // script runs.
                    sb.AppendLine("AddFile \"" + EscapePath(target) + "\"");
                }
            }
        }

        /// <summary>
        /// 生成修改文件的脚本
        /// </summary>
        /// <param name="sb">用于保存脚本内容的 StringBuilder</param>
        /// <param name="entries">要查找的包条目</param>
        private void GenerateMod(StringBuilder sb, List<IPackageEntry> entries)
        {
            IPackageEntry[] nodes = entries.Where(s => s.Status == NodeStatus.Modified).ToArray();
            if (nodes.Length == 0)
            {
                return;
            }

            if (OptComment)
            {
                sb.AppendLine("# --------------------------------------------------");
                sb.AppendLine("# 修改的文件");
            }

            foreach (IPackageEntry node in nodes)
            {
                if (OptCopyLocal)
                {
                    // Flattens the full package path, for example "a\b.txt" becomes "a_b.txt", so
                    // entries with the same name in different folders don't clash.
                    CopyLocal(node, Path.Combine(SaveDirectory, node.FullPath.Replace("\\", "_")));
                    sb.AppendLine("Replace \"" + EscapePath(node.FullPath) + "\" \"" + node.FullPath.Replace("\\", "_") + "\"");
                }
                else
                {
                    sb.AppendLine("Replace \"" + EscapePath(node.FullPath) + "\"");
                }
            }
        }

        /// <summary>
        /// 生成删除文件的脚本
        /// </summary>
        /// <param name="sb">用于保存脚本内容的 StringBuilder</param>
        /// <param name="entries">要查找的包条目</param>
        private void GenerateDel(StringBuilder sb, List<IPackageEntry> entries)
        {

            IPackageEntry[] nodes = entries.Where(s => s.Status == NodeStatus.Deleted).ToArray();
            if (nodes.Length == 0)
            {
                return;
            }

            if (OptComment)
            {
                sb.AppendLine("# --------------------------------------------------");
                sb.AppendLine("# 删除的文件");
            }

            foreach (IPackageEntry node in nodes)
            {
                // Deletes never carry a local copy, since nothing has to be supplied.
                sb.AppendLine("Delete \"" + EscapePath(node.FullPath) + "\"");
            }
        }

        /// <summary>
        /// Copies the entry's current file into the script folder. A copy left there by an earlier
        /// generation is overwritten, and a file that already is the copy is left as it is.
        /// </summary>
        private void CopyLocal(IPackageEntry node, string copy)
        {
            if (!string.Equals(Path.GetFullPath(node.CurrentFilePath), Path.GetFullPath(copy), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(node.CurrentFilePath, copy, true);
            }
        }

        /// <summary>
        /// 清理路径字符串中无法输入脚本文件的字符，例如反斜杠
        /// </summary>
        /// <param name="path">要检查的路径</param>
        /// <returns>脚本中安全的不含非法字符的路径</returns>
        private string EscapePath(string path)
        {
            // Only backslashes are doubled; a double quote inside a path is left as it is.
            return path.Replace("\\", "\\\\");
        }
    }
}
