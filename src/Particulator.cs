/*
 * Turns each visible pixel of an image, or of text drawn into an image, into a particle with an
 * FPint position and velocity, for an exploding effect. A constructor picks one of three setup
 * methods by ParticleEffectType. Each one counts the pixels that are neither 0 nor TRANSP_COLOR,
 * sizes the parallel arrays to that count and fills them row by row. update moves every particle
 * one step and can fade colours toward black or white. drawYourself then writes each particle's
 * colour into a screen buffer, skipping any outside the clip rectangle.
 */
using System;
using System.Drawing;

namespace PoRoBa
{
    public class Particulator
    {
        /// <summary>
        /// blit-clip-rect
        /// </summary>
        protected Rectangle clipRectangle;
        /// <summary>
        /// Parallel arrays: index i in pixels, posX, posY, deltaX and deltaY all describe the same
        /// particle.
        /// </summary>
        protected UInt16[] pixels;
        protected FPint[] posX;
        protected FPint[] posY;
        protected FPint[] deltaX;
        protected FPint[] deltaY;
        /// <summary>
        /// The centre is set by the linear and round setups only; the random setup does not use it.
        /// </summary>
        protected FPint centerX;
        protected FPint centerY;
        /// <summary>
        /// The setters of BlendsOut and WhitensOut keep these two flags from both being true.
        /// </summary>
        protected bool blackensOut;
        protected bool whitensOut;

        protected FPint accelerationX;
        protected FPint accelerationY;
        protected FPint gravity;
        protected FPint wind;

        public Rectangle ClipRectangle
        {
            get { return clipRectangle; }
            set { clipRectangle = value; }
        }
        public FPint HorizontalAcceleration
        {
            get { return accelerationX; }
            set { accelerationX = value; }
        }
        public FPint VerticalAcceleration
        {
            get { return accelerationY; }
            set { accelerationY = value; }
        }
        public FPint Gravity
        {
            get { return gravity; }
            set { gravity = value; }
        }
        public FPint Wind
        {
            get { return wind; }
            set { wind = value; }
        }
        public bool BlackensOut
        {
            get { return blackensOut; }
            set
            {
                if(value)
                {
                    whitensOut = false;
                }
                blackensOut = value;
            }
        }
        public bool WhitensOut
        {
            get { return whitensOut; }
            set
            {
                if (value)
                {
                    blackensOut = false;
                }
                whitensOut = value;
            }
        }

        public Particulator(GAPIimage toExplode, int xCoordPixel, int yCoordPixel,
                            ParticleEffectType type, FPint velocity)
        {
            // By default particles may be drawn anywhere on the full screen.
            clipRectangle = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

            if (type == ParticleEffectType.linear)
                createLinear(toExplode, xCoordPixel, yCoordPixel, velocity);
            else if (type == ParticleEffectType.round)
                createRound(toExplode, xCoordPixel, yCoordPixel, velocity);
            else if (type == ParticleEffectType.random)
                createRandom(toExplode, xCoordPixel, yCoordPixel, velocity);
        }

        /// <summary>
        /// The text is drawn in solid white at (0,0) into a fresh image that is always 240 pixels
        /// wide and as tall as the measured string; that image is then exploded at (xCoord,
        /// yCoord).
        /// </summary>
        public Particulator(GAPIFont font, string toExplode, int xCoord, int yCoord,
                            ParticleEffectType type, FPint velocity)
        {
            Size bounds=font.measureString(toExplode);
            ushort[] daTilePic=new ushort[240*bounds.Height];
            GAPIimage textImg=new GAPIimage(240, bounds.Height, daTilePic);
            font.drawString(toExplode, GAPIcolor.White.Color, BlendFunctions.solid, 0, 0, textImg);

            if (type == ParticleEffectType.linear)
                createLinear(textImg, xCoord, yCoord, velocity);
            else if (type == ParticleEffectType.round)
                createRound(textImg, xCoord, yCoord, velocity);
            else if (type == ParticleEffectType.random)
                createRandom(textImg, xCoord, yCoord, velocity);
        }

