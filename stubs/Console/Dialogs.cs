// Stand-in for the console framework's user dialogs and help: AcquityMessageBox (asks the user),
// F1HelpFilter (keeps the current help topic), AcquityPrintDocument (prints a report) and EnglishResourceContext.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Talrelor.ACQUITY
{
    public static class AcquityMessageBox
    {
        public enum MessageType { Information, Query, Warning, Error }

        /// <summary>Test hook: while answers are queued, each question takes the next one instead of showing a box.</summary>
        public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        /// <summary>Every question asked, as "caption: text".</summary>
        public static readonly List<string> Asked = new List<string>();

        /// <summary>The identity and help id name the help topic of the console's Help button, which this stand-in does not offer.</summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageType type, IdentityInfo identity, string helpId)
        {
            return Ask(text, caption, buttons, type);
        }

        /// <summary>The first argument is the message's level in the console's scheme; this stand-in shows every level.</summary>
        public static DialogResult Show(int level, string text, string caption, MessageBoxButtons buttons, MessageType type)
        {
            return Ask(text, caption, buttons, type);
        }

        private static DialogResult Ask(string text, string caption, MessageBoxButtons buttons, MessageType type)
        {
            lock (Answers)
            {
                Asked.Add(caption + ": " + text);
                if (Answers.Count > 0)
                    return Answers.Dequeue();
            }
            MessageBoxIcon icon = type == MessageType.Query ? MessageBoxIcon.Question : type == MessageType.Warning ? MessageBoxIcon.Warning
                : type == MessageType.Error ? MessageBoxIcon.Error : MessageBoxIcon.Information;
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    /// <summary>Keeps the help topic that F1 opens (help file and keyword) and records each topic shown.</summary>
    public static class F1HelpFilter
    {
        public static string HelpFile { get; private set; }
        public static string HelpKeyword { get; private set; }
        /// <summary>Every topic shown, as "file::keyword".</summary>
        public static readonly List<string> Shown = new List<string>();

        public static void GetHelpID(ref string helpFile, ref string keyword)
        {
            helpFile = HelpFile;
            keyword = HelpKeyword;
        }

        public static void SetPreviousHelpID(string helpFile, string keyword)
        {
            HelpFile = helpFile;
            HelpKeyword = keyword;
        }

        public static void SetDriverHelp(IdentityInfo identity, Control control, string helpId)
        {
            HelpFile = identity.HelpFile + ".chm";
            HelpKeyword = identity.HelpKeyword(helpId);
        }

        public static void SetDriverAlarmHelp(IdentityInfo identity, int alarmId)
        {
            HelpFile = identity.HelpFile + ".chm";
            HelpKeyword = identity.HelpKeyword("Alarm_" + alarmId.ToString(CultureInfo.InvariantCulture));
        }

        public static void ShowContextHelp()
        {
            ShowHelp(HelpFile, HelpKeyword);
        }

        /// <summary>Records the topic; compiled help files cannot be opened here, so nothing more is shown.</summary>
        public static void ShowHelp(string helpFile, string keyword)
        {
            lock (Shown)
                Shown.Add(helpFile + "::" + keyword);
            TraceLog.Write(System.Diagnostics.TraceLevel.Info, "Help: " + helpFile + "::" + keyword, "F1HelpFilter");
        }
    }
}

namespace Talrelor.Console.Utilities
{
    /// <summary>While it lives, resources are read in English (for names that must not depend on the display language).</summary>
    public sealed class EnglishResourceContext : IDisposable
    {
        private readonly CultureInfo previous = Thread.CurrentThread.CurrentUICulture;

        public EnglishResourceContext()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = previous;
        }
    }

    /// <summary>A printed report: title, header and text, laid out line by line over as many pages as it needs.</summary>
    public class AcquityPrintDocument : PrintDocument
    {
        /// <summary>Test hook: when set, Print hands the document here instead of to the printer.</summary>
        public static Action<AcquityPrintDocument> PrintHook;

        private readonly StringBuilder body = new StringBuilder();
        private string[] lines;
        private int nextLine;

        public AcquityPrintDocument(string title, string header)
        {
            Title = title ?? "";
            Header = header ?? "";
            DocumentName = Title;
        }

        public string Title { get; private set; }
        public string Header { get; private set; }
        public string Body { get { return body.ToString(); } }

        public void AddText(string text)
        {
            body.Append(text);
        }

        public new void Print()
        {
            Action<AcquityPrintDocument> hook = PrintHook;
            if (hook != null)
                hook(this);
            else
                base.Print();
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            lines = (Title + "\r\n\r\n" + Header + "\r\n" + Body).Replace("\r\n", "\n").Split('\n');
            nextLine = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            using (Font font = new Font(FontFamily.GenericMonospace, 10f))
            {
                float y = e.MarginBounds.Top, height = font.GetHeight(e.Graphics);
                while (nextLine < lines.Length && y + height <= e.MarginBounds.Bottom)
                {
                    e.Graphics.DrawString(lines[nextLine++], font, Brushes.Black, e.MarginBounds.Left, y);
                    y += height;
                }
            }
            e.HasMorePages = nextLine < lines.Length;
            base.OnPrintPage(e);
        }
    }
}
