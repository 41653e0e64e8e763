/*
 * Keeps two name-value tables for ${name} placeholders: a long-lived one and a temporary one that
 * ResetTmpEnvironment clears. Strings are expanded against these tables after the normal %VAR%
 * expansion, and registering a name again replaces its value.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System;

using Environment = System.Environment;

namespace UniversalPackageBuilder3
{
    public static class HostingEnvironment
    {
        private static NameValueCollection _environmentVars = new NameValueCollection();
        private static NameValueCollection _tmpEnvironmentVars = new NameValueCollection();
        /// <summary>
        /// Placeholder names may contain letters, digits and colons, in any case. Any other ${...}
        /// text is left unchanged.
        /// </summary>
        private static readonly Regex _envReg = new Regex(@"\$\{([0-9a-z\:]+)\}", RegexOptions.IgnoreCase);

        public static void RegisterEnvironmentVar(String name, String value)
        {
            _environmentVars[name] = value;
        }

        public static void RegisterTmpEnvironmentVar(String name, String value)
        {
            _tmpEnvironmentVars[name] = value;
        }

        public static String GetEnvironmentVar(String name)
        {
            // A name that was never registered gives an empty string rather than null.
            return _environmentVars[name] ?? "";
        }

        public static String GetTmpEnvironmentVar(String name)
        {
            return _tmpEnvironmentVars[name] ?? "";
        }

        public static void ResetTmpEnvironment()
        {
            _tmpEnvironmentVars.Clear();
        }

        public static String ExpandEnvironmentVar(String value)
        {
            // Windows %VAR% expansion runs first. Each ${name} then takes its temporary value,
            // which is passed to DefaultForEmpty with the long-lived value as the fallback.
            return _envReg.Replace(Environment.ExpandEnvironmentVariables(value), 
                x => GetTmpEnvironmentVar(x.Groups[1].Value).DefaultForEmpty(GetEnvironmentVar(x.Groups[1].Value)));
        }
    }
}
