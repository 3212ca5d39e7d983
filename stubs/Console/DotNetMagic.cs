// Stand-in for the docking/menu UI library (DotNetMagic): menu commands and the popup menu,
// the menu bar, the styled button, the line control and the bitmap loader.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DotNetMagicForms;

namespace Crownwood.DotNetMagic.Menus
{
    /// <summary>A menu entry; the text "-" makes a separator. Update is raised just before the entry is shown.</summary>
    public class MenuCommand
    {
        public MenuCommand(string text) : this(text, null) { }

        public MenuCommand(string text, EventHandler click)
        {
            Text = text;
            if (click != null)
                Click += click;
        }

        public string Text { get; set; }
        public bool Enabled { get; set; } = true;
        public bool IsSeparator { get { return Text == "-"; } }

        public event EventHandler Click;
        public event EventHandler Update;

        public void OnUpdate()
        {
            EventHandler update = Update;
            if (update != null)
                update(this, EventArgs.Empty);
        }

        public void PerformClick()
        {
            EventHandler click = Click;
            if (Enabled && click != null)
                click(this, EventArgs.Empty);
        }
    }

    /// <summary>A context menu of commands, shown where asked.</summary>
    public class PopupMenu
    {
        public MenuCommandCollection MenuCommands { get; } = new MenuCommandCollection();

        /// <summary>Updates each command and shows them at the screen position.</summary>
        public void TrackPopup(Point screenPosition)
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (MenuCommand command in MenuCommands)
            {
                command.OnUpdate();
                if (command.IsSeparator)
                {
                    strip.Items.Add(new ToolStripSeparator());
                    continue;
                }
                MenuCommand c = command;
                strip.Items.Add(new ToolStripMenuItem(c.Text, null, (s, e) => c.PerformClick()) { Enabled = c.Enabled });
            }
            strip.Closed += (s, e) => strip.BeginInvoke((MethodInvoker)strip.Dispose);
            strip.Show(screenPosition);
        }
    }

    /// <summary>The console's menu bar.</summary>
    public class MenuControl : MenuStrip { }
}

namespace DotNetMagicForms
{
    public class MenuCommandCollection : Collection<Crownwood.DotNetMagic.Menus.MenuCommand>
    {
        public void AddRange(Crownwood.DotNetMagic.Menus.MenuCommand[] commands)
        {
            foreach (Crownwood.DotNetMagic.Menus.MenuCommand command in commands)
                Add(command);
        }
    }
}

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>A button drawn in the library's style; here a plain button.</summary>
    public class ButtonWithStyle : Button { }
}

namespace DotNetMagic.Controls
{
    /// <summary>A horizontal separator line.</summary>
    public class Line : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            int y = Height / 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, Width, y + 1);
        }
    }
}

namespace Crownwood.DotNetMagic.Common
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Loads an embedded image by its manifest name, from the named assembly if it is loaded, else from
        /// whichever loaded assembly has it; the colour at transparentPixel becomes transparent. Null if none has it.
        /// </summary>
        public static Bitmap LoadBitmap(string assemblyName, string imageName, Point transparentPixel)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            Array.Sort(assemblies, (a, b) => (a.GetName().Name == assemblyName ? 0 : 1) - (b.GetName().Name == assemblyName ? 0 : 1));
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.IsDynamic)
                    continue;
                using (Stream stream = assembly.GetManifestResourceStream(imageName))
                    if (stream != null)
                    {
                        Bitmap bitmap;
                        using (Image image = Image.FromStream(stream))
                            bitmap = new Bitmap(image);
                        bitmap.MakeTransparent(bitmap.GetPixel(transparentPixel.X, transparentPixel.Y));
                        return bitmap;
                    }
            }
            return null;
        }
    }
}
