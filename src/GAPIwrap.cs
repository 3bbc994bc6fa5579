/*
 * Software drawing for a full-screen 16-bit display through gx.dll. initGapi opens the display,
 * picks 565 or 555 pixel coding and allocates an offscreen buffer and a backup buffer, so it must
 * run before any drawing call. The drawing, font and tile routines write only into the offscreen
 * buffer. That buffer is row-major with a stride of Constants.SCREEN_PIXEL_H, and most of these
 * routines clip to the screen or to a given rectangle, then overwrite, skip TRANSP_COLOR pixels or
 * combine through a BlendFunction. The display is reached only through the pointer GXBeginDraw
 * returns, inside lock(typeof(GAPIwrap)), by the grab, present, flash and fade routines. A frame
 * is drawn offscreen and then shown with drawingDone.
 */
using System;
using System.Runtime.InteropServices;

namespace PoRoBa
{
    /// <summary>
    /// All members are static, so the buffers, display properties and the lock on typeof(GAPIwrap)
    /// are shared by every caller in the process.
    /// </summary>
    public class GAPIwrap{

        /// <summary>
        /// Return codes of the gx.dll calls: initGapi treats GX_FAIL from GXOpenDisplay as failure,
        /// and closeGapi reports success only when GXCloseDisplay returns GX_SUCCESS.
        /// </summary>
        private const int GX_FAIL = 0;
        private const int GX_SUCCESS = 1;

        /*flag values to use in GXOpenDisplay */
        private const uint GX_FULLSCREEN =          0x00000001;

        /*Orientation Hints for GXGetDisplayProperties */
        private const uint kfLandscape = 0x8;
        /* values for ffFormat field of GXDisplayProperties -- a bitmask */
        private const uint kfPalette =  0x10;
        private const uint kfDirect =   0x20;
        private const uint kfDirect555 =0x40;
        /// <summary>
        /// initGapi tests this bit before kfDirect555, so a format reporting both is treated as
        /// 565.
        /// </summary>
        private const uint kfDirect565 =0x80;
        private const uint kfDirect888 =0x100;
        private const uint kfDirect444= 0x200;
        private const uint kfDirectInverted = 0x400;

        /// <summary>
        /// Reassigned from GXBeginDraw at the start of every display read or write, so no method
        /// relies on an earlier value.
        /// </summary>
        private static unsafe ushort* framebuffer;
        /// <summary>
        /// Offscreen frame of pixelCount 16-bit pixels that all drawing goes to; row y, column x
        /// sits at index y * SCREEN_PIXEL_H + x. Allocated in initGapi.
        /// </summary>
        private static unsafe ushort* offBuffer;
        /// <summary>
        /// Snapshot of the offscreen frame, written by copyBackBuffer and read back by
        /// resetFrameBuffer, with the same size and layout.
        /// </summary>
        private static unsafe ushort* backupBuffer;

        /// <summary>
        /// Filled in initGapi and returned by getDisplayProperties.
        /// </summary>
        private static GXDisplayProperties displayProps;

        /// <summary>
        /// SCREEN_PIXEL_H * SCREEN_PIXEL_V, set in initGapi; it bounds the loops of clearBlack,
        /// copyBackBuffer and resetFrameBuffer.
        /// </summary>
        private static uint pixelCount;
        /// <summary>
        /// Row stride used only by drawLine; it is set to SCREEN_PIXEL_H in initGapi, so drawLine
        /// must not run before that.
        /// </summary>
        private static short fb_width;
        
        #region DLL Functions

        /// <summary>
        /// Entry points in gx.dll are bound by ordinal, not by name. GXBeginDraw returns the
        /// address of display memory that the present, grab and fade methods read or write through.
        /// </summary>
        [DllImport("gx.dll", EntryPoint = "#1")]private static extern IntPtr GXBeginDraw();

        [DllImport("gx.dll", EntryPoint = "#8")]private static extern int GXOpenDisplay(IntPtr hWnd, uint dwFlags);

        [DllImport("gx.dll", EntryPoint = "#2")]private static extern int GXCloseDisplay();

        [DllImport("gx.dll", EntryPoint = "#4")]private static extern int GXEndDraw();

        [DllImport("gx.dll", EntryPoint = "#7")]private static extern Boolean GXIsDisplayDRAMBuffer();

        [DllImport("gx.dll", EntryPoint = "#10")]private static extern int GXResume();

        [DllImport("gx.dll", EntryPoint = "#11")]private static extern int GXSetViewport(uint dwTop, uint dwHeight, uint dwReserved1, uint dwReserved2);

        [DllImport("gx.dll", EntryPoint = "#12")]private static extern int GXSuspend();

        /// <summary>
        /// Imported from GAPIwrap.dll rather than gx.dll; initGapi passes it displayProps and then
        /// reads ffFormat from that object.
        /// </summary>
        [DllImport("GAPIwrap.dll")]private static extern void GXGetDisplayProperties(GXDisplayProperties displayProps);

        [DllImport("CoreDll")]private static extern IntPtr FindWindow(String className, String WindowsName);

        /// <summary>
        /// initGapi passes the window holding mouse capture as the handle for GXOpenDisplay.
        /// </summary>
        [DllImport("coredll.dll")]private static extern IntPtr GetCapture();
        
        #endregion

        /// <summary>
        /// Returns false when the display cannot be opened or reports neither 565 nor 555 direct
        /// format; in the second case it returns before the buffers are allocated. On success the
        /// color constants in Constants match the pixel coding, and every transparency test and
        /// blend in this class depends on them.
        /// </summary>
        public static unsafe bool initGapi()
        {
            // Open the gapi display
            if (GX_FAIL == GXOpenDisplay(GetCapture(), GX_FULLSCREEN))
                return false;

            // Get the display properties to ensure that display
            //  is 16 bpp
            framebuffer = null;
            // The object must exist before the native call fills it, because the format test below
            // reads its ffFormat.
            displayProps = new GXDisplayProperties();
            GXGetDisplayProperties(displayProps);

            // 565 is checked first. Each branch sets the transparent key and the two blend masks
            // for that coding, and the blend, tile and fade code below reads these from Constants.
            if ((displayProps.ffFormat & kfDirect565) != 0)
            {
                Constants.LOCAL_CODING_IS_555 = false;
                Constants.TRANSP_COLOR = 63519;
                Constants.COLOR_SemiTransAdd = 31695;
                Constants.COLOR_EdgeUnseenTransAdd = 14791;
            }
            else if ((displayProps.ffFormat & kfDirect555) != 0)
            {
                Constants.LOCAL_CODING_IS_555 = true;
                Constants.TRANSP_COLOR = 31775;
                Constants.COLOR_SemiTransAdd = 15855;
                Constants.COLOR_EdgeUnseenTransAdd = 7399;
            }
            else
            {
                return false;
            }

            // Both buffers hold one ushort per pixel, hence the pixelCount * 2 bytes allocated
            // below.
            pixelCount = Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V;
            fb_width = Constants.SCREEN_PIXEL_H;

            backupBuffer = (ushort*)Memory.Alloc((int)pixelCount * 2);
            offBuffer = (ushort*)Memory.Alloc((int)pixelCount * 2);
            return true;
        }
        
        /// <summary>
        /// Closes the display under the class lock, so closing cannot fall inside another method's
        /// locked display access. The offscreen and backup buffers are left as they are.
        /// </summary>
        public static bool closeGapi()
        {
            bool done = true;
            lock (typeof(GAPIwrap))
            {
                // Close the gapi display
                done = (GX_SUCCESS == GXCloseDisplay());
            }

            
            return done;
        }

