// Stand-in for the console framework's styled controls: ConsoleLabel, ConsoleButton, their styles
// (ConsoleStyles, BackgroundStyleType, FontStyleType, IConsoleControl) and the status LEDs (LED, ConsoleStatusLED).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Talrelor.ACQUITY
{
    public enum BackgroundStyleType { BackControlPanel, BackDisable, Clay, ContentPane, Control, Control2, DataMode, Gray, Inactive, Red, Slate, Titled, Transparent, Wax }

    public enum FontStyleType
    {
        Bold, Button, CommonBoldLabel10pt, CommonBoldLabel11pt, CommonBoldLabel12pt, CommonLabel10pt, ConsoleCounterLabel, ControlButton,
        DataText, DataTextBold, DataTextLarge, Error, FunctionState, InfoLarge, Inverse, LabelCritical, LabelNormal, LabelWarning,
        Regular, RegularAlarm, RegularBold, StateTextLarge, UnitText, UnitTextBold, ValueNumeric, ValueNumericCondition
    }

    /// <summary>A console control that greys out while its instrument is offline and knows when another client has it exclusively.</summary>
    public interface IConsoleControl
    {
        bool Offline { get; set; }
        bool Exclusive { get; set; }
    }

    public static class ConsoleStyles
    {
        private static readonly Dictionary<FontStyleType, Font> fonts = new Dictionary<FontStyleType, Font>();

        /// <summary>The console palette; Color.Empty for BackDisable, which leaves a control's own colour.</summary>
        public static Color GetColor(BackgroundStyleType style)
        {
            switch (style)
            {
                case BackgroundStyleType.BackDisable: return Color.Empty;
                case BackgroundStyleType.Transparent: return Color.Transparent;
                case BackgroundStyleType.Control: return SystemColors.Control;
                case BackgroundStyleType.Control2: return Color.FromArgb(236, 240, 246);
                case BackgroundStyleType.Inactive: return Color.FromArgb(200, 204, 210);
                case BackgroundStyleType.Red: return Color.FromArgb(250, 228, 228);
                case BackgroundStyleType.Gray: case BackgroundStyleType.ContentPane: case BackgroundStyleType.Slate: case BackgroundStyleType.Wax:
                    return Color.FromArgb(213, 223, 238);
                default: return Color.FromArgb(226, 234, 243);
            }
        }

        public static void ChangeBackground(Control control, BackgroundStyleType style)
        {
            Color color = GetColor(style);
            if (control == null || color.IsEmpty)
                return;
            try { control.BackColor = color; }
            catch (ArgumentException) { } // a control that cannot be transparent keeps its colour
        }

        public static Font GetFont(FontStyleType style)
        {
            lock (fonts)
            {
                Font font;
                if (!fonts.TryGetValue(style, out font))
                {
                    string n = style.ToString();
                    float size = n.EndsWith("12pt") || n.EndsWith("Large") ? 12f : n.EndsWith("11pt") ? 11f : n.EndsWith("10pt") ? 10f : 8.25f;
                    bool bold = n.Contains("Bold") || style == FontStyleType.Button || style == FontStyleType.ControlButton || style == FontStyleType.LabelCritical;
                    fonts[style] = font = new Font(SystemFonts.DefaultFont.FontFamily, size, bold ? FontStyle.Bold : FontStyle.Regular);
                }
                return font;
            }
        }

        /// <summary>True for the styles that show their text as an alarm.</summary>
        public static bool IsAlarm(FontStyleType style)
        {
            return style == FontStyleType.Error || style == FontStyleType.RegularAlarm || style == FontStyleType.LabelCritical;
        }

        /// <summary>The colour a console control's text is drawn in.</summary>
        public static Color TextColor(Color own, bool offline, bool alarm)
        {
            return offline ? SystemColors.GrayText : alarm ? Color.Red : own;
        }

        public static void MakeRoundedCorners(Control control)
        {
            const int r = 8;
            Rectangle b = new Rectangle(Point.Empty, control.Size);
            if (b.Width <= 2 * r || b.Height <= 2 * r)
                return;
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(b.X, b.Y, 2 * r, 2 * r, 180, 90);
                path.AddArc(b.Right - 2 * r, b.Y, 2 * r, 2 * r, 270, 90);
                path.AddArc(b.Right - 2 * r, b.Bottom - 2 * r, 2 * r, 2 * r, 0, 90);
                path.AddArc(b.X, b.Bottom - 2 * r, 2 * r, 2 * r, 90, 90);
                path.CloseFigure();
                control.Region = new Region(path);
            }
        }

        /// <summary>The region of a bitmap's pixels that have (include) or lack (!include) the given colour.</summary>
        public static Region GetRegion(Bitmap bitmap, Color color, bool include)
        {
            Region region = new Region(Rectangle.Empty);
            int argb = color.ToArgb();
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if ((bitmap.GetPixel(x, y).ToArgb() == argb) == include)
                        region.Union(new Rectangle(x, y, 1, 1));
            return region;
        }
    }

    public class ConsoleLabel : Label, IConsoleControl, ISupportInitialize
    {
        public enum NumericFormatEnum { None, F, Decimal, SetValue }

        private BackgroundStyleType backStyle = BackgroundStyleType.BackDisable;
        private FontStyleType fontStyle = FontStyleType.Regular;
        private bool offline, exclusive;

        public BackgroundStyleType ConsoleBackStyle
        {
            get { return backStyle; }
            set { backStyle = value; ConsoleStyles.ChangeBackground(this, value); }
        }

        public FontStyleType ConsoleFontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; Font = ConsoleStyles.GetFont(value); Invalidate(); }
        }

        public override Color ForeColor
        {
            get { return ConsoleStyles.TextColor(base.ForeColor, offline, ConsoleStyles.IsAlarm(fontStyle)); }
            set { base.ForeColor = value; }
        }

        public bool Offline { get { return offline; } set { offline = value; Invalidate(); } }
        public bool Exclusive { get { return exclusive; } set { exclusive = value; } }
        public bool WordWrap { get; set; }
        public NumericFormatEnum NumericFormat { get; set; }
        /// <summary>Digits after the decimal point for numeric text when NumericFormat is set; -1 shows the text as given.</summary>
        public int DecimalPlaces { get; set; } = -1;

        public override string Text
        {
            get { return base.Text; }
            set
            {
                double number;
                if (NumericFormat != NumericFormatEnum.None && DecimalPlaces >= 0
                    && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    value = number.ToString("F" + DecimalPlaces, CultureInfo.InvariantCulture);
                base.Text = value;
            }
        }

        /// <summary>Text that is cut with an ellipsis where it does not fit.</summary>
        public string TruncatedText
        {
            get { return Text; }
            set { AutoEllipsis = true; Text = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ConsoleButton : Button, IConsoleControl, ISupportInitialize
    {
        private FontStyleType fontStyle = FontStyleType.Button;
        private BackgroundStyleType backStyle = BackgroundStyleType.BackDisable;
        private bool offline, hasError;
        private ToolTip tip;

        public BackgroundStyleType ConsoleBackStyle
        {
            get { return backStyle; }
            set { backStyle = value; ConsoleStyles.ChangeBackground(this, value); }
        }

        public FontStyleType ConsoleFontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; Font = ConsoleStyles.GetFont(value); }
        }

        public override Color ForeColor
        {
            get { return ConsoleStyles.TextColor(base.ForeColor, offline, hasError); }
            set { base.ForeColor = value; }
        }

        public bool Offline { get { return offline; } set { offline = value; Invalidate(); } }
        public bool Exclusive { get; set; }
        public bool HasError { get { return hasError; } set { hasError = value; Invalidate(); } }

        public string ToolTip
        {
            get { return tip == null ? "" : tip.GetToolTip(this); }
            set
            {
                if (tip == null && !string.IsNullOrEmpty(value))
                    tip = new ToolTip();
                if (tip != null)
                    tip.SetToolTip(this, value);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && tip != null)
                tip.Dispose();
            base.Dispose(disposing);
        }
    }

    public static class LED
    {
        public enum Mode { Off, Green, GreenFlashing, Red, RedFlashing, VisualIdentifying, OffMask }

        /// <summary>The mode for an instrument's LED state text ("Off", "Green", "Green Flashing", ...).</summary>
        public static Mode ModeOf(string state)
        {
            switch (state)
            {
                case "Green": return Mode.Green;
                case "Green Flashing": return Mode.GreenFlashing;
                case "Red": return Mode.Red;
                case "Red Flashing": return Mode.RedFlashing;
                case "Visual Identify": return Mode.VisualIdentifying;
                default: return Mode.Off;
            }
        }
    }

    /// <summary>Hands out a small LED picture per mode: a plain coloured circle (a black one for the mask).</summary>
    public class ConsoleStatusLED
    {
        public const int Size = 12;
        private readonly Dictionary<LED.Mode, Bitmap> bitmaps = new Dictionary<LED.Mode, Bitmap>();

        public Bitmap LEDBitmap(LED.Mode mode)
        {
            Bitmap bitmap;
            if (!bitmaps.TryGetValue(mode, out bitmap))
            {
                bitmap = new Bitmap(Size, Size);
                using (Graphics g = Graphics.FromImage(bitmap))
                using (Brush brush = new SolidBrush(ColorOf(mode)))
                {
                    g.Clear(mode == LED.Mode.OffMask ? Color.White : Color.Transparent);
                    g.FillEllipse(brush, 0, 0, Size - 1, Size - 1);
                }
                bitmaps[mode] = bitmap;
            }
            return bitmap;
        }

        private static Color ColorOf(LED.Mode mode)
        {
            switch (mode)
            {
                case LED.Mode.Green: return Color.LimeGreen;
                case LED.Mode.GreenFlashing: return Color.PaleGreen;
                case LED.Mode.Red: return Color.Red;
                case LED.Mode.RedFlashing: return Color.LightCoral;
                case LED.Mode.VisualIdentifying: return Color.DodgerBlue;
                case LED.Mode.OffMask: return Color.Black;
                default: return Color.Gray;
            }
        }
    }
}
