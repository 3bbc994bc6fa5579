/*
 * Draws a GAPIrichText in a box with a vertical scroll bar along its right edge. Each paint first
 * restores the backdrop. For a non-static parent, the parent repaints the area and it is tinted
 * with backColor. For a static parent, the parent's background is fetched once, every pixel is
 * tinted with backBlend, and the result is kept. The text is then drawn centred horizontally and
 * shifted up by the bar's value, and moving the bar queues a full repaint.
 */
using System.Drawing;
using System.Windows.Forms;

using PoRoBa;

namespace PoRoBa.gapiControls
{
    public class RichTextBox : GapiControl, IRepaintable
    {
        protected bool useBackColor = true;
        protected GAPIcolor backColor = GAPIcolor.Black;
        public bool UseBackColor
        {
            get { return this.useBackColor ; }
            set { this.useBackColor = value; }
        }
        public GAPIcolor BackColor
        {
            get { return this.backColor; }
            set
            {
                // Clearing the cached background makes the next paintMe rebuild the tinted copy
                // with the new color.
                backGround = null;
                this.backColor = value;
            }
        }

        /// <summary>
        /// Combines a background pixel with backColor to give the tinted pixel; the constructor
        /// sets it to darker.
        /// </summary>
        protected BlendFunction backBlend;

        public BlendFunction BackBlendFunction
        {
            get { return this.backBlend; }
            set
            {
                // This also drops the cache, so the new blend is used on the next paint.
                backGround = null;
                this.backBlend = value;
            }
        }

        public Rectangle AbsoluteBounds
        {
            get { return this.absoluteBounds; }
            set { this.absoluteBounds = value; }
        }


        protected bool drawCentered = true;
        public bool DrawTextCentered
        {
            get { return this.drawCentered; }
            set{ this.drawCentered = value;}
        }

        protected bool hasBorder = false;
        public bool HasBorder
        {
            get { return this.hasBorder; }
            set { this.hasBorder = value; }
        }
        protected GAPIcolor borderColor = GAPIcolor.Black;
        public GAPIcolor BorderColor
        {
            get { return this.borderColor; }
            set { this.borderColor = value; }
        }

        protected GAPIimage backGround;

        protected GAPIrichText daText;
        protected GapiScrollBar scrollBar;

        protected object tag;

        /// <summary>
        /// bounds is relative to the parent and absoluteBounds is on screen; the bar's two
        /// rectangles are derived from them, so both must describe the same place.
        /// </summary>
        public RichTextBox(Rectangle bounds, Rectangle absoluteBounds)
        {
            this.Bounds = bounds;
            this.absoluteBounds = absoluteBounds;

            this.backBlend = BlendFunctions.darker;
            
            // The bar is 20 pixels wide and sits one pixel in from the right, top and bottom
            // edges. With a width of 200 it covers x 179 to 198 inside the box.
            this.scrollBar = new GapiScrollBar(
                new Rectangle(Bounds.Width - 21, 1, 20, Bounds.Height-2),
                new Rectangle(absoluteBounds.Right - 21, absoluteBounds.Top + 1, 20, Bounds.Height - 2));
            this.scrollBar.Parent = this;
            this.scrollBar.MinValue = 0;
            // The range 0 to 200 is fixed and does not follow the height of the text.
            this.scrollBar.MaxValue = 200;

            scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);

        }
        /// <summary>
        /// Only stores the text; nothing is drawn until the next paintToBuffer or paintToScreen.
        /// </summary>
        public void setRichText(GAPIrichText nuRichText)
        {
            daText = nuRichText;
        }

        protected override void paintMe()
        {
            // The parent must implement IRepaintable, or this cast throws.
            IRepaintable myParent = ((IRepaintable)this.Parent);

            if (!myParent.isStatic())
            {
                // The area leaves out the right 21 pixels, because the bar paints itself as a
                // child.
                Rectangle toRepaint = new Rectangle(this.absoluteBounds.X, this.absoluteBounds.Y,this.Bounds.Width - 21, this.Bounds.Height);
                myParent.repaint(toRepaint);
                if (useBackColor) GAPIwrap.fillRectangle(this.backColor.Color, this.backBlend, toRepaint);
            }
            else
            {
                if (this.backGround == null)
                {
                    // Built once and reused until BackColor or BackBlendFunction clears it. The
                    // tint is written straight into the image's pixel array.
                    this.backGround = myParent.getBackgroundFor(this.absoluteBounds);
                    if (useBackColor)
                    {
                        ushort[] temp = this.backGround.Image;
                        for (int i = 0; i < temp.Length; i++)
                        {
                            temp[i] = this.backBlend(temp[i], this.backColor.Color);
                        }
                    }
                }
                GAPIwrap.drawPic(this.backGround, (ushort)absoluteBounds.X, (ushort)absoluteBounds.Y, false, new Rectangle(this.absoluteBounds.X, this.absoluteBounds.Y, this.Bounds.Width - 21, this.Bounds.Height));
            }
            if( daText != null)
            {
                // The text is centred in the width left beside the bar. For example, a box 200
                // wide, a bar 20 wide and text 100 wide start the text at X + 40. A bar value of
                // 30 draws it 30 pixels higher, and absoluteBounds clips it.
                daText.drawRichText(this.absoluteBounds.X + (this.absoluteBounds.Width - this.scrollBar.Width - daText.Width)/2,
                    this.absoluteBounds.Y - this.scrollBar.CurrentValue, this.absoluteBounds);
            }

            if (this.hasBorder)
            {
                GAPIwrap.drawRectangle(this.borderColor.Color, this.absoluteBounds);
            }
		}

        private void scrollBar_Scrolled()
        {
            // Queues the repaint through BeginInvoke instead of painting inside the scroll
            // handler.
            this.invokePaintToScreen();
        }

        /// <summary>
        /// Used by children: draws from the cached tinted background when there is one, otherwise
        /// lets the parent repaint the area and tints it again.
        /// </summary>
        public void repaint(Rectangle thisArea)
        {
            if (this.backGround != null)
            {
                GAPIwrap.drawPic(this.backGround, this.absoluteBounds.X, this.absoluteBounds.Y, false, thisArea);
            }
            else
            {
                ((IRepaintable)Parent).repaint(thisArea);
                if (useBackColor) GAPIwrap.fillRectangle(this.backColor.Color, this.backBlend, thisArea);
            }
        }

        public bool isStatic()
        {
            return true;
        }

        /// <summary>
        /// Returns null until a paint under a static parent has filled the cache.
        /// </summary>
        public GAPIimage getBackgroundFor(Rectangle rect)
        {
            if (this.backGround != null)
            {
                return this.backGround.getPartPic(new Rectangle(rect.X - absoluteBounds.X, rect.Y - absoluteBounds.Y, rect.Width, rect.Height));
            }
            else return null;
        }

    }
}
