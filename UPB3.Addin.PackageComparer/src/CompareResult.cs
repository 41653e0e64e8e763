/*
 * Displays the outcome of a package sync as one path column split into groups. The constructor
 * registers three icons under the keys "add", "delete" and "replace". AttachResults builds items
 * that refer to those keys, so the image setup here must stay in step with the keys used there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows;

namespace UPB3.Addin.PackageComparer
{
    public partial class CompareResult : Form
    {
        public CompareResult()
        {
            InitializeComponent();
            imgList.Images.Add("delete", Utility.Get20PxImageFrom16PxImg(Properties.Resources.cross_circle));
            imgList.Images.Add("add", Utility.Get20PxImageFrom16PxImg(Properties.Resources.plus_circle));
            imgList.Images.Add("replace", Utility.Get20PxImageFrom16PxImg(Properties.Resources.reports__arrow));
        }

        public void AttachResults(List<string> addList, List<string> deleteList, List<string> replaceList)
        {
            var addGroup = new ListViewGroup("新增文件");
            var deleteGroup = new ListViewGroup("已删除文件");
            var replaceGroup = new ListViewGroup("替换的文件");
            listView1.Groups.AddRange(new[]{ addGroup, deleteGroup, replaceGroup });

            // Items follow the order added, deleted, replaced, with each path string becoming one
            // item in its list's group.
            var items = addList.Select(s => new ListViewItem(s, "add", addGroup))
                .Concat(deleteList.Select(s => new ListViewItem(s, "delete", deleteGroup)))
                .Concat(replaceList.Select(s => new ListViewItem(s, "replace", replaceGroup))).ToArray();

            listView1.Items.AddRange(items);


            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }
    }
}
