/*
 * Lays out and draws a block of text containing tags of the form <kind|number>, where the number
 * is an index into the font, color or image arrays given to the constructor. buildUp splits the
 * text at the tags into segments and wraps each segment, starting from where the previous one
 * ended. It calls each tag's dryExecute so that font changes and floating pictures affect later
 * wrapping. drawRichText replays the same sequence on screen, drawing each segment's lines and
 * then running its tag's executeTag. Those calls move the shared pen fields and change the font,
 * color or background, and drawing stops once the pen passes the paint rectangle's bottom.
 */
using System;
using System.Drawing;


namespace PoRoBa
{
    public class GAPIrichText : IAnimatable
    {


        /// <summary>
        /// Tag markup is START_TAG, a kind code, SEPARATOR, a decimal index, then END_TAG, as in
        /// "&lt;fnt|1&gt;".
        /// </summary>
        protected const char START_TAG = '<';
        protected const char SEPARATOR = '|';
        protected const char END_TAG = '>';

        /// <summary>
        /// Kind codes are compared with the text between START_TAG and SEPARATOR; any other code
        /// becomes a ColorTag with the first text color.
        /// </summary>
        protected const String CENTER_IMAGE = "cen";
        protected const String LEFT_IMAGE = "lef";
        protected const String RIGHT_IMAGE = "rig";
        protected const String FLOAT_IMAGE = "flo";
        protected const String BACKGROUND = "bac";
        protected const String FONT_CHANGE = "fnt";
        protected const String TEXT_COL_CHANGE = "col";

        /// <summary>
        /// Holds one String[] per text segment, with each element one wrapped line; tags[k] is
        /// applied after partTexts[k], so there is one more segment than there are tags.
        /// </summary>
        protected System.Collections.ArrayList partTexts;
        protected System.Collections.ArrayList tags;

        /// <summary>
        /// Passed to every drawString and drawPic call; the constructor sets a solid blend and
        /// turns filtering on.
        /// </summary>
        protected BlendFunction imageBlend;
        protected bool filterImages;
        
        public enum drawingStyle
        {
            centered, left, right, floating, background
        };

        protected String originalText;
        protected int width;

        protected GAPIcolor startColor;
        protected GAPIFont startFont;

        /// <summary>
        /// Pen position relative to ulX/ulY, shared and moved by buildUp, drawRichText and the
        /// tags.
        /// </summary>
        protected int xOffset = 0;
        protected int yOffset = 0;
        /// <summary>
        /// Lowest y offset at which the next line may begin, so that it clears a taller font or a
        /// floating picture; a line break takes the larger of this and the normal line advance.
        /// </summary>
        protected int nextLineStart = -1;

        /// <summary>
        /// Set only by a background tag's executeTag, and drawn at the start of drawRichText.
        /// </summary>
        protected GAPIimage currentBackGround;
        protected GAPIcolor currentColor;
        protected GAPIFont currentFont;

        protected int ulX;
        protected int ulY;
        protected System.Drawing.Rectangle paintRectangle;

        /// <summary>
        /// Result of the last drawRichText call; false until the first call.
        /// </summary>
        protected bool lastLineDrawn;


        /// <summary>
        /// The first font and first color are the defaults restored at every draw. A non-background
        /// tag whose index lies outside its array throws from the array access inside buildUp.
        /// </summary>
        public GAPIrichText(String text, int width, GAPIFont[] gFonts, GAPIcolor[] textColors, GAPIimage[] images)
        {
            originalText = text;

            this.width = width ;
            
            startColor = textColors[0];
            startFont = gFonts[0];

            tags = new System.Collections.ArrayList();
            partTexts = new System.Collections.ArrayList();

                buildUp(text, width, gFonts, textColors, images);
            imageBlend = BlendFunctions.solid;
            filterImages = true;

            lastLineDrawn = false;

            for (int i = 0; i < textColors.Length; i++)
            {
                textColors[i].Delay = 1;
            }
        }