        /// <summary>
        /// Horizontal speed grows with the pixel's distance from the centre column, scaled by
        /// velocity/20, and vertical speed is twice that factor times the row's distance from the
        /// centre row. Example: velocity 2 gives step2 0.1; a pixel 10 columns right of centre gets
        /// deltaX 1, and a row 5 below centre gets deltaY 5*0.1*2 = 1.
        /// </summary>
        private void createLinear(GAPIimage toExplode, int xCoordPixel, int yCoordPixel,
                                 FPint velocity)
        {
            UInt16[] daImg = toExplode.Image;
            int maxLen = daImg.Length;

            int originX = xCoordPixel;
            int originY = yCoordPixel;

            centerX = (FPint)(xCoordPixel+(toExplode.Width>>1));
            centerY = (FPint)(yCoordPixel+(toExplode.Height>>1));

            //numPixels bestimmen
            int numPixels = 0;
            // This counting pass must use the same test as the filling pass below, or the arrays
            // would not match the number of particles written.
            for (int i = 0; i < maxLen; i++)
            {
                if (daImg[i] != 0 && daImg[i]!=Constants.TRANSP_COLOR)
                    numPixels++;
            }

            //alles erst mal "aufbereiten"...
            pixels = new UInt16[numPixels];
            posX = new FPint[numPixels];
            posY = new FPint[numPixels];
            deltaX = new FPint[numPixels];
            deltaY = new FPint[numPixels];

            // numPixels now serves as a flat index into the image; starting at -1 lets the
            // increment at the top of the loop give 0 first. It walks the image in row-major
            // order, index y*Width + x.
            numPixels = -1;
            int count = 0;
            FPint tmp, tmpA, tmpB;
            FPint step2 = velocity / (FPint)20;

            for (int y = 0; y < toExplode.Height; y++)
            {
                tmpA = (FPint)(originY + y);
                // Every pixel in a row shares the same vertical speed, so it is computed once per
                // row.
                tmpB = (tmpA - centerY) * step2 * ((FPint)2);
                for (int x = 0; x < toExplode.Width; x++)
                {
                    numPixels++;
                    if (daImg[numPixels] == 0 || daImg[numPixels]==Constants.TRANSP_COLOR)
                        continue;

                    pixels[count] = daImg[numPixels];
                    posX[count] = (FPint)(originX + x);
                    posY[count] = tmpA;

                    tmp = posX[count] - centerX;
                    deltaX[count] = tmp * step2;

                    deltaY[count] = tmpB;

                    count++;
                }
            }
            // Acceleration factors of 1 leave the speed unchanged in update; gravity 1.5 is added
            // to deltaY on every step.
            accelerationX = (FPint)1;
            accelerationY = (FPint)1;
            gravity = (FPint)1.5f;
            wind = (FPint)0;
        }

