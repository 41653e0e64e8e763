// Stand-in for the FSLib library's controls (FSLib.Windows.Controls, .Controls.Common,
// .Components, .Drawing), not served by any package registry. Each derives from the WinForms
// control it extends.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSLib.Windows.Drawing;

namespace FSLib.Windows.Drawing
{
    /// <summary>A text, border and background colour set.</summary>
    public class ColorSchema
    {
        private static readonly Color[] SysColors =
        {
            Color.Black, Color.Green, Color.Gray, Color.Blue, Color.DarkCyan, Color.DarkMagenta, Color.Purple,
            Color.DarkOrange, Color.Brown, Color.Navy, Color.Teal, Color.Olive, Color.Maroon, Color.DimGray,
            Color.SteelBlue, Color.Red
        };

        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }

        /// <summary>Returns one of the sixteen predefined colour sets (0: plain, 1: success, 15: error...).</summary>
        public static ColorSchema GetSysColorSchema(int index)
        {
            var fore = SysColors[Math.Abs(index) % SysColors.Length];
            return new ColorSchema { ForeColor = fore, BorderColor = fore, BackColor = ControlPaint.LightLight(ControlPaint.LightLight(fore)) };
        }
    }
}

namespace FSLib.Windows.Controls
{
    public class ButtonExtend : Button
    {
        public bool ShowShield { get; set; }
    }

    public class FolderSelector : UserControl
    {
        private readonly TextBox _text = new TextBox { Dock = DockStyle.Fill };
        private readonly Button _button = new Button { Dock = DockStyle.Right, Width = 80 };

        public FolderSelector()
        {
            Height = 21;
            Controls.Add(_text);
            Controls.Add(_button);
            _button.Click += (s, e) =>
            {
                using (var dlg = new FolderBrowserDialog { Description = BrowserDescription, ShowNewFolderButton = ShowNewFolderButton, SelectedPath = SelectedPath })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        SelectedPath = dlg.SelectedPath;
                }
            };
        }

        public string BrowserButtonText { get { return _button.Text; } set { _button.Text = value; } }
        public string BrowserDescription { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public string SelectedPath { get { return _text.Text; } set { _text.Text = value; } }
    }

    public delegate void DragFileEventHandler(object sender, DragFileEventArgs e);

    public class DragFileEventArgs : EventArgs
    {
        public DragFileEventArgs(string[] files) { Files = files; }
        public string[] Files { get; private set; }
    }

    /// <summary>A web browser that can hand dropped files to its owner instead of navigating to them.</summary>
    public class WebBrowserEx : WebBrowser
    {
        private bool _enableFileDrag;

        public bool EnableFileDrag
        {
            get { return _enableFileDrag; }
            set { _enableFileDrag = value; AllowWebBrowserDrop = !value; AllowDrop = value; }
        }

        public event DragFileEventHandler DragFile;

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (EnableFileDrag && drgevent.Data.GetDataPresent(DataFormats.FileDrop))
                drgevent.Effect = DragDropEffects.Copy;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            var files = drgevent.Data.GetData(DataFormats.FileDrop) as string[];
            if (EnableFileDrag && files != null && DragFile != null)
                DragFile(this, new DragFileEventArgs(files));
        }
    }

    /// <summary>A list of log lines, each with an image and colours.</summary>
    public class LogView : ListView
    {
        public LogView()
        {
            View = View.Details;
            FullRowSelect = true;
            HeaderStyle = ColumnHeaderStyle.None;
            SmallImageList = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            Columns.Add("", 2000);
        }

        public void RegisteImage(string key, Image image)
        {
            SmallImageList.Images.Add(key, image);
        }

        public void AddLogInfo(string imageKey, ColorSchema color, string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddLogInfo(imageKey, color, text)));
                return;
            }
            var item = Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + text, imageKey);
            item.ForeColor = color.ForeColor;
            item.EnsureVisible();
        }
    }
}

namespace FSLib.Windows.Controls.Common
{
    /// <summary>A text box that can take a dropped file or folder path.</summary>
    public class ExTextBox : TextBox
    {
        public bool DragAcceptFile { get; set; }
        public string[] DragAcceptFileExtensions { get; set; }
        public bool DragAcceptFolder { get; set; }
        public bool DragAllowMultiple { get; set; }
        public bool EnterToNextControl { get; set; }
        public bool IgnoreOnProgramTextChange { get; set; }

        public ExTextBox()
        {
            AllowDrop = true;
        }

        private string[] Accepted(DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || (!DragAllowMultiple && files.Length != 1))
                return null;
            var ok = files.All(f => (DragAcceptFolder && Directory.Exists(f)) || (DragAcceptFile && File.Exists(f)
                && (DragAcceptFileExtensions == null || DragAcceptFileExtensions.Contains(Path.GetExtension(f).Trim('.'), StringComparer.OrdinalIgnoreCase))));
            return ok ? files : null;
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (Accepted(drgevent) != null)
                drgevent.Effect = DragDropEffects.Link;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            var files = Accepted(drgevent);
            if (files != null)
                Text = string.Join(";", files);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (EnterToNextControl && e.KeyCode == Keys.Enter)
                Parent.SelectNextControl(this, true, true, true, true);
        }
    }

    /// <summary>A one-line message bar with an image and a border.</summary>
    public class TipBarMessage : Label
    {
        public TipBarMessage()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextAlign = ContentAlignment.MiddleLeft;
        }

        public Color BorderColor { get; set; }
        public int BorderThickness { get; set; }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = "      " + (value ?? "").TrimStart(); }
        }

        public void ApplyColorSchema(ColorSchema schema)
        {
            ForeColor = schema.ForeColor;
            BackColor = schema.BackColor;
            BorderColor = schema.BorderColor;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderThickness > 0)
                using (var pen = new Pen(BorderColor, BorderThickness))
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>A context menu whose items can be shown or hidden by a condition checked each time it opens.</summary>
    public class FunctionalContextMenuStrip : ContextMenuStrip
    {
        private readonly Dictionary<ToolStripItem, Func<bool>> _evaluators = new Dictionary<ToolStripItem, Func<bool>>();

        public void SetItemVisibleStateEvaluator(ToolStripItem item, Func<bool> evaluator)
        {
            _evaluators[item] = evaluator;
        }

        protected override void OnOpening(CancelEventArgs e)
        {
            foreach (var pair in _evaluators)
                pair.Key.Visible = pair.Value();
            base.OnOpening(e);
        }
    }
}

namespace FSLib.Windows.Components
{
    public class CueInfo
    {
        public CueInfo(bool showWhenFocused) { ShowWhenFocused = showWhenFocused; }
        public bool ShowWhenFocused { get; private set; }
        public string Text { get; set; }
    }

    /// <summary>Shows a grey hint text in an empty text box.</summary>
    public class CueProvider : Component
    {
        public void SetCue(TextBox box, CueInfo info)
        {
            Action show = () =>
            {
                if (box.Text.Length == 0 && (info.ShowWhenFocused || !box.Focused))
                    using (var g = box.CreateGraphics())
                        TextRenderer.DrawText(g, info.Text, box.Font, new Point(1, 1), SystemColors.GrayText);
            };
            box.TextChanged += (s, e) => box.Invalidate();
            box.Invalidated += (s, e) => box.BeginInvoke(show);
            box.HandleCreated += (s, e) => box.BeginInvoke(show);
        }
    }
}
