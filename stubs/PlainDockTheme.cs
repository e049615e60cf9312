// Stand-in for a DockPanelSuite theme package (none is served): the package's own default factories, plain tabs drawn.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class PlainTheme : ThemeBase
    {
        public PlainTheme()
        {
            Type defaultType = typeof(ThemeBase).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme");
            ThemeBase defaultTheme = (ThemeBase)Activator.CreateInstance(defaultType, true);
            foreach (PropertyInfo p in typeof(DockPanelExtender).GetProperties())
            {
                p.SetValue(Extender, p.GetValue(defaultTheme.Extender, null), null);
            }
            Extender.DockPaneStripFactory = new StripFactory();
            Extender.AutoHideStripFactory = new HiddenAutoHideStripFactory(defaultTheme.Extender.AutoHideStripFactory);
        }

        class StripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new PlainStrip(pane);
            }
        }

        // Mono ignores Control.Region, so the auto-hide strip would paint over the docked windows.
        class HiddenAutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            DockPanelExtender.IAutoHideStripFactory m_Inner;

            public HiddenAutoHideStripFactory(DockPanelExtender.IAutoHideStripFactory inner)
            {
                m_Inner = inner;
            }

            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                AutoHideStripBase strip = m_Inner.CreateAutoHideStrip(panel);
                strip.Visible = false;
                strip.VisibleChanged += delegate { strip.Visible = false; };
                return strip;
            }
        }
    }

    // Draws one tab per content with its TabText; a click on a tab is handled by the base class through HitTest.
    class PlainStrip : DockPaneStripBase
    {
        public PlainStrip(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 8;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            int x = 2;
            foreach (Tab t in Tabs)
            {
                int width = TextRenderer.MeasureText(t.Content.DockHandler.TabText ?? "", Font).Width + 12;
                if (t == tab)
                {
                    return new Rectangle(x, 2, width, Height - 2);
                }
                x += width;
            }
            return Rectangle.Empty;
        }

        protected override int HitTest(Point point)
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                if (GetTabBounds(Tabs[i]).Contains(point))
                {
                    return i;
                }
            }
            return -1;
        }

        public override GraphicsPath GetOutline(int index)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
            return path;
        }

        /// <summary>
        /// Does nothing in this stub, unlike the strips shipped with DockPanelSuite, which scroll
        /// the tabs so the content's tab is shown.
        /// </summary>
        protected override void EnsureTabVisible(IDockContent content)
        {
        }

        protected override void OnRefreshChanges()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            foreach (Tab t in Tabs)
            {
                Rectangle r = GetTabBounds(t);
                bool active = t.Content == DockPane.ActiveContent;
                e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.ControlLight, r);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                TextRenderer.DrawText(e.Graphics, t.Content.DockHandler.TabText, Font, r, SystemColors.ControlText);
            }
        }
    }
}