        /// <summary>
        /// Does nothing; the text is drawn only through drawRichText.
        /// </summary>
        public void update() { }
        /// <summary>
        /// True when the last drawRichText reached the end of every segment without passing the
        /// bottom of the paint rectangle.
        /// </summary>
        public bool WasFullyDrawn
        {
            get
            {
                return lastLineDrawn;
            }
        }
        public UInt16 Width
        {
            get
            {
                return (UInt16) width;
            }
        }

        /// <summary>
        /// Redraws from scratch: font, color and pen are reset so each call replays the tags in the
        /// same order. paintRectangle clips the drawing, centers the background and gives the width
        /// for centered and right-aligned pictures.
        /// </summary>
        public void drawRichText(int upperLeftX, int upperLeftY, Rectangle paintRectangle)
        {
            currentColor = startColor;
            currentFont = startFont;

            ulX = upperLeftX;
            ulY = upperLeftY;
            this.paintRectangle = paintRectangle;

            xOffset = 0;
            yOffset = 0;
            nextLineStart = 0;

            // A background tag sets currentBackGround only inside the loop below, so its picture
            // appears from the following call onward, centered in paintRectangle.
            if (currentBackGround != null)
            {
                GAPIwrap.drawPic(currentBackGround, 
                    paintRectangle.X + (paintRectangle.Width - currentBackGround.Width) / 2, 
                    paintRectangle.Y + (paintRectangle.Height - currentBackGround.Height) / 2,
                    filterImages, imageBlend, paintRectangle);
            }

            bool lastDrawn = true;

            for (int i = 0; i < partTexts.Count; i++)
            {

                // Checked before drawing a segment and again after its last line, so drawing stops
                // at the first segment that starts below the rectangle.
                if (ulY + yOffset > paintRectangle.Bottom)
                {
                    lastDrawn = false;
                    break;
                }

                // Every line except the last ends in a break: x returns to 0 and y advances by the
                // font height plus spacing, or to nextLineStart if that is lower. For example,
                // height 10, spacing 2, yOffset 0 and a floating picture 30 high at yOffset 0 give
                // nextLineStart 30, so the next line starts at 30 instead of 12.
                for (int j = 0; j < ((String[])partTexts[i]).Length - 1; j++)
                {
                    String currentSubText = ((String[])partTexts[i])[j];

                    GAPIwrap.drawString(
                        currentSubText,
                        currentFont, currentColor.Color,
                        imageBlend,
                        ulX + xOffset, ulY + yOffset,
                      paintRectangle
                        );

                    xOffset = 0;
                    yOffset = Math.Max(nextLineStart, yOffset + currentFont.getHeight() + currentFont.InterLineSpace);
                    if (nextLineStart > yOffset) yOffset = nextLineStart;
                }


                // The last line has no break after it, so the pen stays at its right end and the
                // next tag or segment continues on the same line, matching the wrapping done in
                // buildUp.
                String currentText = ((String[])partTexts[i])[((String[])partTexts[i]).Length -1];

                GAPIwrap.drawString(
                    currentText,
                    currentFont, 
                    currentColor.Color,
                    imageBlend,
                     ulX + xOffset, 
                    ulY + yOffset, 
                   paintRectangle
                );


                // Makes sure the next line break moves at least below this line, even if a later
                // tag switches to a smaller font.
                nextLineStart = Math.Max(nextLineStart, yOffset + currentFont.getHeight() + currentFont.InterLineSpace);
                xOffset += currentFont.measureString(currentText).Width;
                
                if (ulY + yOffset > paintRectangle.Bottom)
                {
                    lastDrawn = false;
                    break;
                }

                // Segment i is followed by tag i; the final segment has no tag.
                if (i < tags.Count) ((Tag)tags[i]).executeTag(this);
            }

            lastLineDrawn = lastDrawn;
        }


        /// <summary>
        /// Joins every wrapped line with a space after each one, including the last, and drops the
        /// tags, so wrap points become spaces.
        /// </summary>
        public String getPureText()
        {
            String result = "";

            for (int i = 0; i < partTexts.Count; i++)
            {
                String[] current = (String[])partTexts[i];

                for (int j = 0; j < current.Length; j++)
                {
                    result += current[j] + " ";
                }
            }

            return result;
        }



