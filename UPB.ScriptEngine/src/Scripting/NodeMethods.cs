/*
 * Implements the script commands that act on the current package: deleting, exporting, adding and
 * replacing entries, exporting the whole package, and taking the package and entry selected in the
 * main form. Every command but SelectCurrent does nothing while no package is set through the
 * engine. Local file arguments go through GetRelativeFileLocation, so relative paths, such as
 * those CodeGenerator writes next to its script, resolve against the working script folder. A
 * missing local file or folder opens a dialog, and cancelling it stops the script. Delete, Export
 * and Replace skip a package path that does not exist.
 */
using System;
using System.FSLib;
using System.IO;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using FSLib.Windows.Interactive;

namespace UPB.ScriptEngine.Scripting
{
    public class NodeMethods : ActionBase
    {

        [Action("Delete")]
        public void Delete()
        {
            if (Package == null)
            {
                return;
            }

            string path = GetParam(0);
            // An empty path means the current entry, and an entry path not found in the package is
            // skipped.
            if (path.IsNullOrEmpty())
            {
                if (PackageEntry != null)
                {
                    PackageEntry.MarkRemove();
                }
            }
            else
            {
                IPackageEntry packageEntry = Package.GetNodeByPath(path);
                if (packageEntry != null)
                {
                    packageEntry.MarkRemove();
                }
            }
        }

        [Action("Export")]
        public void Export()
        {
            if (Package == null)
            {
                return;
            }

            string path = GetParam(0);
            IPackageEntry node = string.IsNullOrEmpty(path) ? PackageEntry : Package.GetNodeByPath(path);

            if (node == null)
            {
                return;
            }

            // The target is a folder: a directory entry is copied to it as a whole, and a file
            // entry is copied into it under its own file name.
            string target = GetRelativeFileLocation(GetParam(1));

            if (node.IsDirectory)
            {
                Explorer.ShellCopy(MainForm.InstanceForm.Handle, node.LocalFilePath, target, "");
            }
            else
            {
                Explorer.ShellCopy(MainForm.InstanceForm.Handle, node.LocalFilePath, Path.Combine(target, node.FileName), "");
            }

        }

        [Action("binaryreplace")]
        public void BinaryReplace()
        {

        }


        [Action("addfile")]
        public void AddFile()
        {
            if (Package == null)
            {
                return;
            }

            string path = GetParam(0);
            string file = GetRelativeFileLocation(GetParam(1));

            if (file.IsNullOrEmpty() || !File.Exists(file))
            {
                // An empty or nonexistent file lets the user pick one. Cancelling returns null,
                // and the check below then stops the whole script.
                file = SelectFile();
            }

            if (file.IsNullOrEmpty() || !File.Exists(file))
            {
                Engine.IsTerminateRequest = true;
                return;
            }

            // Selecting the file's own path creates the folders the package does not have yet;
            // AddFile reduces that entry to its folder and fills it.
            UiInvoke(() => Package.AddFile(Package.GetNodeByPath(path) ?? Package.SelectPath(path + "\\" + Path.GetFileName(file)), file, () => true));
        }

        [Action("addfolder")]
        public void AddFolder()
        {
            if (Package == null)
            {
                return;
            }
            string path = GetParam(0);
            string folder = GetRelativeFileLocation(GetParam(1));

            if (folder.IsNullOrEmpty() || !Directory.Exists(folder))
            {
                folder = SelectFolder();
            }

            if (folder.IsNullOrEmpty() || !Directory.Exists(folder))
            {
                Engine.IsTerminateRequest = true;
                return;
            }

            IPackageEntry parent = Package.GetNodeByPath(path);
            // With an empty path and no matching node, parent stays null for AddDirectory.
            if (parent == null && !path.IsNullOrEmpty())
            {
                // A folder the package does not have yet is given as a folder entry outside the
                // tree: AddDirectory reads only its path, and creates the missing folders as it
                // adds the files.
                parent = Package.CreateEntry();
                parent.FileName = path;
                parent.IsDirectory = true;
            }

            UiInvoke(() => Package.AddDirectory(parent, folder, true, null, false, null, null));
        }

        [Action("replace")]
        public void Replace()
        {
            if (Package == null)
            {
                return;
            }
            string path = GetParam(0);
            string file = GetRelativeFileLocation(GetParam(1));
            // Unlike AddFile, a path not in the package makes Replace do nothing, and the script
            // continues.
            IPackageEntry entry = Package.GetNodeByPath(path);

            if (entry == null)
            {
                return;
            }

            if (entry.IsDirectory)
            {
                // A directory entry takes a local folder, added onto the existing entry, while a
                // file entry takes a local file.
                if (file.IsNullOrEmpty() || !Directory.Exists(file))
                {
                    file = SelectFolder();
                }

                if (file.IsNullOrEmpty() || !Directory.Exists(file))
                {
                    Engine.IsTerminateRequest = true;
                    return;
                }

                UiInvoke(() => Package.AddDirectory(entry, file, false, null, false, null, null));
            }
            else
            {
                if (file.IsNullOrEmpty() || !File.Exists(file))
                {
                    file = SelectFile();
                }

                if (file.IsNullOrEmpty() || !File.Exists(file))
                {
                    Engine.IsTerminateRequest = true;
                    return;
                }

                // Only the entry's ReplacedFilePath changes, and it is set on the UI thread.
                UiInvoke(() => entry.ReplacedFilePath = file);
            }

        }

        [Action("exportall")]
        public void ExportAll()
        {
            if (Package == null)
            {
                return;
            }

            // Without an argument the export goes to the working script folder. In both cases a
            // subfolder named after Package.FileName is created, and everything under
            // Package.TempRoot is copied into it.
            string target = Path.Combine(GetRelativeFileLocation(GetParam(0)).DefaultForEmpty(Engine.WorkingScriptLocation), Package.FileName);

            Directory.CreateDirectory(target);
            Explorer.ShellCopy(MainForm.InstanceForm.Handle, Package.TempRoot + "\\*", target, "");
        }

        [Action("SelectCurrent")]
        public void SetSelectedAsCurrent()
        {
            // These setters forward to the bound engine, so the selection stays in effect for the
            // following commands until the run ends.
            PackageEntry = MainForm.InstanceForm.CurrentPackageEntry;
            Package = MainForm.InstanceForm.CurrentPackage;
        }

        public override string Name
        {
            get { return "UPB脚本引擎-文件节点方法提供者"; }
        }

        public override string Description
        {
            get { return "提供在脚本中调用对包文件内的文件或文件夹进行操作的函数"; }
        }
    }
}
