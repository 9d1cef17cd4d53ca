/*
 * Extends the standard property grid so that right-clicking a property can open a context menu
 * carried by its descriptor. A one-shot timer started in the constructor finds the innermost child
 * control under a fixed point in the grid. It then registers an application-wide message filter on
 * that control. The filter turns left and right button-up messages into mouse events, which the
 * grid re-raises as MouseUp and, for a right button with a selected item, as MouseRightClick. The
 * constructor subscribes its own handler to MouseRightClick, and the sort mode is kept away from
 * CategorizedAlphabetical.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Ixneren.Tools.Windows.Forms
{
    public class PropertyGrid : System.Windows.Forms.PropertyGrid
    {
        /// <summary>
        /// Drives the deferred filter setup; it is stopped on its first tick, so the lookup and
        /// registration run once per grid.
        /// </summary>
        Timer filterTimer;
        PropertySort lastPropertySort;

        public PropertyGrid()
            : base()
        {
            this.PropertySortChanged += new EventHandler(PropertyGrid_PropertySortChanged);
            this.SelectedObjectsChanged += new EventHandler(PropertyGrid_SelectedObjectsChanged);
            filterTimer = new Timer();
            filterTimer.Interval = 100;
            this.Font = new Font("Arial", 8.25F, FontStyle.Regular,GraphicsUnit.Point, ((byte)(238)));
            this.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            lastPropertySort = this.PropertySort;
            this.Enter += new EventHandler(PropertyGrid_Enter);
            filterTimer.Tick += new EventHandler(filterTimer_Tick);
            // A Windows Forms timer ticks through the message loop, so the child lookup runs on
            // the first tick and not inside this constructor.
            filterTimer.Start();

            this.MouseRightClick += new MouseRightClickHandler(PropertyGrid_MouseRightClick);
        }

        void PropertyGrid_MouseRightClick(object sender, GridItem item, MouseEventArgs e)
        {
            // Matches the descriptor's exact type, so a subclass of DefaultPropertyDescriptor does
            // not qualify; items without a context menu are ignored.
            if (item != null && item.GridItemType == GridItemType.Property && item.PropertyDescriptor != null && item.PropertyDescriptor.GetType() == typeof(Ixneren.Tools.ComponentModel.Design.DefaultPropertyDescriptor))
                if (((Ixneren.Tools.ComponentModel.Design.DefaultPropertyDescriptor)item.PropertyDescriptor).ContextMenu != null)
                    ((Ixneren.Tools.ComponentModel.Design.DefaultPropertyDescriptor)item.PropertyDescriptor).ContextMenu.Show(this, this.PointToClient(Control.MousePosition));
        }


        void filterTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot, so only one filter is added for this grid.
            filterTimer.Stop();

            // The innermost child at the point gets the grid's mouse messages; on Mono it sits in a border control.
            Control c = this;
            Point p = new Point(40, 40);
            // Each step shifts p into the found child's coordinates: with a child at Left 5, Top
            // 10, (40,40) becomes (35,30) for the next lookup. The loop ends at a control with no
            // child at that point, which may be the grid itself.
            for (Control k; (k = c.GetChildAtPoint(p)) != null; c = k) p.Offset(-k.Left, -k.Top);
            // create a message filter class for clicking events
            System.Windows.Forms.Application.AddMessageFilter(new PropertyGridMessageFilter(c, new MouseEventHandler(this.MessageFilter_MouseUp)));

            this.Refresh();
        }

        private void PropertyGrid_Enter(object sender, EventArgs e)
        {
        }



        public event MouseEventHandler MouseUp;
        /// <summary>
        /// Listeners of MouseUp run before any right-click handling, and the sender they get is the
        /// watched child control, not the grid.
        /// </summary>
        void MessageFilter_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseUp != null)
                MouseUp(sender, e);
            if (e.Button == MouseButtons.Right)
            {
                // The item passed on is whatever is selected when the button is released, not an
                // item hit-tested at e's location.
                if (this.SelectedGridItem != null)
                {
                    if (MouseRightClick != null)
                        MouseRightClick(sender, this.SelectedGridItem, e);
                }
            }
        }

        public delegate void MouseRightClickHandler(object sender, GridItem item, MouseEventArgs e);
        public event MouseRightClickHandler MouseRightClick;
       

        private void PropertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Setting PropertySort here raises the change event again, but the value is then
        /// Categorized, so the nested call changes nothing.
        /// </summary>
        private void PropertyGrid_PropertySortChanged(object sender, EventArgs e)
        {
            if (this.PropertySort == PropertySort.CategorizedAlphabetical)
            {
                this.PropertySort = PropertySort.Categorized;
            }
        }

        protected override void OnPropertySortChanged(EventArgs e)
        {
            base.OnPropertySortChanged(e);
        }

        public override void Refresh()
        {
            base.Refresh();
           
        }

        private class PropertyGridMessageFilter : IMessageFilter
        {
            public Control Control;
            public MouseEventHandler MouseUp;

            public PropertyGridMessageFilter(Control c, MouseEventHandler meh)
            {
                Control = c;
                MouseUp = meh;
            }

            public bool PreFilterMessage(ref Message m)
            {
                bool isWatchedControlMessage = false;
                try
                {
                    // Checks for a missing or disposed control before reading Handle; if this
                    // throws, the exception goes to two trace sources and the message counts as
                    // unwatched.
                    isWatchedControlMessage = (
                        (this.Control != null) &&
                        (!this.Control.IsDisposed) &&
                        (m.HWnd == this.Control.Handle) &&
                        (this.MouseUp != null)
                    );
                }
                catch (Exception ex)
                {
                    TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                    InnerProgressForm.TraceS.TraceData(TraceEventType.Error, 0, ex);
                }
                if (isWatchedControlMessage == true)
                {
                    MouseButtons oMButton = MouseButtons.None;
                    switch (m.Msg)
                    {
                        case 0x0202: // WM_LBUTTONUP
                            oMButton = MouseButtons.Left; break;
                        case 0x0205: // WM_RBUTTONUP
                            oMButton = MouseButtons.Right; break;
                    }
                    if (oMButton != MouseButtons.None)
                    {
                        // Low 16 bits of LParam give x and the bits shifted down by 16 give y;
                        // click count is 1 and wheel delta 0.
                        MouseEventArgs meaCloneArgs = new MouseEventArgs(
                        oMButton, 1, (m.LParam.ToInt32() & 0xFFFF),
                        (m.LParam.ToInt32() >> 16), 0);
                        // raise MouseUp Event
                        this.MouseUp(this.Control, meaCloneArgs);
                    }
                }
                // Returning false lets every message, watched or not, reach its window, so the
                // grid's own click handling still runs.
                return false;
            }
        } // class PropertyGridMessageFilter
    }
}
