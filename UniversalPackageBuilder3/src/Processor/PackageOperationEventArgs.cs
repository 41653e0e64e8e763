/*
 * Carries a package, a path, a stream and an operation type as event data for package operations.
 */
using System;
using System.IO;

namespace UniversalPackageBuilder3.Processor
{
    public class PackageOperationEventArgs : EventArgs
    {
        public IPackage Package { get; set; }

        public string Path { get; set; }

        public Stream Stream { get; set; }

        public OperationType Type { get; set; }
    }
}