        public static GXDisplayProperties getDisplayProperties()
        {
            return displayProps;
        }
        
        #region Drawing Operations

        /// <summary>
        /// Zeroes only the offscreen buffer; the display changes on the next present call.
        /// </summary>
        public static unsafe void clearBlack() {
            for (int pixelIdx = 0; pixelIdx < pixelCount; pixelIdx++)
                offBuffer[pixelIdx] = 0;
        }

        /// <summary>
        /// Copies the offscreen frame into the backup pixel for pixel. resetFrameBuffer does the
        /// reverse, so this must run first for the restore to return this frame.
        /// </summary>
        public static unsafe void copyBackBuffer() {
            for (int pixelIdx = 0; pixelIdx < pixelCount; pixelIdx++)
                backupBuffer[pixelIdx] = offBuffer[pixelIdx];
        }

        /// <summary>
        /// Overwrites the whole offscreen frame with the last copyBackBuffer snapshot, discarding
        /// anything drawn since.
        /// </summary>
        public static unsafe void resetFrameBuffer() {
            for (int pixelIdx = 0; pixelIdx < pixelCount; pixelIdx++)
                offBuffer[pixelIdx] = backupBuffer[pixelIdx];
        }

        /// <summary>
        /// Hands the raw offscreen pointer to the Particulator, which draws itself; no clipping is
        /// done here.
        /// </summary>
        public static unsafe void drawParticulator(Particulator p) {
            p.drawYourself( offBuffer);
        }

        /// <summary>
        /// Paints color at every screen pixel where the mask is not TRANSP_COLOR and leaves the
        /// rest untouched, so the mask acts as a stencil. Beyond that test, the mask's pixel values
        /// are not used.
        /// </summary>
        public static unsafe void drawMask(ushort color, GAPIimage mask, int ulX, int ulY) {
            int widthPixelsOfS = mask.Width;
            ushort[] s = mask.Image;
            int x;
            // Clip ranges in mask coordinates: mask rows and columns before the screen's top or
            // left edge or past its bottom or right edge are skipped. Example: ulX = -3 gives
            // maskStartX = 3, and backBuffP[3] is offBuffer + 0, column 0.
            int maskStartY = Math.Max(- ulY, 0);
            int maskStopY = Math.Min(Constants.SCREEN_PIXEL_V - ulY, mask.Height);
            int maskStartX = Math.Max(- ulX, 0);
            int maskStopX = Math.Min(Constants.SCREEN_PIXEL_H - ulX, widthPixelsOfS);
            // The pointer starts at screen row max(0, ulY) but at column ulX, so backBuffP[x] for
            // x from maskStartX to maskStopX stays within the screen columns; a negative ulY pairs
            // screen row 0 with mask row maskStartY.
            ushort* backBuffP = (offBuffer + ulX + Math.Max(0, ulY) * Constants.SCREEN_PIXEL_H );
            // Row offset into the mask, kept in step with backBuffP by the two increments at the
            // end of each row.
            int maskStartsum = maskStartY * widthPixelsOfS;
            for (int deltaY = maskStartY; deltaY < maskStopY; deltaY++) {
                for (x = maskStartX; x < maskStopX; x++) {
                    if (s[x + maskStartsum] != Constants.TRANSP_COLOR) {
                        backBuffP [ x] = color;
                    }
                }
                backBuffP += Constants.SCREEN_PIXEL_H;
                maskStartsum += widthPixelsOfS;
            }
        }
        /// <summary>
        /// Clips to the whole screen.
        /// </summary>
        public static void drawMask(ushort color, GAPIimage mask, int ulX, int ulY, BlendFunction bf) {
            drawMask(color, mask, ulX, ulY, bf, new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
        }

        /// <summary>
        /// Same stencil as the plain drawMask, but clips to clipRectangle and sets each hit pixel
        /// to bf(current buffer pixel, color) instead of overwriting it. clipRectangle is not cut
        /// to the screen here, so it must lie on screen.
        /// </summary>
        public static unsafe void drawMask(ushort color, GAPIimage mask, int ulX, int ulY, 
                BlendFunction bf, System.Drawing.Rectangle clipRectangle) {
            int widthPixelsOfS = mask.Width;
            ushort[] s = mask.Image;
            int x;
            int maskStartY = Math.Max(clipRectangle.Top   - ulY, 0);
            int maskStopY  = Math.Min(clipRectangle.Bottom- ulY, mask.Height);
            int maskStartX = Math.Max(clipRectangle.Left  - ulX, 0);
            int maskStopX  = Math.Min(clipRectangle.Right - ulX, widthPixelsOfS);

            // The row pointer starts at the first visible row, max(clip top, ulY), to match
            // maskStartY. With ulY = 5 and clip top 10, maskStartY = 5 and the pointer is on row
            // 10.
            ushort* backBuffP = (offBuffer + ulX + Math.Max(clipRectangle.Top, ulY) * Constants.SCREEN_PIXEL_H);
            ushort* currPixel;
            int maskStartsum = maskStartY * widthPixelsOfS;
            
            for (int deltaY = maskStartY; deltaY < (maskStopY); deltaY++) {
                for (x = (maskStartX); x < (maskStopX); x++) {
                    if (s[x + maskStartsum] != Constants.TRANSP_COLOR) {
                        currPixel = backBuffP + x;
                        *currPixel = bf((*currPixel), color);
                    }
                }
                backBuffP += Constants.SCREEN_PIXEL_H;
                maskStartsum += widthPixelsOfS;
            }
        }

        /**
         * Draws the GAPIimage in the back buffer. Num. pixels
         * @param image     The GAPIimage to be drawn
         * @param ulX       Upper left x position in pixels of the image
         * @param ulY       Upper left y position in pixels of the image
         */
        public static unsafe void drawPic(GAPIimage image, ushort ulX, ushort ulY) {
            int widthPixelsOfImage = image.Width;
            ushort[] pic = image.Image;
            int currentX;

            // ulX and ulY are unsigned, so -ulX and -ulY are never positive: picX1 and picY1 are
            // always 0 and only the right and bottom screen edges clip. A position past the screen
            // makes picY2 or picX2 negative, and nothing is drawn.
            int picY1 = Math.Max(-ulY, 0);
            int picY2 = Math.Min(Constants.SCREEN_PIXEL_V - ulY, image.Height);

            int picX1 = Math.Max(-ulX, 0);
            int picX2 = Math.Min (Constants.SCREEN_PIXEL_H - ulX,  widthPixelsOfImage);

            // Points at the image's top-left on screen; image column currentX goes to
            // backBuffP[currentX]. Math.Max with ushort.MinValue returns ulY unchanged.
            ushort* backBuffP = offBuffer + ulX + Math.Max(ushort.MinValue, ulY) * Constants.SCREEN_PIXEL_H;
            int picYsum = picY1 * widthPixelsOfImage;
            for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                for (currentX = picX1; currentX < picX2; currentX++) {
                    // Plain copy: every pixel, TRANSP_COLOR included, overwrites the buffer.
                    backBuffP [ currentX] = pic[currentX + picYsum];
                }
                backBuffP += Constants.SCREEN_PIXEL_H ;
                picYsum += widthPixelsOfImage;
            }
        }

