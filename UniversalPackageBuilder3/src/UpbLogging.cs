using System;
using System.Diagnostics;

namespace UniversalPackageBuilder3
{
    /// <summary>
    /// 程序运行状态的诊断日志
    /// </summary>
    public static class UpbLogging
    {
        /// <summary>
        /// Writes to the trace output. With Config.ShowDiagnosticsInfo on, warnings and errors are
        /// also shown in the log window; Message lines are not, since LogManager writes its own
        /// lines here at that level.
        /// </summary>
        public static void Log(LogLevel level, string text, params object[] param)
        {
            if (param != null && param.Length > 0)
                text = string.Format(text, param);
            Trace.WriteLine(string.Format("[{0:yyyy-MM-dd HH:mm:ss}] [{1}] {2}", DateTime.Now, level, text));

            if (level == LogLevel.Message || MainForm.Logger == null || !Config.Current.ShowDiagnosticsInfo)
                return;
            MainForm.Logger.AddLogInfo(level == LogLevel.Warning ? LogType.Warning : LogType.Failed, text);
        }
    }
}