        /// <summary>
        /// Each velocity component gets a random sign and a random size in tenths. Example:
        /// velocity 0.5 gives velo 5, and Next(1, 5) returns 1 to 4, so each component is ±0.1 to
        /// ±0.4.
        /// </summary>
        private void createRandom(GAPIimage toExplode, int xCoordPixel, int yCoordPixel,
                                 FPint velocity)
        {
            UInt16[] daImg = toExplode.Image;
            int maxLen = daImg.Length;

            //numPixels bestimmen
            int numPixels = 0;
            for (int i = 0; i < maxLen; i++)
            {
                if (daImg[i] != 0 && daImg[i] != Constants.TRANSP_COLOR)
                    numPixels++;
            }

            pixels = new UInt16[numPixels];
            posX = new FPint[numPixels];
            posY = new FPint[numPixels];
            deltaX = new FPint[numPixels];
            deltaY = new FPint[numPixels];

            numPixels = -1;
            // velo is the velocity in tenths, made positive and at least 1; Random.Next treats it
            // as an exclusive upper bound, and Next(1, 1) returns 1.
            int velo = (int)(velocity*(FPint)10);
            if (velo < 0)
                velo = -velo;
            if (velo < 1)
                velo = 1;
            int count = 0;
            FPint bigTen = (FPint)10;
            FPint tmpY;

            for (int y = 0; y < toExplode.Height; y++)
            {
                tmpY = (FPint)(yCoordPixel + y);
                for (int x = 0; x < toExplode.Width; x++)
                {
                    numPixels++;
                    if (daImg[numPixels] == 0 || daImg[numPixels] == Constants.TRANSP_COLOR)
                        continue;

                    pixels[count] = daImg[numPixels];
                    posX[count] = (FPint)(xCoordPixel + x);
                    posY[count] = tmpY;
                    if (Constants.randomizer.Next(0, 2) == 1)
                        deltaX[count] = (FPint)Constants.randomizer.Next(1, velo) / bigTen;
                    else
                        deltaX[count] = (FPint)(-Constants.randomizer.Next(1, velo)) / bigTen;
                    if (Constants.randomizer.Next(0, 2) == 1)
                        deltaY[count] = (FPint)Constants.randomizer.Next(1, velo) / bigTen;
                    else
                        deltaY[count] = (FPint)(-Constants.randomizer.Next(1, velo)) / bigTen;

                    count++;
                }
            }

            accelerationX = (FPint)1;
            accelerationY = (FPint)1;
            gravity = (FPint)1;
            wind = (FPint)0;
        }

        /// <summary>
        /// All particles fly straight out from the centre at the same speed, velocity/2, whatever
        /// their distance. Example: velocity 4 and a pixel at offset (3,4) give distance 5 and
        /// stepCoolness 2/5 = 0.4, so the delta is (1.2, 1.6) with length 2.
        /// </summary>
        private void createRound(GAPIimage toExplode, int xCoordPixel, int yCoordPixel,
                                  FPint velocity)
        {
            UInt16[] daImg = toExplode.Image;
            int maxLen = daImg.Length;

            centerX = (FPint)(xCoordPixel + (toExplode.Width >> 1));
            centerY = (FPint)(yCoordPixel + (toExplode.Height >> 1));

            //numPixels bestimmen
            int numPixels = 0;
            for (int i = 0; i < maxLen; i++)
            {
                if (daImg[i] != 0 && daImg[i] != Constants.TRANSP_COLOR)
                    numPixels++;
            }

            //alles erst mal "aufbereiten"...
            pixels = new UInt16[numPixels];
            posX = new FPint[numPixels];
            posY = new FPint[numPixels];
            deltaX = new FPint[numPixels];
            deltaY = new FPint[numPixels];

            numPixels = -1;
            int count = 0;
            FPint tmpYDist, tmpYSqr, tmpX, distanceToOrigin, tmpY, stepCoolness;
            FPint singlity = (FPint)0;
            FPint tmpVelo = velocity * (FPint)0.5f;

            for (int y = 0; y < toExplode.Height; y++)
            {
                tmpY = (FPint)(yCoordPixel + y);
                tmpYDist = tmpY - centerY;
                // The squared row distance is the same for the whole row, so it is computed once
                // per row.
                tmpYSqr = tmpYDist * tmpYDist;
                for (int x = 0; x < toExplode.Width; x++)
                {
                    numPixels++;
                    if (daImg[numPixels] == 0 || daImg[numPixels] == Constants.TRANSP_COLOR)
                        continue;

                    pixels[count] = daImg[numPixels];

                    posX[count] = (FPint)(xCoordPixel + x);
                    posY[count] = tmpY;

                    tmpX = posX[count] - centerX;
                    //Wurzelgenau "berechnen"!
                    distanceToOrigin = FPint.sqrt((tmpX * tmpX) + tmpYSqr);

                    // A pixel exactly at the centre has no direction. Rather than dividing by
                    // zero, it copies the previous particle's delta, or starts without speed when
                    // it is the first particle.
                    if (distanceToOrigin == singlity)
                    {
                        if (count > 0)
                        {
                            deltaX[count] = deltaX[count - 1];
                            deltaY[count] = deltaY[count - 1];
                        }
                    }
                    else
                    {
                        stepCoolness = tmpVelo/distanceToOrigin;
                        deltaX[count] = tmpX * stepCoolness;
                        deltaY[count] = tmpYDist * stepCoolness;
                    }
                    count++;
                }
            }
            accelerationX = (FPint)1;
            accelerationY = (FPint)1;
            gravity = (FPint)0.5f;
            wind = (FPint)0;
        }