        /**
         * Draws the GAPIimage in the back buffer. Num. pixels
         * @param image     The GAPIimage to be drawn
         * @param ulX       Upper left x position in pixels of the image
         * @param ulY       Upper left y position in pixels of the image
         */
        public static unsafe void drawPic(GAPIimage image, ushort ulX, ushort ulY, bool drawColorKeyd) {
            ushort pixel;
            int widthPixelsOfImage = image.Width;
            ushort[] pic = image.Image;
            int currentX;

            // Clipping matches the three-argument drawPic: unsigned positions leave only the right
            // and bottom edges to clip.
            int picY1 = Math.Max(-ulY, 0);
            int picY2 = Math.Min(Constants.SCREEN_PIXEL_V - ulY, image.Height);

            int picX1 = Math.Max(-ulX, 0);
            int picX2 = Math.Min(Constants.SCREEN_PIXEL_H - ulX,  widthPixelsOfImage);

            ushort* backBuffP = (offBuffer + ulX + Math.Max(ushort.MinValue, ulY) * Constants.SCREEN_PIXEL_H);
            int picYsum = picY1 * widthPixelsOfImage;
            
  
            // drawColorKeyd picks a straight copy or a copy that skips TRANSP_COLOR pixels. The
            // test sits outside the row loops, so it is made once per call.
            if (!drawColorKeyd) {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        backBuffP [ currentX] = pic[currentX + picYsum];
                    }
                    backBuffP +=  Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;
                }
            }
            else {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        pixel = pic[currentX + picYsum];
                        if (pixel != Constants.TRANSP_COLOR) {
                            backBuffP [ currentX] = pixel;
                        }
                    }
                    backBuffP +=  Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;
                }
            }
        }

        /// <summary>
        /// Like the keyed drawPic, but each drawn pixel becomes bf(current buffer pixel, image
        /// pixel). With drawColorKeyd, TRANSP_COLOR image pixels leave the buffer unchanged and bf
        /// is not called for them.
        /// </summary>
        public static unsafe void drawPic(GAPIimage image, ushort ulX, ushort ulY, bool drawColorKeyd, BlendFunction bf) {
            ushort pixel;
            int widthPixelsOfImage = image.Width;
            ushort[] pic = image.Image;
            int currentX;

            int picY1 = Math.Max(-ulY, 0);
            int picY2 = Math.Min(Constants.SCREEN_PIXEL_V - ulY, image.Height);

            int picX1 = Math.Max(-ulX, 0);
            int picX2 = Math.Min(Constants.SCREEN_PIXEL_H - ulX,  widthPixelsOfImage);

            ushort* backBuffP = (offBuffer + ulX + Math.Max(ushort.MinValue, ulY) * Constants.SCREEN_PIXEL_H);
            ushort* currPixel;
            int picYsum = picY1 * widthPixelsOfImage;

            if (!drawColorKeyd) {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        currPixel = backBuffP + currentX;
                        *currPixel = bf((*currPixel), pic[currentX + picYsum]);
                    }
                    backBuffP +=  Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;
                }
            }
            else {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        pixel = pic[currentX + picYsum];
                        if (pixel != Constants.TRANSP_COLOR) {
                            currPixel = backBuffP + currentX;
                            *currPixel = bf((*currPixel), pixel);
                        }
                    }
                    backBuffP +=  Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;

                }
            }
        }

        /// <summary>
        /// Takes signed positions and clips to paintArea on all four sides, skipping image pixels
        /// outside paintArea or outside the image. paintArea is used as given, not cut to the
        /// screen, so it must lie on screen. Example: paintArea left 10 and ulX = 4 give picX1 = 6,
        /// and backBuffP[6] is screen column 10.
        /// </summary>
        public static unsafe void drawPic(GAPIimage image, int ulX, int ulY, 
                bool drawColorKeyd, BlendFunction bf, System.Drawing.Rectangle paintArea) {
            ushort pixel;
            int widthPixelsOfImage = image.Width;
            ushort[] pic = image.Image;
            int currentX;

            int picY1 = Math.Max(paintArea.Top - ulY, 0);
            int picY2 = Math.Min(paintArea.Bottom - ulY, image.Height);

            int picX1 = Math.Max(paintArea.Left - ulX, 0);
            int picX2 = Math.Min(paintArea.Right - ulX, image.Width);

            // Starts on row max(paintArea.Top, ulY), the screen row of image row picY1.
            ushort* backBuffP = (offBuffer + ulX + Math.Max(paintArea.Top, ulY) * Constants.SCREEN_PIXEL_H);
            ushort* currPixel;
            int picYsum = picY1 * widthPixelsOfImage;

            if (!drawColorKeyd) {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        currPixel = backBuffP + currentX;
                        *currPixel = bf((*currPixel), pic[currentX + picYsum]);
                    }
                    backBuffP +=  Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;
                }
            }
            else {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        pixel = pic[currentX + picYsum];
                        if (pixel != Constants.TRANSP_COLOR) {
                            currPixel = backBuffP + currentX;
                            *currPixel = bf((*currPixel), pixel);
                        }
                    }
                    backBuffP +=  Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;

                }
            }
        }

        /// <summary>
        /// Same clipping as the bf overload, with overwrite or color-key instead of blending.
        /// paintArea is first cut to the screen. Rectangle is a struct, so Intersect changes only
        /// this copy and the caller's rectangle is untouched.
        /// </summary>
        public static unsafe void drawPic(GAPIimage image, int ulX, int ulY, bool drawColorKeyd,
                System.Drawing.Rectangle paintArea) {
            ushort pixel;
            int widthPixelsOfImage = image.Width;
            ushort[] pic = image.Image;
            paintArea.Intersect(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H,
                                                    Constants.SCREEN_PIXEL_V));
            // Intersecting disjoint rectangles leaves an empty one, and this returns before any
            // drawing.
            if (paintArea.Width <= 0 || paintArea.Height <= 0) return;

            int currentX;

            int picY1 = Math.Max(paintArea.Top    - ulY, 0);
            int picY2 = Math.Min(paintArea.Bottom - ulY, image.Height);

            int picX1 = Math.Max(paintArea.Left   - ulX, 0);
            int picX2 = Math.Min(paintArea.Right  - ulX, widthPixelsOfImage);

            ushort* backBuffP = (offBuffer + ulX + Math.Max(paintArea.Top, ulY) * Constants.SCREEN_PIXEL_H);
            int picYsum = picY1 * widthPixelsOfImage;

            if (!drawColorKeyd) {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        backBuffP [currentX] = pic[currentX + picYsum];
                    }
                    backBuffP += Constants.SCREEN_PIXEL_H;
                    picYsum   += widthPixelsOfImage;
                }
            }
            else {
                for (int deltaY = picY1; deltaY < picY2; deltaY++) {
                    for (currentX = picX1; currentX < picX2; currentX++) {
                        pixel = pic[currentX + picYsum];
                        if (pixel != Constants.TRANSP_COLOR) {
                            backBuffP [currentX] = pixel;
                        }
                    }
                    backBuffP += Constants.SCREEN_PIXEL_H;
                    picYsum += widthPixelsOfImage;
                }
            }

        }

        /// <summary>
        /// No screen clipping: draws the top-left min(image.Width, maxWidth) by min(image.Height,
        /// maxHeight) pixels of the image at ulX, ulY, so the caller must keep that area on screen.
        /// picYsum still advances by the full image width, so the crop narrows what is read from
        /// each row without shearing the rows.
        /// </summary>
        public static unsafe void drawPic(GAPIimage image, ushort ulX, ushort ulY, 
                ushort maxWidth, ushort maxHeight, bool drawColorKeyd, BlendFunction bf) {
            ushort pixel;

            int widthPixelsOfImage = image.Width;
            ushort[] pic = image.Image;
            int currentX;
            ushort* backBuffP = (offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H);
            int picYsum = 0;
            ushort* currPixel;

            ushort widthPixelsOfS = (ushort) Math.Min(image.Width, maxWidth);

            ushort heightPixelOfS = (ushort) Math.Min(image.Height, maxHeight);

            if (!drawColorKeyd) {
                for (int deltaY = 0; deltaY < heightPixelOfS; deltaY++) {
                    for (currentX = 0; currentX < widthPixelsOfS; currentX++) {
                        currPixel = (backBuffP + currentX);
                        *currPixel= bf((*currPixel), pic[currentX + picYsum]);
                    }
                    backBuffP += Constants.SCREEN_PIXEL_H ;
                    picYsum += widthPixelsOfImage;
                }
            }
            else {
                for (int deltaY = 0; deltaY < heightPixelOfS; deltaY++) {
                    for (currentX = 0; currentX < widthPixelsOfS; currentX++) {
                        pixel = pic[currentX + picYsum];
                        if (pixel != Constants.TRANSP_COLOR) {
                            currPixel = (backBuffP + currentX);
                            *currPixel = bf((*currPixel), pixel);
                        }
                    }
                    backBuffP += Constants.SCREEN_PIXEL_H ;
                    picYsum += widthPixelsOfImage;

                }
            }

        }


 
        /**
         * Draws the GAPIimage in the center of the back buffer.
         * @param image     the GAPIimage to be drawn centered
         */
        public static void drawPicCentered(GAPIimage pic) {
            // Centers by halving the leftover space: an image 40 pixels narrower than the screen
            // lands 20 pixels from the left, and an odd leftover rounds down.
            drawPic(pic, (ushort) ((Constants.SCREEN_PIXEL_H - pic.Width) / 2),
				    (ushort) ((Constants.SCREEN_PIXEL_V - pic.Height) / 2));
        }

        /**
         * Draws a frame of specified width and height at the specified point 
         * whose borders are of color col.
         * e.g. it would generate this kind of figure:
         *                     
                               +---------------+
                               |               |
                               |    5x7 frame  |
                               |               |
                               +---------------+
         * @param col   16bit color the frame is drawn with
         * @param ulX    upper left x coordinate of the frame in pixels
         * @param ulY    upper left y coordinate of the frame in pixels
         * @param width  width of the frame in pixels
         * @param height height of the frame in pixels
         */
        public static void drawRectangle(ushort color, System.Drawing.Rectangle rect){
            // Cuts the rectangle to the screen first, so the casts to ushort see non-negative
            // values. An off-screen rectangle becomes empty, and its zero width makes the inner
            // overload return.
            rect.Intersect(new System.Drawing.Rectangle(
                                    0, 0, Constants.SCREEN_PIXEL_H, 
                                    Constants.SCREEN_PIXEL_V));
            drawRectangle(color,(ushort)rect.X, (ushort)rect.Y,
                                (ushort)rect.Width, (ushort)rect.Height);
        }
        /// <summary>
        /// Draws a one-pixel outline. Width and height are trimmed to one short of the screen edge,
        /// and an origin off the screen or an outline trimmed to no width or height draws nothing.
        /// </summary>
        public static unsafe void drawRectangle(ushort col, ushort ulX, 
                ushort ulY, ushort width, ushort height) {

            if (ulX >= Constants.SCREEN_PIXEL_H || ulY >= Constants.SCREEN_PIXEL_V) return;

            // Trim example with screen width W: ulX = W - 10 and width = 20 give width = 9, so the
            // right edge lands at column W - 2. A width ending exactly at the edge, ulX + width =
            // W, is also cut by one.
            if (ulX + width >= Constants.SCREEN_PIXEL_H)
                width = (ushort) Math.Max(0, Constants.SCREEN_PIXEL_H - ulX - 1);

            if (ulY + height >= Constants.SCREEN_PIXEL_V)
                height = (ushort)Math.Max(0, Constants.SCREEN_PIXEL_V - ulY -1);

            // width and height are unsigned, so this catches only zero.
            if (width <= 0 || height <= 0) return;

            int i;
            ushort* currentPixel = offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H;
            // The top row starts at currentPixel and the bottom row height - 1 rows below; one
            // pass draws both.
            ushort* lowerLine = currentPixel + (height-1) * Constants.SCREEN_PIXEL_H;
            for (i = 0; i < width; i++) {
                currentPixel[i] = col;
                lowerLine[i] = col;
            }

            // lowerLine is reused for the right column, width - 1 pixels to the right. The columns
            // rewrite the four corners the rows already set, with the same color.
            lowerLine = currentPixel + (width) - 1;
            for (i = 0; i < height; i++) {
                int dupl = i * Constants.SCREEN_PIXEL_H;
                currentPixel[dupl] = col;
                lowerLine[dupl] = col;
            }
        }
        /// <summary>
        /// Outline blended with bf against clipRectangle cut to the screen. A side lying outside
        /// the clip is left out entirely, and a side inside it is cut to the clip's extent. Corner
        /// pixels belong to both a row and a column, so bf is applied to them twice.
        /// </summary>
        public static unsafe void drawRectangle(ushort col, BlendFunction bf, 
                int ulX, int ulY, int width, int height, 
                System.Drawing.Rectangle clipRectangle) {
            clipRectangle.Intersect(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H,
                                    Constants.SCREEN_PIXEL_V));

            // Returns at once when the outline lies wholly right of, below, left of or above the
            // clip.
            if (ulX >= clipRectangle.Right || ulY >= clipRectangle.Bottom
                    || ulX + width <= clipRectangle.Left || ulY + height <= clipRectangle.Top)
                        return;

            int i;
            ushort* currentPixel, lowerLine;
            int lineLength;
            // Horizontal edges start at the later of ulX and the clip's left edge and end at the
            // earlier of their own end and the clip's right edge. Example: clip 10 to 50, ulX = 4
            // and width = 20 start at column 10 with lineLength 14.
            if (ulX < clipRectangle.Left){
                currentPixel = offBuffer + ulY * Constants.SCREEN_PIXEL_H + clipRectangle.Left;
                lineLength = Math.Max(0, Math.Min(ulX + width, clipRectangle.Right) - clipRectangle.Left);
            }
            else {
                currentPixel = offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H;
                lineLength = Math.Min(width, clipRectangle.Right - ulX);
            }
            // Bottom-row pointer, height - 1 rows below the top row's start; it is used only when
            // the bottom row is inside the clip.
            lowerLine = currentPixel + (height-1) * Constants.SCREEN_PIXEL_H;
            if (ulY >= clipRectangle.Top) { //don't need to draw horizontal line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    currentPixel[i] = bf(currentPixel[i], col);
                }
            }
            if (ulY + height <= clipRectangle.Bottom) { //don't need to draw horizontal line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    lowerLine[i] = bf(lowerLine[i], col);
                }
            }

            // Vertical edges are cut the same way in y: with clip top 10, ulY = 4 and height = 20,
            // they start on row 10 and run 14 rows.
            if (ulY < clipRectangle.Top) { //start clipping line, since vertical line would stick out on top
                currentPixel = offBuffer + ulX + clipRectangle.Top * Constants.SCREEN_PIXEL_H;
                lineLength = Math.Max(0, Math.Min(ulY + height, clipRectangle.Bottom) - clipRectangle.Top);
            }
            else {
                currentPixel = offBuffer + ulX + ulY* Constants.SCREEN_PIXEL_H;
                lineLength = Math.Min(height, clipRectangle.Bottom - ulY);
            }
            // Right-column pointer, width - 1 columns right of the left column's start.
            lowerLine = currentPixel + (width) - 1;
            if (ulX >= clipRectangle.Left) { //don't need to draw vertical line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    *currentPixel = bf((*currentPixel), col);
                    currentPixel = (currentPixel + Constants.SCREEN_PIXEL_H);
                }
            }
            if (ulX + width <= clipRectangle.Right) { //don't need to draw vertical line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    *lowerLine = bf((*lowerLine), col);
                    lowerLine = (lowerLine + Constants.SCREEN_PIXEL_H);
                }
            }
        }


        /// <summary>
        /// Same clipping as the bf overload, but writes col directly, so the twice-visited corners
        /// get the same value.
        /// </summary>
        public static unsafe void drawRectangle(ushort col, int ulX, int ulY, int width, int height, System.Drawing.Rectangle clipRectangle) {
            clipRectangle.Intersect(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H,
                                    Constants.SCREEN_PIXEL_V));

            if (ulX >= clipRectangle.Right || ulY >= clipRectangle.Bottom
                    || ulX + width <= clipRectangle.Left || ulY + height <= clipRectangle.Top)
                        return;

            int i;
            ushort* currentPixel, lowerLine;
            int lineLength;
            //if vertical line is in the clipping area, start the horizontal line drawing here
            if (ulX < clipRectangle.Left){
                currentPixel = offBuffer + ulY * Constants.SCREEN_PIXEL_H + clipRectangle.Left;
                lineLength = Math.Max(0, Math.Min(ulX + width, clipRectangle.Right) - clipRectangle.Left);
            }
            else {
                currentPixel = offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H;
                lineLength = Math.Min(width, clipRectangle.Right - ulX);
            }
            lowerLine = currentPixel + (height-1) * Constants.SCREEN_PIXEL_H;
            if (ulY >= clipRectangle.Top) { //don't need to draw horizontal line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    currentPixel[i] = col;
                }
            }
            if (ulY + height <= clipRectangle.Bottom) { //don't need to draw horizontal line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    lowerLine[i] = col;
                }
            }

            //if horizontal line is in the clipping area, start the vertical line drawing here
            if (ulY < clipRectangle.Top) { //start clipping line, since vertical line would stick out on top
                currentPixel = offBuffer + ulX + clipRectangle.Top * Constants.SCREEN_PIXEL_H;
                lineLength = Math.Max(0, Math.Min(ulY + height, clipRectangle.Bottom) - clipRectangle.Top);
            }
            else {
                currentPixel = offBuffer + ulX + ulY* Constants.SCREEN_PIXEL_H;
                lineLength = Math.Min(height, clipRectangle.Bottom - ulY);
            }
            lowerLine = currentPixel + (width) - 1;
            if (ulX >= clipRectangle.Left) { //don't need to draw vertical line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    *currentPixel = col;
                    currentPixel = (currentPixel + Constants.SCREEN_PIXEL_H);
                }
            }
            if (ulX + width <= clipRectangle.Right) { //don't need to draw vertical line if part would be clipped
                for (i = 0; i < lineLength; i++) {
                    *lowerLine = col;
                    lowerLine = (lowerLine + Constants.SCREEN_PIXEL_H);
                }
            }
        }

        /**
         * Fills a rectange on the screen of given dimensions with given color. Partial occlusion
         * is allowed, e.g. rectangle not completely on screen.
         * @param color         16bit rep of color
         * @param bf            the BlendFunction that should be used for blending
         * @param ulX           upper left x coordinate of rectangle
         * @param ulY           upper left y coordinate of rectangle
         * @param width         width of the rectangle in pixels
         * @param height        height of the rectangle in pixels
         */
        public static unsafe void fillRectangle(ushort col, BlendFunction bf, 
                            ushort ulX, ushort ulY, ushort width, ushort height) {
            ushort* currentPixel;
            int x;
            // Unsigned positions make cuttofY and cuttofX always 0, so only the right and bottom
            // screen edges clip. Unlike the plain fillRectangle, this fill can reach the last row
            // and column. Each covered pixel becomes bf(current pixel, col).
            int cuttofY = Math.Max(-ulY, 0);
            int cuttofenY = Math.Min(Constants.SCREEN_PIXEL_V - ulY, height);

            int cuttofX = Math.Max(-ulX, 0);
            int cuttofenX = Math.Min(Constants.SCREEN_PIXEL_H - ulX, width);

            ushort* backBuffP = (offBuffer + ulX + Math.Max(ulY, ushort.MinValue) * Constants.SCREEN_PIXEL_H);

            for (int deltaY = cuttofY; deltaY < cuttofenY; deltaY++) {
                for (x = cuttofX ; x < cuttofenX ; x++) {
                    currentPixel = backBuffP + x;
                    *currentPixel = bf (*currentPixel, col);
                }
                backBuffP += Constants.SCREEN_PIXEL_H ;
            }
        }
        /// <summary>
        /// Passes the rectangle's fields straight to the ushort overload, with no screen
        /// intersection.
        /// </summary>
        public static void fillRectangle(ushort col, BlendFunction bf, System.Drawing.Rectangle ra) {
            fillRectangle(col, bf, (ushort)ra.X, (ushort)ra.Y, (ushort)ra.Width, (ushort)ra.Height);
        }
        /// <summary>
        /// Passes the fields straight to the plain overload, which trims at the right and bottom
        /// edges.
        /// </summary>
        public static void fillRectangle(ushort color, System.Drawing.Rectangle ra) {
            fillRectangle(color, (ushort)ra.X, (ushort)ra.Y, (ushort)ra.Width,(ushort)ra.Height);
        }
        /// <summary>
        /// Overwrites with col. Trim example with screen height V: ulY = V - 5 and height = 10 give
        /// height = 4, leaving the last row unfilled. An origin at or past the edge trims to 0 and
        /// returns.
        /// </summary>
        public static unsafe void fillRectangle(ushort col, ushort ulX, ushort ulY, ushort width, ushort height) {
            if (ulX + width >= Constants.SCREEN_PIXEL_H)
                width = (ushort) Math.Max(0, Constants.SCREEN_PIXEL_H - ulX - 1);
            if (ulY + height >= Constants.SCREEN_PIXEL_V)
                height = (ushort) Math.Max(0, Constants.SCREEN_PIXEL_V - ulY - 1);

            if (width <= 0 || height <= 0) return;

            int x;
            ushort* backBuffP = offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H ;
            for (int ily = 0; ily < height ; ily++) {
                for (x = 0; x < width; x++) {
                    *(backBuffP + x) = col;
                }
                backBuffP += Constants.SCREEN_PIXEL_H;
            }

        }

        /// <summary>
        /// Blends col and the buffer 50/50: both are halved and masked with COLOR_SemiTransAdd before
        /// adding, so no channel can carry into the next.
        /// </summary>
        public static unsafe void fillRectangleTransAdd(ushort col, ushort ulX, ushort ulY, ushort width, ushort height) {
            if (ulX + width >= Constants.SCREEN_PIXEL_H)
                width = (ushort)Math.Max(0, Constants.SCREEN_PIXEL_H - ulX - 1);
            if (ulY + height >= Constants.SCREEN_PIXEL_V)
                height = (ushort)Math.Max(0, Constants.SCREEN_PIXEL_V - ulY - 1);

            if (width <= 0 || height <= 0) return;

            // Because of operator precedence, the shift binds before the mask: the result is
            // COLOR_SemiTransAdd & (col >> 1).
            ushort tempColor = (ushort)(Constants.COLOR_SemiTransAdd & col >> 1);
            int x;
            ushort* backBuffP = offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H;
            ushort* currentPixel;
            // tempColor is computed once outside the loops, and each pixel becomes tempColor plus
            // its own halved, masked value. A fill with 0 therefore only halves the buffer.
            for (int ily = 0; ily < height; ily++) {
                for (x = 0; x < width; x++) {
                    currentPixel = backBuffP + x;
                    *currentPixel = (ushort)(tempColor + (Constants.COLOR_SemiTransAdd & *currentPixel >> 1));
                }
                backBuffP += Constants.SCREEN_PIXEL_H;
            }

        }

        public static void fillRectangleTransAdd(ushort color, System.Drawing.Rectangle r) {
            fillRectangleTransAdd(color, (ushort)r.X, (ushort)r.Y, (ushort)r.Width, (ushort)r.Height);
        }
        /**
         * Draws a line from start to end.
         * @param ulX      start x
         * @param ulY      start y
         * @param width   the length in x direction
         * @param heigth  the length in y direction
         */
        public static unsafe void drawLine(ushort col, ushort ulX, ushort ulY, int width, int height) {
            // Integer line stepping: the longer axis advances every pixel, and accError gains the
            // shorter length each step. Each time accError reaches the longer length, the line
            // moves one unit along the shorter axis. Both ends are drawn, so longer length + 1
            // pixels are written.
            int accError = 0;
            int xAdder;
            // A negative length flips direction: x then steps by -1, and y by minus one row.
            if (width < 0) {
                width = -width;
                xAdder = -1;
            }
            else xAdder = 1;

            int yAdder;
            if (height < 0) {
                height = -height;
                yAdder = -fb_width;

            }
            else yAdder = fb_width;
            
            // Linear index into offBuffer. There is no clipping, so the whole line, ends included,
            // must be on screen.
            int currentPixel = ulX + ulY * fb_width;
            // Ties go to the y-major branch. Example, width 4 and height 2: pixels (0,0), (1,0),
            // (2,1), (3,1), (4,2) relative to the start.
            if (width > height) {
                for (int i = 0; i < width + 1; i++) {
                    offBuffer[currentPixel] = col;
                    accError += height;
                    currentPixel += xAdder;

                    if (accError >= width) {
                        accError -= width;
                        currentPixel += yAdder;
                    }
                }
            }
            else {
                for (int i = 0; i < height + 1; i++) {
                    offBuffer[currentPixel] = col;
                    accError += width;

                    currentPixel += yAdder;
                    if (accError >= height) {
                        accError -= height;
                        currentPixel += xAdder;
                    }
                }
            }
        }


        #endregion Drawing Operations
        
        #region Font Stuff

        /// <summary>
        /// These font wrappers hand the offscreen pointer to GAPIFont. The Rectangle overloads
        /// first cut the paint area to the screen, while this one passes maxWidth and maxHeight
        /// unchanged.
        /// </summary>
        public static unsafe void drawString(String text, GAPIFont font, ushort color, BlendFunction bf, ushort xPos, ushort yPos, ushort maxWidth, ushort maxHeight){
            font.drawString(text, color, bf, xPos, yPos, maxWidth, maxHeight, offBuffer);
        }
        public static unsafe void drawString(String text, GAPIFont font, ushort color, BlendFunction bf, int xPos, int yPos, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, 
                Constants.SCREEN_PIXEL_H,
                Constants.SCREEN_PIXEL_V));
            font.drawString(text, color, bf, xPos, yPos, paintRectangle, offBuffer);
        }
        /// <summary>
        /// Draws the text four times with color 0xFFFF. Three passes with BlendFunctions.darker go
        /// one pixel up-right, down-left and down; then a pass with BlendFunctions.invert goes at
        /// xPos, yPos. The main pass is blended over the three offset passes, so the order matters.
        /// </summary>
        public static unsafe void drawStringReliefed(String text, GAPIFont font, int xPos, int yPos, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, 
                Constants.SCREEN_PIXEL_H,
                Constants.SCREEN_PIXEL_V));
            font.drawString(text, 0xFFFF, BlendFunctions.darker, xPos + 1, yPos - 1, paintRectangle, offBuffer);
            font.drawString(text, 0xFFFF, BlendFunctions.darker, xPos - 1, yPos + 1, paintRectangle, offBuffer);
            font.drawString(text, 0xFFFF, BlendFunctions.darker, xPos,     yPos + 1, paintRectangle, offBuffer);
            font.drawString(text, 0xFFFF, BlendFunctions.invert, xPos,     yPos,     paintRectangle, offBuffer);
        }

        /// <summary>
        /// GAPIFont centers the text within the paint area after it is cut to the screen.
        /// </summary>
        public static unsafe void drawStringCentered(String text, GAPIFont font, ushort color, BlendFunction bf, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, 
                Constants.SCREEN_PIXEL_H,
                Constants.SCREEN_PIXEL_V));
            font.drawStringCentered(text, color, bf, paintRectangle, offBuffer);

        }

        /// <summary>
        /// Passes ulY to GAPIFont.drawStringCentered together with the cut paint area.
        /// </summary>
        public static unsafe void drawStringCentered(String text, GAPIFont font, ushort color, BlendFunction bf, int ulY, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, 
                Constants.SCREEN_PIXEL_H,
                Constants.SCREEN_PIXEL_V));

            font.drawStringCentered(text, color, bf, ulY, paintRectangle, offBuffer);
        }
        /// <summary>
        /// The GAPIcolor overloads unwrap color.Color and otherwise match the ushort ones.
        /// </summary>
        public static unsafe void drawStringCentered(String text, GAPIFont font, GAPIcolor color, BlendFunction bf, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H,
                                                                    Constants.SCREEN_PIXEL_V));

            font.drawStringCentered(text, color.Color, bf, paintRectangle, offBuffer);
        }

        public static unsafe void drawStringCentered(String text, GAPIFont font, GAPIcolor color, BlendFunction bf, int ulY, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H,
                                                                    Constants.SCREEN_PIXEL_V));

            font.drawStringCentered(text, color.Color, bf, ulY, paintRectangle, offBuffer);
        }

        /// <summary>
        /// Hands the whole array to GAPIFont.drawStrings with the cut paint area; placing the lines
        /// is left to the font.
        /// </summary>
        public static unsafe void drawStrings(String[] strings, GAPIFont font, ushort color, BlendFunction bf, int xPos, int yPos, System.Drawing.Rectangle paintRectangle) {
            paintRectangle.Intersect(new System.Drawing.Rectangle(0, 0, 
                                            Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));

            font.drawStrings(strings, color, bf, xPos, yPos, paintRectangle, offBuffer);
        }

        #endregion
        
        #region Special for Hyp/InSt

        /// <summary>
        /// Darkens one tile-sized area in place. The one-pixel border is shifted right by two and
        /// masked with COLOR_EdgeUnseenTransAdd; the inside is shifted right by one and masked with
        /// COLOR_SemiTransAdd. Either way the buffer content stays visible in darkened form.
        /// </summary>
        public static unsafe void drawUnseenTile(int ulX, int ulY) {
            ushort i, k;
            ushort* currentPixel, suppCurrentPixel;
            short width = Constants.TILE_PIXELS_H;
            short height = Constants.TILE_PIXELS_V;
            // Left or top overhang shrinks the tile and moves it to the edge: ulX = -5 draws
            // TILE_PIXELS_H - 5 columns from column 0. On the right the tile is cut to end at the
            // screen edge; the bottom limit is the literal 240.
            if (ulX < 0) {
                width += (short)(ulX);
                ulX = 0;
            }
            else if (ulX + width >= Constants.SCREEN_PIXEL_H) {
                width = (short)(Constants.SCREEN_PIXEL_H - ulX);
            }
            if (ulY < 0) {
                height += (short)(ulY);
                ulY = 0;
            }
            else if (ulY + height >= 240) {
                height = (short)(240 - ulY);
            }

            if (height <= 0 || width <= 0) return;

            ushort* backBuffP = offBuffer + ulX + ulY * Constants.SCREEN_PIXEL_H ;
            // Offset from the top row to the bottom row of the clipped tile.
            int padder = (height-1) * Constants.SCREEN_PIXEL_H;
            //fake an edge
            for (i = 0; i < width; i ++) {
                currentPixel = backBuffP + i;
                *currentPixel = (ushort)(Constants.COLOR_EdgeUnseenTransAdd & *currentPixel >> 2);
                suppCurrentPixel = (backBuffP + i + padder);
                *suppCurrentPixel = (ushort)(Constants.COLOR_EdgeUnseenTransAdd & *suppCurrentPixel >> 2);
            }
            // Middle rows: the first and last pixels get the border darkening, and the pixels
            // between get the half blend.
            for (k = 1; k < height-1; k++) {
                currentPixel = (backBuffP + k * Constants.SCREEN_PIXEL_H );
                suppCurrentPixel = currentPixel;
                *currentPixel = (ushort)(Constants.COLOR_EdgeUnseenTransAdd & *currentPixel >> 2);
                currentPixel = currentPixel + width -1;
                *currentPixel  = (ushort)(Constants.COLOR_EdgeUnseenTransAdd & *currentPixel >> 2);

                for (i = 1; i < (width-1); i++) {
                    currentPixel = suppCurrentPixel + i;
                    *currentPixel = (ushort)(Constants.COLOR_SemiTransAdd & *currentPixel >> 1);

                }

            }
        }

        /// <summary>
        /// Blends the glow image with the buffer at half weight each, skipping transparent pixels.
        /// The Y clipping uses the literal 240.
        /// </summary>
        public static unsafe void drawGlow(GAPIimage glowImage, int ulX, int ulY) {
            int heightPixelsOfImage = glowImage.Height; 
            int widthPixelsOfS = glowImage.Width;

            int x, currentY, cuttofXStart, cuttofXEnd;

            ushort[] s = glowImage.Image;

            // Same clipping scheme as drawMask: rows and columns off the top or left are skipped
            // through currentY and cuttofXStart, and when ulY is negative the row pointer starts
            // on row 0.
            currentY = Math.Max(-ulY, 0);
            int cutOffYEnd = Math.Min(240 - ulY, heightPixelsOfImage);

            cuttofXStart = Math.Max(-ulX, 0);
            cuttofXEnd =  Math.Min(Constants.SCREEN_PIXEL_H - ulX, widthPixelsOfS);

            ushort* currentPixel = offBuffer + ulX + (ushort)Math.Max(ulY * Constants.SCREEN_PIXEL_H, 0);
            int deltaYsum = currentY * widthPixelsOfS;
            ushort currentPixel2;
            for (int deltaY = currentY; deltaY < cutOffYEnd; deltaY++) {
                for (x = cuttofXStart; x < cuttofXEnd ; x++) {
                    currentPixel2 = (s[x+deltaYsum]);
                    if (currentPixel2 != Constants.TRANSP_COLOR)
                        *(currentPixel + x) = (ushort)((((*(currentPixel + x) >> 1) & Constants.COLOR_SemiTransAdd) + ((currentPixel2 >> 1) & Constants.COLOR_SemiTransAdd)));
                }
                currentPixel = currentPixel + Constants.SCREEN_PIXEL_H ;
                deltaYsum += widthPixelsOfS;
            }
        }

        /// <summary>
        /// Lowers three bit fields of every offscreen pixel by level. A field already below its
        /// step is cleared instead, so no subtraction borrows from a higher field. Shifts bind
        /// before &amp;, so the tests read pixel &amp; 0xF800, pixel &amp; 0x7C0 and pixel &amp;
        /// 0x1F.
        /// </summary>
        public static unsafe void darkenScreen(byte level) {
            ushort* currentPixel;
            ushort redStep = (ushort) (2048 * level);
            ushort greenStep = (ushort) (64 * level);
            ushort blueStep =  level;
            for (int i = 0; i < (Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V); i++) {
                currentPixel = offBuffer + i;
                // Example, level 2: redStep = 4096. A pixel 0xF800 passes the test and becomes
                // 0xE800, while 0x0800 fails it and has bits 11 to 15 cleared by & 0x7FF, giving
                // 0.
                if((*currentPixel & 0xF8 << 8) >= redStep)
                    *currentPixel = (ushort)(*currentPixel - redStep);
                else
                    *currentPixel = (ushort)(*currentPixel & 0x7FF);
                // Each else branch clears a field with its own mask: 0xF81F clears bits 5 to 10,
                // and 0xFFC0 clears bits 0 to 5.
                if ((*currentPixel & 0x1F << 6) >= greenStep)
                    *currentPixel = (ushort)(*currentPixel - greenStep);
                else
                    *currentPixel = (ushort)(*currentPixel & 0xF81F);
                if ((*currentPixel & 0x1F) >= blueStep)
                    *currentPixel = (ushort)(*currentPixel - blueStep);
                else
                    *currentPixel = (ushort)(*currentPixel & 0xFFC0);
            }
        }

        #endregion
    
        #region GrabFrame & Helpers

        /// <summary>
        /// Returns a copy of the whole display as a new array. Drawing is ended before the copy, as
        /// crossFade also does.
        /// </summary>
        public static unsafe ushort[] grabFrame() {
            ushort[] image = new ushort[Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V];

            lock (typeof(GAPIwrap)) {
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                GXEndDraw();
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    image[i] = framebuffer[i];
                }
            }
            return image;
        }

        /// <summary>
        /// Copies a rectangle of the display, with width and height cut back so the copy stays on
        /// screen. The returned image has the cut width and height.
        /// </summary>
        public static unsafe GAPIimage grabFrame(System.Drawing.Rectangle rect)
        {
            // Width and height are cut only at the right and bottom screen edges: rect.X = W - 10
            // with width 30 copies 10 columns. rect.X and rect.Y are used as given.
            int width = Math.Min(Constants.SCREEN_PIXEL_H - rect.X, rect.Width);
            int height = Math.Min(Constants.SCREEN_PIXEL_V - rect.Y, rect.Height);

            ushort[] image = new ushort[width * height];

            int x, written;
            ushort* currentPixel;

            lock (typeof(GAPIwrap)) {
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                GXEndDraw();
                written = 0;
                // Start of the first copied row. image is filled row by row with no padding, so
                // its stride is the cut width.
                currentPixel = (framebuffer + (rect.Y * Constants.SCREEN_PIXEL_H + rect.X));
                for (int y = 0; y < height; y++) {
                    for (x = 0; x < width; x++) {
                        image[written++] = currentPixel[x];
                    }
                    currentPixel = (currentPixel + Constants.SCREEN_PIXEL_H);
                }
            }

            return new GAPIimage(width, height, image);
        }

        /// <summary>
        /// Grabs the whole display and writes it to the first free screenshotN.bmp, counting from
        /// 1. With screenshot1.bmp and screenshot2.bmp present, it writes screenshot3.bmp.
        /// </summary>
        public static void screenShot() {
            GAPIimage screen = grabFrame(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
            String file = "screenshot1.bmp";
            int screenCounter = 1;
            while (System.IO.File.Exists(file)) {
                screenCounter++;
                file = "screenshot" + screenCounter + ".bmp";
            }
            screen.export(file);
        }

        /// <summary>
        /// Shows every offscreen pixel shifted left by one bit for 50 ms, then the plain offscreen
        /// frame. Both are written within one GXBeginDraw/GXEndDraw pair, and the class lock is
        /// held through the sleep. The offscreen buffer itself is not changed.
        /// </summary>
        public static unsafe void shockPsych() {
            lock (typeof(GAPIwrap)) {
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                // Unrolled by eight: seven explicit i++ plus the loop's own, so each pass writes
                // eight pixels and the pixel count has to be a multiple of eight.
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    // The shift moves bits across field boundaries, and the ushort cast drops the
                    // old bit 15.
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                    i++;
                    framebuffer[i] = (ushort)(offBuffer[i] << 1);
                }
                System.Threading.Thread.Sleep(50);
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                    i++;
                    framebuffer[i] = offBuffer[i];
                }
                GXEndDraw();
            }
        }

        /// <summary>
        /// Copies the whole offscreen buffer to the display.
        /// </summary>
        public static unsafe void drawingDone() {
            // Holding the class lock keeps this copy from interleaving with the grab, flash and
            // fade calls on the same display pointer.
            lock (typeof(GAPIwrap)) {
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    framebuffer[i] = offBuffer[i];
                }
                GXEndDraw();
            }
        }

        /// <summary>
        /// Copies the part of the offscreen buffer inside rect, cut to the screen, to the display.
        /// </summary>
        public static unsafe void drawingDone(System.Drawing.Rectangle rect) {
            // Cut to the screen so the row and column loops stay inside both buffers; an empty
            // result copies nothing.
            rect.Intersect(new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
            lock (typeof(GAPIwrap)) {
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                for (int y = rect.Top; y < rect.Bottom; y++) {
                    for (int x = rect.Left; x < rect.Right; x++) {
                        framebuffer[y * Constants.SCREEN_PIXEL_H + x] = offBuffer[y * Constants.SCREEN_PIXEL_H + x];
                    }
                }
                GXEndDraw();
            }
        }

        /// <summary>
        /// Fades the display to black in the fast three steps of crossFade.
        /// </summary>
        public static void fastFadeToBlack() {
            crossFade(new ushort[Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V], true);
        }

        /// <summary>
        /// Fades the display to black in the slow five steps of crossFade.
        /// </summary>
        public static void fadeToBlack() {
            crossFade(new ushort[Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V], false);
        }

        /// <summary>
        /// Fills the display white for 50 ms and then copies the offscreen buffer in, all inside
        /// one GXBeginDraw/GXEndDraw pair and under the class lock.
        /// </summary>
        public static unsafe void whiteFlash() {
            lock (typeof(GAPIwrap)) {
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    framebuffer[i] = (ushort)0xffff;
                }
                System.Threading.Thread.Sleep(50);
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    framebuffer[i] = offBuffer[i];
                }
                GXEndDraw();
            }
        }
        /// <summary>
        /// Snapshots the current display and fades from it to end. The two-array overload is called
        /// while this lock is still held; it takes the same lock per step, which works because a C#
        /// lock can be re-entered by the thread that owns it.
        /// </summary>
        public static unsafe void crossFade(ushort[] end, bool fast) {
            ushort[] start;
            lock (typeof(GAPIwrap)) {
                start = new ushort[Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V];
                // GXEndDraw is called before the copy, so the pointer from GXBeginDraw is read
                // after drawing has ended.
                framebuffer = (ushort*)GXBeginDraw().ToPointer();
                GXEndDraw();
                for (int i = 0; i < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i++) {
                    start[i] = framebuffer[i];
                }
                crossFade(start, end, fast);
            }
        }
        /// <summary>
        /// Shows steps blended frames, each built in full before it is copied to the display under
        /// the lock. There is no delay between steps beyond the work itself. end must hold at least
        /// one value per screen pixel.
        /// </summary>
        public static unsafe void crossFade(ushort[] start,ushort[] end, bool fast) {
            ushort[] image = new ushort[Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V];
            ushort pixel1, pixel2;
            int i, j;
            int steps = 5;
            if (fast)
                steps = 3;
            for (int k = 0; k < steps; k++) {
                if (!fast) {
                    for (j = 0; j < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; j++) {
                        pixel1 = start[j];
                        pixel2 = end[j];
                        // Slow mode: at step k, start is halved k + 1 times and end is halved
                        // steps - k - 1 times. Step 0 gives start/2 + end/16 and step 4 gives
                        // start/32 + end, so for fadeToBlack the last frame is start/32.
                        for (i = 0; i < k + 1; i++)
                            pixel1 = (ushort)(Constants.COLOR_SemiTransAdd & pixel1 >> 1);
                        for (i = 0; i < (steps - k - 1); i++)
                            pixel2 = (ushort)(Constants.COLOR_SemiTransAdd & pixel2 >> 1);
                        image[j] = (ushort)(pixel1 + pixel2);
                    }
                }
                else {
                    // Fast mode shifts by two and masks with COLOR_EdgeUnseenTransAdd per step, so
                    // each pass quarters the channel values; with 3 steps, step 0 gives start/4 +
                    // end/16.
                    for (j = 0; j < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; j++) {
                        pixel1 = start[j];
                        pixel2 = end[j];
                        // At the last fast step, k = 2, start is quartered three times, to
                        // start/64, and end is added unshifted.
                        for (i = 0; i < k + 1; i++)
                            pixel1 = (ushort)(Constants.COLOR_EdgeUnseenTransAdd & pixel1 >> 2);
                        for (i = 0; i < (steps - k - 1); i++)
                            pixel2 = (ushort)(Constants.COLOR_EdgeUnseenTransAdd & pixel2 >> 2);
                        image[j] = (ushort)(pixel1 + pixel2);
                    }
                }
                // Each frame is published in its own GXBeginDraw/GXEndDraw pair under the class
                // lock.
                lock (typeof(GAPIwrap)) {
                    framebuffer = (ushort*)GXBeginDraw().ToPointer();
                    for (int i1 = 0; i1 < Constants.SCREEN_PIXEL_H * Constants.SCREEN_PIXEL_V; i1++) {
                        framebuffer[i1] = image[i1];
                    }
                    GXEndDraw();
                }
            }
        }
        #endregion
    }
}
