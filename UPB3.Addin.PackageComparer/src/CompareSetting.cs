/*
 * Lets the user pick two open packages and changes the one chosen in cbSrc until it matches the
 * one chosen in cbDest. OnLoad fills the combo boxes. btnSync_Click stores both packages and the
 * MD5 option in fields, then the waiting dialog runs CompareThread, which reads those fields.
 * CompareThread flattens both file trees into dictionaries keyed by full path and can hash every
 * file. It then derives add, delete and replace lists, applies them to _srcPackage and opens
 * CompareResult with the same lists.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSLib;
using FSLib.Windows;
using FSLib.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;

namespace UPB3.Addin.PackageComparer
{
    public partial class CompareSetting : FunctionalForm
    {
        /// <summary>
        /// _srcPackage is the package that receives the changes; _destPackage only supplies paths
        /// and file contents.
        /// </summary>
        IPackage _srcPackage, _destPackage;
        bool _compareMd5;

        public CompareSetting()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //重要：禁止已经修改的包被选择为目标包
            foreach (var package in MainForm.InstanceForm.AllPackages)
            {
                // Only the package's direct sub-entries are checked for a non-Original status. Every
                // package goes into cbDest, but only unmodified ones go into cbSrc.
                var isModified = package.SubList.Any(s => s.Status != NodeStatus.Original);
                var pd = new PackageDescriptor(package);
                cbDest.Items.Add(pd);
                if (!isModified)
                    cbSrc.Items.Add(pd);
            }
            // cbDest is empty only when no package is open; an empty cbSrc means every open
            // package has a modified direct sub-entry.
            if (cbSrc.Items.Count == 0 || cbDest.Items.Count == 0)
            {
                Information("没有可以比较的已打开包文件。要参考的包必须是未修改的，请检查状态。");
                Close();
            }
        }

        class PackageDescriptor
        {
            public IPackage Package { get; set; }
            public PackageDescriptor(IPackage package)
            {
                Package = package;
            }
            /// <summary>
            /// The display path gets 50 minus the name's length as its size, so a 12-character name
            /// leaves 38 for the path.
            /// </summary>
            public override string ToString()
            {
                return Package.ToString() +
                    " (" +
                    (Package.Path.GetShortDisplayPath(50 - Package.ToString().Length).DefaultForEmpty("未保存")) +
                    ")";
            }
        }


        private void btnSync_Click(object sender, EventArgs e)
        {
            _srcPackage = (cbSrc.SelectedItem as PackageDescriptor).SelectValue(s => s.Package);
            _destPackage = (cbDest.SelectedItem as PackageDescriptor).SelectValue(s => s.Package);

            // Catches an empty selection in either box, and the same package chosen in both boxes,
            // which would compare a package with itself.
            if (_srcPackage == null || _destPackage == null || _srcPackage == _destPackage)
            {
                Information("没有选择包，或选择的包是同一个....");
                return;
            }
            _compareMd5 = chkCompareContent.Checked;
            using (var dlg = new YetAnotherWaitingDialog())
            {
                dlg.WorkCallbackAdvanced = CompareThread;
                dlg.ShowDialog();
                // On failure the message is shown and the form stays open for another try; on
                // success the form closes.
                if (dlg.Exception != null)
                {
                    Information(dlg.Exception.Message);
                }
                else
                    Close();
            }
        }

        void CompareThread(IYetAnotherWaitingInfo dlg)
        {

            // Keys use OrdinalIgnoreCase, so paths that differ only in case count as the same file
            // here and in the set operations below.
            var srcMd5 = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var destMd5 = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var srcEntry = new System.Collections.Generic.Dictionary<string, IPackageEntry>(StringComparer.OrdinalIgnoreCase);
            var destEntry = new System.Collections.Generic.Dictionary<string, IPackageEntry>(StringComparer.OrdinalIgnoreCase);
            dlg.Title = "正在准备文件列表....";
            dlg.TaskCount = 0;
            AddFilesToDictionary(_srcPackage, srcMd5, srcEntry);//计算源包文件（在用户界面显示包，而并非包文件本身）
            AddFilesToDictionary(_destPackage, destMd5, destEntry);//计算目标包文件（在用户界面显示包，而并非包文件本身）
            // The keys are copied to arrays because the MD5 loops assign into the same
            // dictionaries, and doing that while enumerating their live Keys collection would
            // break the loop.
            var srcList = srcMd5.Keys.ToArray();
            var destList = destMd5.Keys.ToArray();

            if (_compareMd5)
            {
                dlg.Title = "正在计算MD5, 请稍等....";
                dlg.TaskCount = srcMd5.Count + destMd5.Count;
                foreach (var path in srcList)//源包文件操作
                {
                    dlg.TaskIndex++;
                    srcMd5[path] = File.ReadAllBytes(srcEntry[path].CurrentFilePath).Md5String();
                }
                foreach (var path in destList)//目标包文件操作
                {
                    dlg.TaskIndex++;
                    destMd5[path] = File.ReadAllBytes(destEntry[path].CurrentFilePath).Md5String();
                }
            }
            dlg.Title = "正在比较中, 请稍等....";
            dlg.TaskCount = 0;
            // Example: if _srcPackage holds a.txt and b.txt and _destPackage holds B.TXT and
            // c.txt, addList is [c.txt], deleteList is [a.txt], and the intersection below is
            // [b.txt], in the source's spelling.
            var addList = destList.Except(srcList, StringComparer.OrdinalIgnoreCase).ToList();//目标包中的文件路径 排除 源包中文件路径 = 新增文件路径
            var deleteList = srcList.Except(destList, StringComparer.OrdinalIgnoreCase).ToList();//源包中文件路径 排除 目标包中的文件路径=旧文件路径（需删除）

            // Without the MD5 option the hashes stay null, so files with the same path are never
            // treated as changed and the list is empty.
            var replaceList = _compareMd5 ? srcList.Intersect(destList, StringComparer.OrdinalIgnoreCase)//获得相同路径的包文件
                                                     .Where(s => srcMd5[s] != destMd5[s])//srcMc5中的文件路径 与 destMc5中的文件路径比较不一致的
                                                     .ToList() : new System.Collections.Generic.List<string>();//(文件路经相同)并且md5码不相同的文件路径
            dlg.Title = "正在应用更改, 请稍等....";
            // Invoke runs the package edits and both dialogs on the form's thread, and it blocks
            // this callback until the result form is closed.
            Invoke(new Action(() =>
            {
                //添加文件
                foreach (var item in addList)
                {
                    // Added and replaced paths both point the _srcPackage entry returned by
                    // SelectPath at the file currently backing the matching _destPackage entry.
                    _srcPackage.SelectPath(item).ReplacedFilePath = destEntry[item].CurrentFilePath;
                }
                //删除文件
                foreach (var item in deleteList)
                {
                    _srcPackage.SelectPath(item).MarkRemove();
                }
                //修改文件
                foreach (var item in replaceList)
                {
                    _srcPackage.SelectPath(item).ReplacedFilePath = destEntry[item].CurrentFilePath;
                }
                Information(string.Format("对比同步完成, 目标包已添加 {0} 个文件, 修改 {1} 个文件, 删除 {2} 个文件.\n所有操作均可撤消, 尚未保存, 请及时保存.\n在保存前, 参考包请不要修改或关闭, 否则可能会有错误发生.", addList.Count, replaceList.Count, deleteList.Count));
                var frm = new CompareResult();
                frm.AttachResults(addList, deleteList, replaceList);
                frm.ShowDialog();
            }));
        }

        /// <summary>
        /// Every file under entry, at any depth, gets its FullPath as a key, with a null hash
        /// placeholder and a matching entry; directories themselves get no key. A repeated FullPath
        /// makes Dictionary.Add throw.
        /// </summary>
        void AddFilesToDictionary(IPackageEntry entry, System.Collections.Generic.Dictionary<string, string> md5ByPath, System.Collections.Generic.Dictionary<string, IPackageEntry> entryByPath)
        {
            if (entry.IsDirectory)
            {
                //递归
                foreach (var sn in entry.SubList)
                {
                    if (sn.IsDirectory)
                        AddFilesToDictionary(sn, md5ByPath, entryByPath);
                    else
                    {
                        md5ByPath.Add(sn.FullPath, null);
                        entryByPath.Add(sn.FullPath, sn);
                    }
                }
            }
            else
            {
                md5ByPath.Add(entry.FullPath, null);
                entryByPath.Add(entry.FullPath, entry);
            }
        }

        void AddFilesToDictionary(IPackage package, System.Collections.Generic.Dictionary<string, string> md5ByPath, System.Collections.Generic.Dictionary<string, IPackageEntry> entryByPath)
        {
            foreach (var sn in package.SubList)
            {
                AddFilesToDictionary(sn, md5ByPath, entryByPath);
            }
        }
    }
}
