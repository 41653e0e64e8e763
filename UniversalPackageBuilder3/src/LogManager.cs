/*
 * Wraps a LogView so that messages can be written by category. The constructor registers one icon
 * per LogType under the enum member's name, which is the image key that AddLogInfo(LogType, ...)
 * later passes, and GetColorSchema picks the color for that category. Each Log... helper forwards
 * to that overload with a fixed type; the overload formats the text, shows it in the view and also
 * sends it to UpbLogging. The overload that takes a raw image key and color only shows the text in
 * the view.
 */
namespace UniversalPackageBuilder3
{
    using FSLib.Windows.Controls;
    using FSLib.Windows.Drawing;
    using UniversalPackageBuilder3.Properties;

    public class LogManager
    {
        private LogView _log;

        public LogManager(LogView associatedControl)
        {
            this._log = associatedControl;
            // Each key must equal LogType.ToString(), or the typed overload will not find its
            // icon.
            this._log.RegisteImage(LogType.Information.ToString(), Resources.info_16);
            this._log.RegisteImage(LogType.Start.ToString(), Resources._131);
            this._log.RegisteImage(LogType.Success.ToString(), Resources.tick_16);
            this._log.RegisteImage(LogType.Failed.ToString(), Resources.delete_16);
            this._log.RegisteImage(LogType.Stop.ToString(), Resources._142);
            this._log.RegisteImage(LogType.Tip.ToString(), Resources.bubble_16);
            this._log.RegisteImage(LogType.Add.ToString(), Resources.plus_16);
            this._log.RegisteImage(LogType.Up.ToString(), Resources.up_16);
            this._log.RegisteImage(LogType.Right.ToString(), Resources.right_16);
            this._log.RegisteImage(LogType.Warning.ToString(), Resources.warning_16);
            this._log.RegisteImage(LogType.Block.ToString(), Resources._150);
        }

        public void AddLogInfo(string imageKey, ColorSchema color, string text, params object[] param)
        {
            // Formatting happens only when arguments are given. Text that contains braces but has
            // no arguments is shown as is, instead of being parsed by string.Format, which throws
            // on unmatched braces.
            if ((param != null) && (param.Length != 0))
            {
                text = string.Format(text, param);
            }
            this._log.AddLogInfo(imageKey, color, text);
        }

        /// <summary>
        /// Picks the icon and color from the type and writes the text both to the view and to the
        /// application log.
        /// </summary>
        public void AddLogInfo(LogType type, string text, params object[] param)
        {
            if ((param != null) && (param.Length != 0))
            {
                text = string.Format(text, param);
            }
            this._log.AddLogInfo(type.ToString(), GetColorSchema(type), text);
            // The text is logged at Message level whatever its LogType.
            UpbLogging.Log(LogLevel.Message, text);
        }

        public static ColorSchema GetColorSchema(LogType type)
        {
            // Several types share a schema: Start and Stop, Tip and Warning, Failed and Block, and
            // Add, Up and Right.
            switch (type)
            {
                case LogType.Information:
                    return ColorSchema.GetSysColorSchema(0);

                case LogType.Start:
                    return ColorSchema.GetSysColorSchema(3);

                case LogType.Success:
                    return ColorSchema.GetSysColorSchema(1);

                case LogType.Failed:
                    return ColorSchema.GetSysColorSchema(15);

                case LogType.Stop:
                    return ColorSchema.GetSysColorSchema(3);

                case LogType.Tip:
                    return ColorSchema.GetSysColorSchema(7);

                case LogType.Add:
                case LogType.Up:
                case LogType.Right:
                    return ColorSchema.GetSysColorSchema(4);

                case LogType.Warning:
                    return ColorSchema.GetSysColorSchema(7);

                case LogType.Block:
                    return ColorSchema.GetSysColorSchema(15);
            }
            // Any type without a case falls back to the same schema as Information.
            return ColorSchema.GetSysColorSchema(0);
        }

        /// <summary>
        /// Each helper passes its text and arguments on unchanged, so the same formatting rule
        /// applies to all of them.
        /// </summary>
        public void LogAddInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Add, text, param);
        }

        public void LogBlockInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Block, text, param);
        }

        public void LogError(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Failed, text, param);
        }

        public void LogInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Information, text, param);
        }

        public void LogRightInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Right, text, param);
        }

        public void LogStartInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Start, text, param);
        }

        public void LogStopInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Stop, text, param);
        }

        public void LogSuccess(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Success, text, param);
        }

        public void LogTip(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Tip, text, param);
        }

        public void LogUpInformation(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Up, text, param);
        }

        public void LogWarning(string text, params object[] param)
        {
            this.AddLogInfo(LogType.Warning, text, param);
        }
    }
}
