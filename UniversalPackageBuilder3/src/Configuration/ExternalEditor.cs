/*
 * Describes one external program for opening files: its executable, an argument template and the
 * extensions it accepts. Setting Extension rebuilds the case-insensitive pattern that
 * IsExtensionSupport tests. Start builds a ProcessStartInfo, fills the file path into the template
 * and launches it, logging a failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UniversalPackageBuilder3.Configuration
{
    public class ExternalEditor
    {
        /// <summary>
        /// Argument passes through DefaultForEmpty with a quoted {0} template, which Start later
        /// fills with the file path.
        /// </summary>
        public static explicit operator ProcessStartInfo(ExternalEditor e)
        {
            return new ProcessStartInfo(e.ExecuteFile, e.Argument.DefaultForEmpty(@"""{0}"""));
        }

        private HashSet<string> _extensions;
        private Regex _checkReg;

        private string _extension;
        private string _name;

        public string Name
        {
            get { return _name ?? (_name = Path.GetFileName(ExecuteFile)); }
        }

        public string Extension
        {
            get { return _extension; }
            set
            {
                // This also skips a first assignment of null, which leaves _extensions null so
                // IsExtensionSupport returns false.
                if (_extension == value)
                    return;
                _extension = value ?? "";
                _extensions = _extension.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToHashSet(StringComparer.OrdinalIgnoreCase);
                // Each entry becomes an anchored alternative, with * turned into .+ and ? into one
                // character. For example, "png;jp*" gives ^(png|jp.+)$, which matches "JPEG" but
                // not "jp". An empty list gives ^()$, which matches only the empty string.
                _checkReg = new Regex("^({0})$".FormatWith(_extensions.Select(s => s.Replace("*", ".+").Replace("?", ".")).Join("|")), RegexOptions.IgnoreCase);
            }
        }

        public bool IsExtensionSupport(string extension)
        {
            return _extensions != null && _checkReg.IsMatch(extension);
        }

        public void Start(string filePath)
        {
            ProcessStartInfo startInfo = (ProcessStartInfo)this;
            startInfo.Arguments = startInfo.Arguments.FormatWith(filePath);
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MainForm.Logger.LogError("启动外部编辑器失败：" + ex.Message);
            }
        }

        private string _executeFile;

        public string ExecuteFile
        {
            get { return _executeFile; }
            set { _executeFile = value.Trim('"'); }
        }
        private string _argument;

        public string Argument
        {
            get { return _argument; }
            set { _argument = value.Trim(); }
        }

        public int ID { get; set; }

        public ExternalEditor(int id, string executeFile, string argument)
        {
            ID = id;
            ExecuteFile = executeFile;
            Argument = argument;
        }

        /// <summary>
        /// ID -1 marks an editor that is not yet stored; ExternalEditorManager.Add gives it a real
        /// ID.
        /// </summary>
        public ExternalEditor()
        {
            ID = -1;
        }
    }
}
