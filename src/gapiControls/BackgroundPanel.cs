/*
 * Acts as a full-screen backdrop for GapiControl children. A paint draws the stored image at the
 * screen origin, has every child draw itself into the buffer, and then flushes the buffer once.
 * Children that need their backdrop again use the IRepaintable methods, which read from the same
 * image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PoRoBa.gapiControls
{
    public abstract class BackgroundPanel : Control, IRepaintable
    {
        protected GAPIimage image;
        protected PoRoBa poroba;
        protected GapiTextBox descriptor;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Dropping capture at once means later move and up events are not held by the panel;
            // they go to whatever control lies under the stylus.
            this.Capture = false;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if(this.image != null)
            {
                GAPIwrap.drawPic(this.image, 0, 0);
            }
            // Every child is cast to GapiControl, so a child of any other control type throws
            // while the panel paints.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                ((GapiControl)this.Controls[i]).paintToBuffer();
            }
            GAPIwrap.drawingDone();
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Left empty so that Windows Forms does not clear the area the GAPI drawing owns.
            return;
        }

        public virtual bool isStatic()
        {
            return true;
        }
        public virtual GAPIimage getBackgroundFor(Rectangle r)
        {
            return this.image.getPartPic(r);
        }
        public void repaint(Rectangle r)
        {
            GAPIwrap.drawPic(this.image, 0, 0, false, r);
        }

        /// <summary>
        /// The text box is redrawn only when the text really changes, and nothing happens if the
        /// panel has no descriptor.
        /// </summary>
        public void showDescription(String nuText)
        {
            if (this.descriptor != null)
            {
                if (!nuText.Equals(this.descriptor.getText()))
                {
                    this.descriptor.setText(nuText);
                    this.descriptor.paintToScreen();
                }
            }
        }
    }
}
