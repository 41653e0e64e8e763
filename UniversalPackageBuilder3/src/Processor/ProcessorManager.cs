/*
 * Discovers plug-in types at startup and keeps the created instances in application-wide tables.
 * Initialize loads every DLL under an Addin folder at the running assembly's location, adds the
 * running assembly itself, and collects all non-abstract types. It then creates one instance per
 * matching type for file handlers, preview handlers, plugins and shells, registers file loaders,
 * and binds the event router. Types that fail to load or construct are skipped, so the tables hold
 * only the instances that were created. The getters return null until Initialize has run, and the
 * preview extension tables are built on first use and never refreshed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using FJ.CoreWin;

using FSLib.Windows.Forms;

using UniversalPackageBuilder3.UI;
using UniversalPackageBuilder3.UI.Controls;

namespace UniversalPackageBuilder3.Processor
{
    public class ProcessorManager
    {
        private static IFileHandler[] _fileHandlers;

        private static IPreviewHandler[] _previewHandlers;

        private static IPlugin[] _plugins;

        private static IShell[] _shells;

        public static void Initialize()
        {
            var currentAssembly = Assembly.GetExecutingAssembly();
            // Assemblies that TryLoadAssemblyFrom cannot load come back null and are dropped
            // before their types are read.
            var types = Directory.GetFiles(Path.Combine(currentAssembly.GetLocation(), "Addin"), "*.dll", SearchOption.AllDirectories)
                .Select(System.FishLib.Reflection.TryLoadAssemblyFrom)
                .Where(s => s != null)
                .Union(new[] { currentAssembly })
                .ToArray()
                .SelectMany(GetTypes)
                .Where(s => !s.IsAbstract)
                .ToArray();
            _fileHandlers = types.FilterType<IFileHandler>().Select(CreateInstance<IFileHandler>).Where(s => s != null).ToArray();
            _previewHandlers = types.FilterType<IPreviewHandler>().Select(CreateInstance<IPreviewHandler>).Where(s => s != null).ToArray();
            _plugins = types.FilterType<IPlugin>().Select(CreateInstance<IPlugin>).Where(s => s != null).ToArray();
            _shells = types.FilterType<IShell>().Select(CreateInstance<IShell>).Where(s => s != null).ToArray();

            //每次都创建文件加载器必须等到初始化所有 Handler 之后再创建
            types.FilterType<IFileLoader>().Select(CreateInstance<IFileLoader>).Where(s => s != null).ForEach(FileLoaderManager.Register);
            AllTypes = types;

            FileHandlerEventsRouter.BindRouter();
        }

        /// <summary>
        /// Returns null rather than throwing, so one failing add-in does not stop the others from
        /// loading; Initialize leaves the nulls out.
        /// </summary>
        private static T CreateInstance<T>(Type type) where T : class
        {
            try
            {
                return Activator.CreateInstance(type) as T;
            }
            catch (Exception)
            {
                //忽略错误
                return null;
            }
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException rlex)
            {
                // Each loader exception is logged on its own line, and the assembly then
                // contributes no types at all.
                UpbLogging.Log(LogLevel.Error, "程序集 {0} 加载失败\r\n    ----> {1}".FormatWith(assembly.Location, rlex.ToString()));
                rlex.LoaderExceptions.ForEach(s => UpbLogging.Log(LogLevel.Error, "                  ----> {0}".FormatWith(s.ToString())));
            }
            catch (Exception ex)
            {
                // Other failures are also shown to the user in an information dialog, and startup
                // continues.
                UpbLogging.Log(LogLevel.Error, "程序集 {0} 加载失败\r\n    ----> {1}".FormatWith(assembly.Location, ex));
                MessageDialog.Information("程序集“{0}”加载失败，信息：【{1}】\r\n\r\n这只是一条提示信息，软件将继续运行。".FormatWith(assembly.Location, ex.Message));
            }
            return new Type[0];
        }

        public static Type[] AllTypes
        {
            get;
            private set;
        }

        public static IFileHandler[] FileHandlers
        {
            get { return _fileHandlers; }
        }

        public static IPreviewHandler[] PreviewHandlers
        {
            get { return _previewHandlers; }
        }

        public static IPlugin[] Plugins
        {
            get { return _plugins; }
        }

        public static IPreviewHandler GetPreviewHandler(NodeType type, string extension)
        {
            // Picks the first handler whose PreviewType flags include every bit of type; for
            // DetailFileNode the handler must also list the extension, ignoring case. For example,
            // a handler with PreviewType A|B matches a request for A but not one for C.
            return PreviewHandlers.FirstOrDefault(s => (s.PreviewType & type) == type && (type != NodeType.DetailFileNode || s.SupportExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase)));
        }

        public static IShell[] Shells
        {
            get
            {
                return _shells;
            }
        }

        public static string[] ValidPreviewExtensions
        {
            get
            {
                if (_validPreviewExtensions == null)
                {
                    // Only handlers that have both extensions and an icon count. Their extensions
                    // are lower-cased, and the array is computed once.
                    _validPreviewExtensions =
                        PreviewHandlers.Where(s => s.SupportExtensions != null ).Where(s => s.Icon != null).SelectMany(s => s.SupportExtensions).Select(s => s.ToLower())
                            .ToArray();
                }
                return _validPreviewExtensions;
            }
        }

        public static HashSet<string> ValidPreviewExtensionSet
        {
            get
            {
                if (_validPreviewExtensionSet == null)
                {
                    _validPreviewExtensionSet = new HashSet<string>(ValidPreviewExtensions);
                }
                return _validPreviewExtensionSet;
            }
        }

        private static string[] _validPreviewExtensions;

        private static HashSet<string> _validPreviewExtensionSet;

        public static bool IsExtensionIconValid(string extension)
        {
            // Both sides are lower-cased, so "PNG" and "png" match.
            return ValidPreviewExtensionSet.Contains(extension.ToLower());
        }
    }
}
