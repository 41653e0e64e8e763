/*
 * Tree helpers over package entries. They flatten a package or a directory into a list of its
 * files in depth-first order, and they walk up from an entry to the nearest directory.
 */
namespace UniversalPackageBuilder3
{
    using System.Collections.Generic;
    using global::UniversalPackageBuilder3.Processor;

    public static class Extensions
    {
        /// <summary>
        /// Adds only non-directory entries. It recurses into directories, so each folder's files
        /// appear in child order before the next sibling.
        /// </summary>
        private static void AddNodesToList(IPackageEntry entry, List<IPackageEntry> list)
        {
            if (entry.IsDirectory)
            {
                foreach (IPackageEntry child in entry.SubList)
                {
                    AddNodesToList(child, list);
                }
            }
            else
            {
                list.Add(entry);
            }
        }

        public static IPackageEntry GetFolderNode(this IPackageEntry entry)
        {
            // A directory returns itself. A file returns its nearest directory ancestor, or null
            // when no ancestor is a directory.
            while (((entry != null) && !entry.IsDirectory))
            {
                entry = entry.Parent;
            }
            return entry;
        }

        public static List<IPackageEntry> GetNodesList(this IPackage package)
        {
            // package.FileCount only sets the initial capacity, and the list still grows if the
            // count is too small.
            List<IPackageEntry> list = new List<IPackageEntry>(package.FileCount);
            package.SubList.ForEach((s => AddNodesToList(s, list)));
            return list;
        }

        public static List<IPackageEntry> GetNodesList(this IPackageEntry entry)
        {
            List<IPackageEntry> list = new List<IPackageEntry>();
            // The starting entry itself is never added, only the files below it.
            entry.SubList.ForEach((s => AddNodesToList(s, list)));
            return list;
        }
    }
}