        /// <summary>
        /// Runs in two passes: first it splits the text into segments and tags, then it wraps each
        /// segment. It leaves currentFont and the pen fields changed, and drawRichText resets them
        /// before use.
        /// </summary>
        protected void buildUp(String text, int width, GAPIFont[] gFonts, GAPIcolor[] textColors, GAPIimage[] images)
        {
            int lastSeparate = 0;

            System.Collections.ArrayList allNow = new System.Collections.ArrayList();
            String tagText;
            int textID;

            // The placeholder is replaced before parsing, so the inserted name counts toward
            // wrapping.
            text = text.Replace("*HERO_NAME*", Constants.HERO_NAME);
            /**
             * find all tags and build up part-strings
             */
            for (int i = 0; i < text.Length; i++)
            {
                // For "ab<fnt|1>cd", at i=2 "ab" is stored and tagText is "fnt". i then moves to 7
                // and the id is parsed from "1", ending at '>' in position 8. lastSeparate becomes
                // 9 and i is set to 8, so the loop increment resumes right after the tag.
                if (text[i] == START_TAG)
                {
                    allNow.Add(text.Substring(lastSeparate, i - lastSeparate));
                    tagText = text.Substring(i + 1, text.IndexOf(SEPARATOR, i + 1) - i - 1);
                    i = text.IndexOf(SEPARATOR, i + 1) + 1;

                    // int.Parse throws if the text between SEPARATOR and END_TAG is not a number.
                    textID = int.Parse(text.Substring(i, text.IndexOf(END_TAG, i + 1) - i));

                    if (tagText.Equals(CENTER_IMAGE))
                        tags.Add(new PicTag(GAPIrichText.drawingStyle.centered, images[textID]));
                    else if (tagText.Equals(LEFT_IMAGE))
                        tags.Add(new PicTag(GAPIrichText.drawingStyle.left, images[textID]));
                    else if (tagText.Equals(RIGHT_IMAGE))
                        tags.Add(new PicTag(GAPIrichText.drawingStyle.right, images[textID]));
                    else if (tagText.Equals(FLOAT_IMAGE))
                        tags.Add(new PicTag(GAPIrichText.drawingStyle.floating, images[textID]));
                    else if (tagText.Equals(BACKGROUND))
                    {
                        // Only the background kind checks the index; an invalid index gives a tag
                        // with no picture.
                        if (textID >= 0 && textID < images.Length)
                        {
                            tags.Add(new PicTag(GAPIrichText.drawingStyle.background, images[textID]));
                        }
                        else
                        {
                            tags.Add(new PicTag(GAPIrichText.drawingStyle.background, null));
                        }
                    }
                    else if (tagText.Equals(FONT_CHANGE))
                        tags.Add(new FontTag(gFonts[textID]));
                    else if (tagText.Equals(TEXT_COL_CHANGE))
                        tags.Add(new ColorTag(textColors[textID]));
                    else
                        tags.Add(new ColorTag(textColors[0]));
                    lastSeparate = text.IndexOf(END_TAG, i) + 1;
                    i = lastSeparate - 1;
                }
            }
            // The text after the last tag, even if empty, is always added as the final segment.
            allNow.Add(text.Substring(lastSeparate, text.Length - lastSeparate));

            /**
             * redefine the available sizes for text according to the tags
             */
            currentFont = startFont;
            xOffset = 0;

            // The first line of each segment gets only the width left after the previous segment's
            // last line and any tag between them. With width 200 and xOffset 150, that leaves 50
            // pixels; the rest of the segment is wrapped at the full width.
            for (int i = 0; i < allNow.Count; i++)
            {
                String currentString = (String)allNow[i];

                String firstLine = currentFont.getFullWordsInLine(
                    currentString, width - xOffset);

                String[] seRest;
                String[] subParts;
                // The whole segment fits on the current line, so the pen only moves right by its
                // width.
                if (firstLine.Equals(currentString))
                {
                    subParts = new String[1];

                    subParts[0] = firstLine;

                    xOffset += currentFont.measureString(firstLine).Width;
                }
                else
                {
                    seRest = currentFont.restructToSingleLines(
                        currentString.Substring(firstLine.Length), width);

                    subParts = new String[seRest.Length + 1];
                    subParts[0] = firstLine;
                    for (int j = 0; j < seRest.Length; j++)
                    {
                        subParts[j + 1] = seRest[j];
                    }

                    // After wrapping, the pen sits at the end of the last line, measured from the
                    // left edge.
                    xOffset = currentFont.measureString(subParts[subParts.Length - 1]).Width;
                }

                partTexts.Add(subParts);

                // Applies only the tag's layout effect, so a font change or a floating picture
                // changes how later segments wrap.
                if (i < tags.Count) ((Tag)tags[i]).dryExecute(this);
            }
        }



