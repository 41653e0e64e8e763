using System.Windows.Forms;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder3.UI
{
    public interface IShell : IBasicInfo
    {
        /// <summary>
        /// Call this function to active the shell.
        /// </summary>
        void Connect();

        /// <summary>
        /// Reverses Connect; Initialize is expected to run before the first Connect.
        /// </summary>
        void Disconnect();

        void Initialize();
    }
}
