/*
 * An on-screen 10x4 key grid that appends characters to an attached text box, with swipes choosing
 * special actions. Each constructor sets key size and bounds, then myInit hooks the mouse events
 * and builds a cached background: it takes the parent's background for the area, blends every
 * pixel once and draws grid lines in the paint color. MouseDown records the touch point and the
 * key under it. MouseMove turns a long enough drag into one of four gestures, which changes the
 * labels shown. MouseUp applies the key or gesture to BoxToChange and resets. Every state change
 * repaints through paintMe and pushes the frame with display.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls
{
    /// <summary>
    /// A simple Keyboard.
    /// </summary>
    public class GapiKeyBoard : GapiControl
    {
        /// <summary>
        /// Pixel threshold for the sum of horizontal and vertical drag distance (dX + dY). It is
        /// static, so all keyboards share it.
        /// </summary>
        protected static int GESTURE_TOLERANCE = 25;//fontWidth
        /// <summary>
        /// The label tables have 40 entries each, in row-major order, so index = row * 10 + column.
        /// alternates holds the shifted label at the same index.
        /// </summary>
        private static string[] inscriptions;
        private static string[] alternates;
        /// <summary>
        /// Single-character strings rejected while FileNameSafe is set. Key labels are compared
        /// against them by whole-string equality.
        /// </summary>
        private static string[] fileNameForbidden;
        protected GAPIFont gFont;
        protected GAPIimage backGround;
        /// <summary>
        /// Target of key presses. While it is null, a release only resets and repaints the
        /// keyboard.
        /// </summary>
        protected GapiTextBox toAlter;
        /// <summary>
        /// Touch-down point relative to the control. It is the origin for both the key index and
        /// the gesture direction.
        /// </summary>
        protected int downX;
        protected int downY;

        public GapiTextBox BoxToChange
        {
            set { toAlter = value; }
            get { return toAlter; }
        }
        /// <summary>
        /// eine neue Zeile hinzufügen ist nicht immer ok.
        /// </summary>
        public bool AllowLineFeed
        {
            set { allowLineFeed = value; }
            get { return allowLineFeed; }
        }
        /// <summary>
        /// falls der dateiname sicher für ein dateisystem gesetzt werden soll,
        /// so werden sonderzeichen und cs wie '\' verboten, so könen keine
        /// unterordner angelegt werden.
        /// </summary>
        public bool FileNameSafe
        {
            set { fileNameSafe = value; }
            get { return fileNameSafe; }
        }
        
        public GAPIcolor PaintColor
        {
            set { myColor = value; }
            get { return myColor; }
        }
        public BlendFunction BackBlendFunction
        {
            set { backBlendFunction = value; }
            get { return backBlendFunction; }
        }
        /**
         * attributes
         **/
        protected int FIELD_WIDTH = 24;
        /// <summary>
        /// These defaults (24x20) apply only in the constructor without size arguments. The other
        /// constructors overwrite them before Bounds is computed.
        /// </summary>
        protected int FIELD_HEIGHT = 20;
        protected GAPIcolor myColor = GAPIcolor.White;
        protected BlendFunction backBlendFunction = BlendFunctions.darker;
        protected BlendFunction textBlendFunction = BlendFunctions.solid;
        protected bool allowLineFeed = true;
        protected bool fileNameSafe = false;
        /// <summary>
        /// -1 means no key is pressed. paintMe highlights the cell whose index equals this, so -1
        /// highlights none.
        /// </summary>
        protected int downIndex = -1;
        /// <summary>
        /// none and upperCase show character labels. The other cases show one action symbol on
        /// every key.
        /// </summary>
        protected GestureCase gestCase = GestureCase.none;
        protected enum GestureCase : byte { none, upperCase, delete, space, lineFeed };
        /**
         * gestures: U D L R
         * none
         * 1-9,0
         * q-p
         * a-l
         * z-m
         * 
         * U:  upper case / symbols
         * D:  line feed
         * L:  delete
         * R:  space
         * 
         **/
        static GapiKeyBoard()
        {
            // Runs once before the class is first used. The tables are then shared by all
            // instances.
            GapiKeyBoard.inscriptions = new string[] {  "1","2","3","4","5","6","7","8","9","0",
                                "q","w","e","r","t","y","u","i","o","p",
                                 "a","s","d","f","g","h","j","k","l","-",
                                  "z","x","c","v","b","n","m",",",".","/"};
            GapiKeyBoard.alternates = new string[] { "!","@","#","$","%","^","&","*","(",")",
                               "Q","W","E","R","T","Y","U","I","O","P",
                                "A","S","D","F","G","H","J","K","L","_",
                                 "Z","X","C","V","B","N","M",";",":","?"};
            fileNameForbidden = new string[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" };
        }

        /// <summary>
        /// Centers the grid horizontally: x = (SCREEN_PIXEL_H - 10 * keyWidth) / 2. The height of 4
        /// rows + 1 leaves room for the bottom grid line at y = 4 * keyHeight. For example, 24x20
        /// keys give a 240x81 control. absoluteBounds copies Bounds, so the position is used
        /// directly as screen coordinates for drawing.
        /// </summary>
        public GapiKeyBoard(Control parent, int yPos, GAPIFont gFont, int keyWidth, int keyHeight,GAPIcolor color, BlendFunction backBlend)
        {
            this.FIELD_WIDTH = keyWidth;
            this.FIELD_HEIGHT = keyHeight;
            this.myColor = color;
            this.backBlendFunction = backBlend;

            this.Bounds = new Rectangle((Constants.SCREEN_PIXEL_H - (FIELD_WIDTH*10))/2,yPos,FIELD_WIDTH*10,FIELD_HEIGHT*4 + 1);
            this.absoluteBounds = Bounds;
            myInit(parent, gFont);
        }
        /// <summary>
        /// Color and blend keep their defaults, white and darker.
        /// </summary>
        public GapiKeyBoard(Control parent, int yPos, GAPIFont gFont, int keyWidth, int keyHeight)
        {
            this.FIELD_WIDTH = keyWidth;
            this.FIELD_HEIGHT = keyHeight;

            this.Bounds = new Rectangle((Constants.SCREEN_PIXEL_H - (FIELD_WIDTH * 10)) / 2, yPos, FIELD_WIDTH * 10, FIELD_HEIGHT * 4 + 1);
            this.absoluteBounds = Bounds;
            myInit(parent, gFont);
        }
        /// <summary>
        /// Uses the default 24x20 key size.
        /// </summary>
        public GapiKeyBoard(Control parent, int yPos, GAPIFont gFont)
        {
            this.Bounds = new Rectangle((Constants.SCREEN_PIXEL_H - (FIELD_WIDTH * 10)) / 2, yPos, FIELD_WIDTH * 10, FIELD_HEIGHT * 4 + 1);
            this.absoluteBounds = Bounds;
            myInit(parent, gFont);
        }
        /// <summary>
        /// For use when the parent is not at the screen origin: bounds is the position within the
        /// parent, and absoluteUpperLeft is where drawing happens on screen. myInit draws lines up
        /// to row 4 * keyHeight, so bounds must be at least that tall.
        /// </summary>
        public GapiKeyBoard(Control parent, Rectangle bounds,Point absoluteUpperLeft, GAPIFont gFont, int keyWidth, int keyHeight)
        {
            this.FIELD_WIDTH = keyWidth;
            this.FIELD_HEIGHT = keyHeight;
            
            this.Bounds = bounds;
            this.absoluteBounds = new Rectangle(absoluteUpperLeft.X,
                                                  absoluteUpperLeft.Y,
                                                  bounds.Width,
                                                  bounds.Height);
            myInit(parent, gFont);
        }

        /// <summary>
        /// Parent is set first because the background is requested from it. The parent must
        /// implement IRepaintable, or the cast throws.
        /// </summary>
        private void myInit(Control parent, GAPIFont gFont)
        {
            this.Parent = parent;
            this.gFont = gFont;

            this.MouseDown += new MouseEventHandler(GapiKeyBoard_MouseDown);
            this.MouseMove += new MouseEventHandler(GapiKeyBoard_MouseMove);
            this.MouseUp += new MouseEventHandler(GapiKeyBoard_MouseUp);
            
            this.backGround = ((IRepaintable)parent).getBackgroundFor(absoluteBounds);

            int i = 0;
            // Applies backBlendFunction to every pixel once here, so paintMe can blit the cached
            // result without blending again.
            for (; i < backGround.Image.Length; i++)
            {
                backGround.Image[i] = backBlendFunction(backGround.Image[i], 0);
            }
            // Start offsets of the five horizontal lines in the row-major pixel array, whose
            // stride is Bounds.Width. For example, width 240 and key height 20 give to1 = 4800 and
            // to4 = 19200.
            int to1 = FIELD_HEIGHT * Bounds.Width;
            int to2 = 2 * FIELD_HEIGHT * Bounds.Width;
            int to3 = 3 * FIELD_HEIGHT * Bounds.Width;
            int to4 = 4 * FIELD_HEIGHT * Bounds.Width;
            for (i = 0; i < Bounds.Width; i++)
            {
                backGround.Image[i] = myColor.Color;
                backGround.Image[to1 + i] = myColor.Color;
                backGround.Image[to2 + i] = myColor.Color;
                backGround.Image[to3 + i] = myColor.Color;
                backGround.Image[to4 + i] = myColor.Color;
            }
            int to;
            int j;
            // Draws 11 vertical lines at the column starts. The last one is moved to Width - 1
            // because 10 * FIELD_WIDTH would fall one pixel past the right edge.
            for (i = 0; i < 11; i++)
            {
                to = i * FIELD_WIDTH;
                if (i == 10)
                    to = Bounds.Width - 1;
                // Steps down one column by adding one row stride per pixel.
                for (j = 0; j < Bounds.Height; j++)
                {
                    backGround.Image[to] = myColor.Color;
                    to += Bounds.Width;
                }
            }
        }
        /// <summary>
        /// Does nothing; the control draws itself in paintMe.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing; the control draws itself in paintMe.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
        }
        /// <summary>
        /// Blits the cached background, then draws 40 labels cell by cell. r moves FIELD_WIDTH
        /// across and FIELD_HEIGHT down. The pressed cell is filled and drawn in the inverse color.
        /// </summary>
        protected override void paintMe()
        {
            GAPIwrap.drawPic(backGround,(ushort) absoluteBounds.X,(ushort) absoluteBounds.Y);
            int i;
            int index = 0;
            Rectangle r = new Rectangle(absoluteBounds.X, absoluteBounds.Top, FIELD_WIDTH, FIELD_HEIGHT);
            if (gestCase == GestureCase.none || gestCase == GestureCase.upperCase)
            {
                string[] print = null;
                if ((gestCase == GestureCase.upperCase))
                    print = alternates;
                else
                    print = inscriptions;
                for (int j = 0; j < 4; j++)
                {
                    r.X = absoluteBounds.X;
                    for (i = 0; i < 10; i++)
                    {
                        if (index == downIndex)
                        {
                            GAPIwrap.fillRectangle(myColor.Color, textBlendFunction, r);
                            GAPIwrap.drawStringCentered(print[index], gFont,GAPIcolor.getInverse(myColor).Color,textBlendFunction,r);
                        }
                        else
                        {
                            GAPIwrap.drawStringCentered(print[index], gFont, myColor.Color, textBlendFunction, r);
                        }
                        r.X += FIELD_WIDTH;
                        index++;
                    }
                    r.Y += FIELD_HEIGHT;
                }
            }
            else
            {
                // In gesture mode every key shows the same symbol: "<-" for delete, "_|" for line
                // feed, " " for space. The pressed cell is still highlighted.
                string toPrint = "";
                if (gestCase == GestureCase.delete)
                    toPrint = "<-";
                else if (gestCase == GestureCase.lineFeed)
                    toPrint = "_|";
                else
                    toPrint = " ";
                for (int j = 0; j < 4; j++)
                {
                    r.X = absoluteBounds.X;
                    for (i = 0; i < 10; i++)
                    {
                        if (index == downIndex)
                        {
                            GAPIwrap.fillRectangle(myColor.Color, textBlendFunction, r);
                            GAPIwrap.drawStringCentered(toPrint, gFont, GAPIcolor.getInverse(myColor).Color, textBlendFunction, r);
                        }
                        else
                        {
                            GAPIwrap.drawStringCentered(toPrint, gFont, myColor.Color, textBlendFunction, r);
                        }
                        r.X += FIELD_WIDTH;
                        index++;
                    }
                    r.Y += FIELD_HEIGHT;
                }
            }
        }
        /// <summary>
        /// Maps the touch to a cell with no range check. With 24x20 keys, a touch at (50,45) gives
        /// row 2, column 2, index 22, which is "d". A touch on the bottom line at y = 80 gives
        /// index 40 or more; that matches no cell in paintMe and is rejected in MouseUp.
        /// </summary>
        private void GapiKeyBoard_MouseDown(object sender, MouseEventArgs e)
        {
            downX = e.X;
            downY = e.Y;
            downIndex = (downY / FIELD_HEIGHT) * 10 + (downX / FIELD_WIDTH);
            paintMe();
            display();
        }
        private void GapiKeyBoard_MouseMove(object sender, MouseEventArgs e)
        {
            // The dominant axis picks the gesture. For example, 20 pixels right and 10 up sum to
            // 30 > 25, and dX > dY, so the gesture is space. When dX equals dY, the vertical cases
            // win.
            int dX = Math.Abs(downX - e.X);
            int dY = Math.Abs(downY - e.Y);
            if (dX + dY > GESTURE_TOLERANCE)
            {
                GestureCase tmp;
                if (dX > dY)
                {
                    if (e.X > downX)
                        tmp = GestureCase.space;
                    else
                        tmp = GestureCase.delete;
                }
                else
                {
                    if (e.Y > downY)
                        tmp = GestureCase.lineFeed;
                    else
                        tmp = GestureCase.upperCase;
                }
                // Repaints only when the gesture actually changes, not on every move event.
                if (!tmp.Equals(gestCase))
                {
                    gestCase = tmp;
                    paintMe();
                    display();
                }
            }
            else if (!gestCase.Equals(GestureCase.none))
            {
                gestCase = GestureCase.none;
                paintMe();
                display();
            }
        }
        /// <summary>
        /// Input is committed only on release, so a swipe can still be changed or cancelled while
        /// the finger is down.
        /// </summary>
        private void GapiKeyBoard_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.toAlter != null)
            {
                switch (this.gestCase)
                {
                    case GestureCase.none:
                        {
                            // Rejects -1 and indexes from the bottom border row.
                            if (downIndex < 0 || downIndex >= inscriptions.Length)
                                break;
                            // With the shipped tables this blocks "/" on the normal layer and "*",
                            // ":" and "?" on the upper layer.
                            if (fileNameSafe && !fileNameAllowed(inscriptions[downIndex]))
                                break;
                            toAlter.updateText(toAlter.getText() + inscriptions[downIndex]);
                            break;
                        }
                    case GestureCase.upperCase:
                        {
                            if (downIndex < 0 || downIndex >= alternates.Length)
                                break;
                            if (fileNameSafe && !fileNameAllowed(alternates[downIndex]))
                                break;
                            toAlter.updateText(toAlter.getText() + alternates[downIndex]);
                            break;
                        }
                    // A space is added even in file-name mode.
                    case GestureCase.space:
                        {
                            toAlter.updateText(toAlter.getText() + " ");
                            break;
                        }
                    case GestureCase.lineFeed:
                        {
                            // Needs AllowLineFeed and also forbids line breaks in file-name mode.
                            if (allowLineFeed && !fileNameSafe)
                                toAlter.updateText(toAlter.getText() + "\n");
                            break;
                        }
                    case GestureCase.delete:
                        {
                            // Removes the last character. An empty text is left unchanged.
                            string curString = toAlter.getText();
                            if (curString.Length > 0)
                                toAlter.updateText(curString.Remove(curString.Length - 1, 1));
                            break;
                        }
                }
            }
            // Reset after every release, so the next frame shows the normal labels with no
            // highlight.
            downIndex = -1;
            gestCase = GestureCase.none;
            paintMe();
            display();
        }
        /// <summary>
        /// Linear scan with exact string equality. Strings longer than one character never match,
        /// so they are always allowed.
        /// </summary>
        private bool fileNameAllowed(string toTest)
        {
            bool retval = true;
            for (int i = 0; i < fileNameForbidden.Length; i++)
            {
                if (toTest.Equals(fileNameForbidden[i]))
                {
                    retval = false;
                    break;
                }
            }
            return retval;
        }
    }
}
