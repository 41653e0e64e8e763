/*
 * Counts the files in a package tree recursively. A file entry counts 1 and a directory counts the
 * sum of its children, so an empty directory adds 0 and a package with one file plus a folder of
 * two files gives 3.
 */
namespace UniversalPackageBuilder3
{
    using System.Linq;
    using global::UniversalPackageBuilder3.Processor;

    public static class Extension
    {
        public static int ComputeFileCount(this IPackage package)
        {
            return package.SubList.Select<IPackageEntry, int>(s => s.ComputeFileCount()).Sum<int>();
        }

        public static int ComputeFileCount(this IPackageEntry entry)
        {
            return (!entry.IsDirectory ? 1 : entry.SubList.Select<IPackageEntry, int>(s => s.ComputeFileCount()).Sum<int>());
        }
    }
}