        /// <summary>
        /// Each step moves the particle by its current delta first, then adds wind and gravity,
        /// then multiplies by the acceleration factors. Example: with deltaY 0 and gravity 1.5, the
        /// first update leaves posY unchanged, and the second moves it down by 1.5.
        /// </summary>
        public void update()
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                posX[i] += deltaX[i];
                posY[i] += deltaY[i];

                deltaX[i] += wind;
                deltaY[i] += gravity;

                deltaX[i]*=accelerationX;
                deltaY[i]*=accelerationY;
            }

            if(blackensOut)
            {
                // Each 5-bit field, red at 0xF800, the field at 0x07C0 and blue at 0x001F, loses
                // one unit only while it is nonzero. This keeps a subtraction from borrowing into
                // the next field, so a pixel reaches black within 31 updates.
                for (int i = 0; i < pixels.Length; i++)
                {
                    if((pixels[i]&(UInt16)0xF800) != 0x0000)
                        pixels[i]-=((UInt16)0x0800);
                    if((pixels[i]&(UInt16)0x07C0) != 0x0000)
                        pixels[i]-=((UInt16)0x0040);
                    if((pixels[i]&(UInt16)0x001F) != 0x0000)
                        pixels[i]-=((UInt16)0x0001);
                }
            }
            else if(whitensOut)
            {
               // Here each field gains one unit only while it is below its maximum, so an addition
               // never carries into the next field. For example, a red field already at 0xF800 is
               // left alone.
               for (int i = 0; i < pixels.Length; i++)
                {
                    if((pixels[i]&(UInt16)0xF800) < 0xF800)
                        pixels[i]+=((UInt16)0x0800);
                    if((pixels[i]&(UInt16)0x07C0) < 0x07C0)
                        pixels[i]+=((UInt16)0x0040);
                    if((pixels[i]&(UInt16)0x001F) < 0x001F)
                        pixels[i]+=((UInt16)0x0001);
                }
            }
        }

        /// <summary>
        /// The buffer is taken as a row-major screen with a row stride of SCREEN_PIXEL_H. The clip
        /// check is the only bound on the write, so the clip rectangle must lie within the buffer.
        /// </summary>
        public unsafe void drawYourself(UInt16* buffer)
        {
            int tmpX, tmpY;
            int minX, maxX, minY, maxY;

            minX = clipRectangle.Left;
            // Right and Bottom are exclusive, so one is subtracted to get the last drawable column
            // and row.
            maxX = clipRectangle.Right - 1;
            minY = clipRectangle.Top;
            maxY = clipRectangle.Bottom - 1;

            for (int i = 0; i < pixels.Length; i++)
            {
                tmpX = (int)posX[i];

                if (tmpX < minX || tmpX > maxX)
                    continue;

                tmpY = (int)posY[i];

                if (tmpY < minY || tmpY > maxY)
                    continue;

                *(buffer + (tmpY * Constants.SCREEN_PIXEL_H) + tmpX) = pixels[i];
            }
        }
    }
}
