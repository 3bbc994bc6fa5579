/*
 * Base for controls that draw themselves through GAPIwrap instead of Windows Forms painting.
 * Subclasses implement paintMe. paintToBuffer draws the control and then, recursively, its
 * children into the buffer. paintToScreen also flushes this control's screen rectangle. Calls made
 * from another thread are queued on the control's thread with BeginInvoke.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PoRoBa.gapiControls
{
    public abstract class GapiControl : System.Windows.Forms.Control
    {
        protected delegate void SimpleInvokeDelegate();

        /// <summary>
        /// The control's rectangle in screen coordinates, used for drawing and flushing, while
        /// Bounds stays relative to the parent.
        /// </summary>
        protected Rectangle absoluteBounds;

        protected abstract void paintMe();

        public void paintToBuffer()
        {
            // From another thread the work is only queued, and this call returns before anything
            // has been drawn.
            if (this.InvokeRequired)
            {
                this.invokePaintToBuffer();
                return;
            }

            this.paintMe();
            
            // Every child is cast to GapiControl, so a child of another type throws here.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                ((GapiControl)this.Controls[i]).paintToBuffer();
            }
            
        }

        public void paintToScreen()
        {
            if (this.InvokeRequired)
            {
                this.invokePaintToScreen();
                return;
            }

            // The buffer must be filled before display flushes the absoluteBounds region;
            // reversing these two calls would show the previous content.
            this.paintToBuffer();
            this.display();
        }

        public void invokePaintToScreen()
        {
            this.BeginInvoke(new SimpleInvokeDelegate(this.paintToScreen));
        }

        public void invokePaintToBuffer()
        {
            this.BeginInvoke(new SimpleInvokeDelegate(this.paintToBuffer));
        }

        public void display()
        {
            GAPIwrap.drawingDone(this.absoluteBounds);
        }

        protected void invokePaintMe()
        {
            this.BeginInvoke(new SimpleInvokeDelegate(this.paintMe));
        }
        /// <summary>
        /// Windows Forms painting is switched off; the control is drawn only through paintToBuffer.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            return;
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            return;
        }        
        /// <summary>
        /// A stylus moves only while it touches the screen; a hovering mouse is no drag.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.None)
                base.OnMouseMove(e);
        }
    }
}