        /**********************************************************
         * nested classes
         */
        protected abstract class Tag
        {
            /// <summary>
            /// executeTag acts while drawing; dryExecute applies the same effect on pen and font
            /// during buildUp, without drawing.
            /// </summary>
            public abstract void executeTag(GAPIrichText affected);
            public abstract void dryExecute(GAPIrichText affected);
        }

        protected class PicTag
                : Tag
        {
            private drawingStyle drawingStyle;
            private GAPIimage image;

            public PicTag(drawingStyle drawingStyle, GAPIimage image)
            {
                this.drawingStyle = drawingStyle;
                this.image = image;
            }

            /// <summary>
            /// Block pictures end the line and reserve the picture height plus one font height; a
            /// background has no layout effect.
            /// </summary>
            public override void dryExecute(GAPIrichText affected)
            {
                switch (drawingStyle)
                {
                    case drawingStyle.centered:
                    case drawingStyle.left:
                    case drawingStyle.right:
                        affected.xOffset = 0;
                        affected.yOffset += image.Height + affected.currentFont.getHeight();
                        break;
                    case drawingStyle.floating:
                        // A picture at least as wide as the layout gets its own rows, and text
                        // resumes at the left.
                        if (image.Width >= affected.width)
                        {
                            affected.yOffset += affected.currentFont.getHeight() + affected.currentFont.InterLineSpace + image.Height;
                            affected.xOffset = 0;
                        }
                        else if (affected.xOffset + image.Width >= affected.width)
                        {
                            // The picture does not fit in the rest of the line, so it starts a new
                            // line at the left edge and text continues to its right.
                            affected.yOffset += affected.currentFont.getHeight() + affected.currentFont.InterLineSpace + image.Height;
                            affected.xOffset = image.Width;
                            affected.nextLineStart = Math.Max(affected.nextLineStart, affected.yOffset + image.Height);
                        }
                        else
                        {
                            // The picture fits, so text continues to its right and the next line
                            // break clears its bottom.
                            affected.xOffset += image.Width;
                            affected.nextLineStart = Math.Max(affected.nextLineStart, affected.yOffset + image.Height);
                        }
                        break;
                    case drawingStyle.background:
                        break;
                    default:
                        Console.WriteLine("unrecognized drawingStyle!!");
                        break;
                }
            }

            public override void executeTag(GAPIrichText affected)
            {
                switch (drawingStyle)
                {
                    case drawingStyle.centered:

                        // Drawn one line below the current pen y and horizontally centered in
                        // paintRectangle's width from ulX. A width of 200 and a picture width of
                        // 80 put it at ulX + 60; the right case uses the full difference, ulX +
                        // 120.
                        GAPIwrap.drawPic(
                            image,
                            affected.ulX + (affected.paintRectangle.Width - this.image.Width) / 2,
                            affected.ulY + affected.yOffset + affected.currentFont.getHeight()
                             + affected.currentFont.InterLineSpace,
                             affected.filterImages, affected.imageBlend,
                            affected.paintRectangle);
                        affected.xOffset = 0;
                        // Text resumes at the left edge, below the picture plus one line.
                        affected.yOffset += image.Height + affected.currentFont.getHeight() + affected.currentFont.InterLineSpace;
                        break;

                    case drawingStyle.left:
                        GAPIwrap.drawPic(
                            image,
                            affected.ulX + 0,
                            affected.ulY + affected.yOffset + affected.currentFont.getHeight()
                             + affected.currentFont.InterLineSpace,
                            affected.filterImages,
                            affected.imageBlend,
                            affected.paintRectangle);
                        affected.xOffset = 0;
                        affected.yOffset += image.Height + affected.currentFont.getHeight() + affected.currentFont.InterLineSpace;
                        break;

                    case drawingStyle.right:
                        GAPIwrap.drawPic(
                            image,
                            affected.ulX + (affected.paintRectangle.Width - this.image.Width),
                            affected.ulY + affected.yOffset + affected.currentFont.getHeight()
                             + affected.currentFont.InterLineSpace,
                            affected.filterImages, affected.imageBlend,
                            affected.paintRectangle);
                        affected.xOffset = 0;
                        affected.yOffset += image.Height + affected.currentFont.getHeight() + affected.currentFont.InterLineSpace;
                        break;

                    case drawingStyle.floating:
                        if (image.Width >= affected.width)
                        {
                            // Starts a new line at the larger of nextLineStart and one line
                            // advance.
                            affected.yOffset = Math.Max(
                                affected.nextLineStart, affected.yOffset +
                                    affected.currentFont.getHeight() + affected.currentFont.InterLineSpace);

                            GAPIwrap.drawPic(
                                image,
                                affected.ulX + (affected.paintRectangle.Width - this.image.Width) / 2,
                                affected.ulY + affected.yOffset,
                                affected.filterImages,
                                affected.imageBlend,
                                affected.paintRectangle);
                            affected.yOffset += affected.currentFont.InterLineSpace + image.Height;
                            affected.xOffset = 0;
                        }
                        else if (affected.xOffset + image.Width >= affected.width)
                        {
                            affected.yOffset = Math.Max(
                                affected.nextLineStart, affected.yOffset +
                                    affected.currentFont.getHeight() + affected.currentFont.InterLineSpace);

                            GAPIwrap.drawPic(
                                image,
                                affected.ulX + 0,
                                affected.ulY + affected.yOffset,
                                affected.filterImages,
                                affected.imageBlend,
                                affected.paintRectangle);
                            // The rest of this line runs to the right of the picture, and
                            // nextLineStart keeps the following line below it.
                            affected.xOffset = image.Width;
                            affected.nextLineStart = Math.Max(affected.nextLineStart, affected.yOffset + image.Height);
                        }
                        else
                        {
                            // Drawn at the current pen position, on the same line as the text
                            // before it.
                            GAPIwrap.drawPic(image, affected.ulX + affected.xOffset,
                                 affected.ulY + affected.yOffset, true, affected.imageBlend,
                                affected.paintRectangle);
                            affected.xOffset += image.Width;
                            affected.nextLineStart = Math.Max(
                                affected.nextLineStart, affected.yOffset + image.Height);
                        }
                        break;

                    case drawingStyle.background:
                        // Only stored here; drawRichText draws it on its next call.
                        affected.currentBackGround = image;
                        break;
                    default:
                        Console.WriteLine("unrecognized drawingStyle!!");
                        break;
                }
            }
        }

        protected class ColorTag : Tag
        {
            GAPIcolor color;

            public ColorTag(GAPIcolor nuColor)
            {
                color = nuColor;
            }

            /// <summary>
            /// Colors have no effect on layout.
            /// </summary>
            public override void dryExecute(GAPIrichText affected)
            {
                // dont need it...
            }

            public override void executeTag(GAPIrichText affected)
            {
                affected.currentColor = color;
            }

        }

        protected class FontTag : Tag
        {
            GAPIFont font;

            public FontTag(GAPIFont nuFont)
            {
                font = nuFont;
            }

            /// <summary>
            /// Switches the measuring font for later segments and makes the next line start at
            /// least one new-font height below the current y.
            /// </summary>
            public override void dryExecute(GAPIrichText affected)
            {
                affected.nextLineStart = Math.Max(affected.nextLineStart, affected.yOffset + font.getHeight());
                affected.currentFont = font;
            }

            public override void executeTag(GAPIrichText affected)
            {
                affected.currentFont = font;
            }

        }

    }
}
