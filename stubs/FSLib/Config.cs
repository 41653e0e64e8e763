// Stand-in for the FSLib library's settings storage (FSLib.Config, FSLib.Windows.Config), not
// served by any package registry: values kept as strings under a registry key.
using System;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace FSLib.Config
{
    public interface IConfig
    {
        T GetConfig<T>(string key, T defaultValue = default(T));
        void SetConfig<T>(string key, T value);
        void DeleteConfig(string key);
        IConfig GetSubStorage(string name);
    }

    public static class ConfigStorage
    {
        public static IConfig CreateRegistryConfig(RegistryKey root, string path, bool writable)
        {
            return new RegistryConfig(root, path);
        }

        private class RegistryConfig : IConfig
        {
            private readonly RegistryKey _root;
            private readonly string _path;

            public RegistryConfig(RegistryKey root, string path)
            {
                _root = root;
                _path = path;
            }

            public T GetConfig<T>(string key, T defaultValue = default(T))
            {
                using (var k = _root.OpenSubKey(_path))
                {
                    var value = k == null ? null : k.GetValue(key) as string;
                    if (value == null)
                        return defaultValue;
                    try
                    {
                        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        return defaultValue;
                    }
                }
            }

            public void SetConfig<T>(string key, T value)
            {
                using (var k = _root.CreateSubKey(_path))
                {
                    if (value == null)
                        k.DeleteValue(key, false);
                    else
                        k.SetValue(key, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }

            public void DeleteConfig(string key)
            {
                using (var k = _root.OpenSubKey(_path, true))
                {
                    if (k != null)
                        k.DeleteValue(key, false);
                }
            }

            public IConfig GetSubStorage(string name)
            {
                return new RegistryConfig(_root, _path + "\\" + name);
            }
        }
    }

    public static class ConfigExtension
    {
        public static DateTime? GetDateTime(this IConfig cfg, string key)
        {
            var ticks = cfg.GetConfig<long>(key, -1);
            return ticks < 0 ? (DateTime?)null : new DateTime(ticks);
        }

        public static void SetDateTime(this IConfig cfg, string key, DateTime? value)
        {
            if (value.HasValue)
                cfg.SetConfig(key, value.Value.Ticks);
            else
                cfg.DeleteConfig(key);
        }
    }
}

namespace FSLib.Windows.Config
{
    using FSLib.Config;

    public static class WindowsConfigExtension
    {
        public static Size? GetSize(this IConfig cfg, string key)
        {
            var v = cfg.GetConfig<string>(key, null);
            if (v == null)
                return null;
            var p = v.Split(',');
            return new Size(int.Parse(p[0]), int.Parse(p[1]));
        }

        public static void SetSize(this IConfig cfg, string key, Size? value)
        {
            if (value.HasValue)
                cfg.SetConfig(key, value.Value.Width + "," + value.Value.Height);
            else
                cfg.DeleteConfig(key);
        }

        public static Point? GetPoint(this IConfig cfg, string key)
        {
            var v = cfg.GetConfig<string>(key, null);
            if (v == null)
                return null;
            var p = v.Split(',');
            return new Point(int.Parse(p[0]), int.Parse(p[1]));
        }

        public static void SetPoint(this IConfig cfg, string key, Point? value)
        {
            if (value.HasValue)
                cfg.SetConfig(key, value.Value.X + "," + value.Value.Y);
            else
                cfg.DeleteConfig(key);
        }
    }
}
