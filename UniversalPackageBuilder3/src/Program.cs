/*
 * Entry point: loads configuration and the processors before MainForm is built, since its
 * constructor reads both; runs the message loop; and unloads configuration after the window
 * closes.
 */
using System;
using System.Windows.Forms;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder3
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Config.Current.Load();
            ProcessorManager.Initialize();
            Application.Run(new MainForm());
            Config.Current.Unload();
        }
    }
}
