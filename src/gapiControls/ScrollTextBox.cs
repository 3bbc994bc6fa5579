/*
 * Scrolls wrapped text upward through a box. After startScrolling, Animator calls update once per
 * frame. setText wraps the string to the text area, resets the offset, and computes two limits:
 * one where the last line has come into view, raising AllTextShown, and one where the text has
 * left the area, raising ScrollingFinished. Each frame restores the backdrop, then draws the text
 * and flushes. The backdrop comes from a darkened copy of a static parent's background, or from
 * the parent repainting it. An optional scroll bar mirrors the offset and lets the user move it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PoRoBa;


namespace PoRoBa.gapiControls
{
    public class ScrollTextBox : GapiControl, IAnimatable, IRepaintable
    {

        public event ScrollingFinishedHandler ScrollingFinished;
        public event AllTextShownHandler AllTextShown;

        protected GapiScrollBar scrollBar;

        //how many pixels the text is drawn up
        protected int textScroll;
        /// <summary>
        /// Offset at which the text has passed completely out of the top of the text area;
        /// scrolling ends there.
        /// </summary>
        protected int maxTextScroll;
        /// <summary>
        /// Offset at which the whole text has come into view from the bottom edge.
        /// </summary>
        protected int allShownScroll;

        //how long scrolling is delayed after starting
        protected ushort startWaitCycles = 5;

        protected GAPIFont gFont;
        protected Rectangle textRectangle;

        protected GAPIimage backGround;
        protected BlendFunction textBlendFunction;

        protected bool hasScrollBar;
        /// <summary>
        /// Setting the flag runs setText again on the current text. That creates or removes the
        /// bar, rewraps for the new width, and restarts scrolling from the bottom.
        /// </summary>
        public bool HasScrollBar
        {
            get { return this.hasScrollBar; }
            set {
                this.hasScrollBar = value;
                if (this.daText != null && !this.daText.Equals(""))
                {
                    setText(this.daText);
                }
            }
        }
        protected string daText;

        public ScrollTextBox(Rectangle bounds)
        {
            this.Bounds = bounds;
            // Bounds also serves as the screen rectangle, so the drawing code uses Bounds and
            // absoluteBounds interchangeably.
            this.absoluteBounds = bounds;
            this.gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
            this.textBlendFunction = BlendFunctions.XOR;
            this.daText = "";
            this.textRectangle = new Rectangle(-1,-1,-1,-1);
        }

        public ScrollTextBox(Rectangle bounds, string scrollText)
        {
            this.Bounds = bounds;
            this.absoluteBounds = bounds;
            this.gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
            this.textBlendFunction = BlendFunctions.XOR;
            this.daText = scrollText;
            this.textRectangle = new Rectangle(-1, -1, -1, -1);
            // wraps the text and sets the scroll limits, as setText does
            setText(scrollText);
        }

        /// <summary>
        /// With a static parent, the background under the box is fetched and darkened once.
        /// Otherwise the parent repaints the area on every frame. Animator then starts calling
        /// update.
        /// </summary>
        public void startScrolling()
        {
            if( ((IRepaintable)Parent).isStatic())
            {
                backGround = ((IRepaintable)Parent).getBackgroundFor(Bounds);

                //darken background
                for(int i = 0; i < backGround.Image.Length; i++)
                {
                    // Each pixel is shifted right one bit and masked, which darkens the cached
                    // copy. Because the background is fetched again first, repeated calls do not
                    // darken it further.
                    this.backGround.Image[i] = (ushort)((this.backGround.Image[i] >> 1) & 0x7BCF);
                }
            }
            // Registered under 0, the same value that stopScrolling and Dispose pass.
            Animator.animateMe(this, 0, true);
        }
        /// <summary>
        /// Raises ScrollingFinished even when the text has not reached its end.
        /// </summary>
        public void stopScrolling()
        {
            Animator.stopMyAnimation(this, 0);
            OnScrollingFinished();
        }

        /// <summary>
        /// The first five calls only count down the delay. Each later call moves the text up one
        /// pixel. For example, with a text area 100 high and text 60 high, all text is in view
        /// after 60 moves and scrolling ends after 160. From then on every call raises
        /// ScrollingFinished again until the animation is stopped.
        /// </summary>
        public void update()
        {
            if (this.startWaitCycles > 0)
            {
                this.startWaitCycles--;
                return;
            }

            
            //scroll ended
            if (this.textScroll <= this.maxTextScroll)
            {
                OnScrollingFinished();
            }
            else
            {
                this.textScroll--;
                if (hasScrollBar)
                {
                    // The bar holds the offset as a positive number of pixels.
                    this.scrollBar.CurrentValue = -this.textScroll;
                }
                Rectangle wipeArea;
                if (hasScrollBar)
                {
                    // The wipe leaves out the right 25 pixels, which belong to the bar.
                    wipeArea = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width - 25, Bounds.Height);

                    if (this.backGround == null)
                    {
                        ((IRepaintable)Parent).repaint(wipeArea);
                        GAPIwrap.fillRectangleTransAdd(0, wipeArea);

                    }
                    else
                    {
                        GAPIwrap.drawPic(backGround, (ushort)Bounds.X, (ushort)Bounds.Y, false, wipeArea);
                    }
                }
                else
                {
                    if (this.backGround == null)
                    {
                        ((IRepaintable)Parent).repaint(Bounds);
                        GAPIwrap.fillRectangleTransAdd(0, Bounds);                        
                    }
                    else
                    {
                        GAPIwrap.drawPic(backGround, (ushort)absoluteBounds.X, (ushort)absoluteBounds.Y);
                    }
                }
                // setText takes the same lock, so the text and its scroll limits change together.
                lock(this)
                {
                    GAPIwrap.drawStringCentered(this.daText, this.gFont,65535, this.textBlendFunction, this.textScroll + this.textRectangle.Bottom, this.textRectangle);
                }
                display();

                // Raised on every frame from allShownScroll down to the end, not just once.
                if (this.textScroll <= this.allShownScroll) OnAllTextShown();
            }
        }

        /// <summary>
        /// The wrap width is the box width minus 35 with the bar (25 for the bar and 5 margin on
        /// each side) or minus 10 without it.
        /// </summary>
        public void setText(String nuText)
        {
            lock (this)
            {
                if (hasScrollBar)
                {
                    // Each call with the bar enabled replaces the bar of the previous call.
                    if (this.scrollBar != null)
                    {
                        // The old bar is disposed and removed from Controls before a new one is
                        // added, so the scroll bars do not pile up.
                        this.scrollBar.Dispose();
                        this.Controls.Remove(this.scrollBar);
                    }
                    this.scrollBar = new GapiScrollBar(new Rectangle(Bounds.Width - 25, 0, 25, Bounds.Height), new Rectangle(Bounds.Right - 25, Bounds.Y, 25, Bounds.Height));
                    scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);
                    this.Controls.Add(this.scrollBar);
                    this.textRectangle = new Rectangle(Bounds.X + 5, Bounds.Y + 2, this.Bounds.Width - 35, this.Bounds.Height - 4);                
                }
                else
                {
                    if (this.scrollBar != null)
                    {
                        this.scrollBar.Dispose();
                        this.Controls.Remove(this.scrollBar);
                        this.scrollBar = null;
                    }
                    this.textRectangle = new Rectangle(Bounds.X + 5, Bounds.Y + 2, this.Bounds.Width - 10, this.Bounds.Height - 4);
                }
                this.daText = this.gFont.restructText(nuText, this.textRectangle.Width, true);
                
                int textHeight = this.gFont.measureString(this.daText).Height;

                // Example: a text area 100 high and text 60 high give a maxTextScroll of -160 and
                // an allShownScroll of -60.
                this.maxTextScroll = -this.textRectangle.Height - textHeight;
                this.allShownScroll = -textHeight;

                // The text restarts at the bottom edge, but startWaitCycles is never reset, so the
                // start delay only applies once per instance.
                this.textScroll = 0;

                if (hasScrollBar)
                {
                    this.scrollBar.MinValue = 0;
                    // The bar's range runs from 0 to the full scroll distance, 160 in the example
                    // above.
                    this.scrollBar.MaxValue = -this.maxTextScroll;
                }
            }
            
        }
        
        /// <summary>
        /// The Text property ignores writes and always returns an empty string; the content is set
        /// only through setText.
        /// </summary>
        public override string Text
        {
            get
            {
                return "";
            }
            set
            {
                return;
            }
        }

        /// <summary>
        /// False because the box redraws itself on every frame. Children must therefore ask for
        /// repaints, and getBackgroundFor returns null.
        /// </summary>
        public bool isStatic()
        {
            return false;
        }
        public void repaint(Rectangle toRepaint)
        {
            if (this.backGround == null)
            {
                ((IRepaintable)Parent).repaint(toRepaint);
                GAPIwrap.fillRectangleTransAdd(0, toRepaint);                        
            }
            else
            {
                GAPIwrap.drawPic(backGround, (ushort)Bounds.X, (ushort)Bounds.Y, false, toRepaint);
            }
        }
        
        public GAPIimage getBackgroundFor(Rectangle r)
        {
            return null;
        }

        public virtual void OnScrollingFinished()
        {
            if (ScrollingFinished != null)
            {
                ScrollingFinished();
            }
        }

        public virtual void OnAllTextShown()
        {
            if (AllTextShown != null)
            {
                AllTextShown();
            }
        }
        /// <summary>
        /// Jumps the offset to the bar's position; the next update draws from there and keeps
        /// scrolling upward.
        /// </summary>
        private void scrollBar_Scrolled()
        {
            this.textScroll = -this.scrollBar.CurrentValue;            
        }
        /// <summary>
        /// Uses the same backdrop steps as update, without moving the text or flushing the screen.
        /// </summary>
        protected override void paintMe()
        {
            if (hasScrollBar)
            {
                Rectangle wipeArea = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width - 25, Bounds.Height);

                if (this.backGround == null)
                {
                    ((IRepaintable)Parent).repaint(wipeArea);
                    GAPIwrap.fillRectangleTransAdd(0, wipeArea);

                }
                else
                {
                    GAPIwrap.drawPic(backGround, (ushort)Bounds.X, (ushort)Bounds.Y, false, wipeArea);
                }
            }
            else
            {
                if (this.backGround == null)
                {
                    ((IRepaintable)Parent).repaint(Bounds);
                    GAPIwrap.fillRectangleTransAdd(0, Bounds);
                }
                else
                {
                    GAPIwrap.drawPic(backGround, (ushort)Bounds.X, (ushort)Bounds.Y);
                }
            }
            GAPIwrap.drawStringCentered(this.daText, this.gFont, ushort.MaxValue, this.textBlendFunction, (ushort)(this.textScroll + this.textRectangle.Bottom), this.textRectangle);
        }

        protected override void Dispose(bool disposing)
        {
            // The animation under 0 is removed before the control is disposed.
            Animator.stopMyAnimation(this, 0);
            base.Dispose(disposing);
        }
    }
}
