/*
 * Builds the markup string that GAPIrichText takes, and collects the fonts, colours and images it
 * refers to. Tags such as "<col|n>" and "<fnt|n>", and the image tags, carry an index into the
 * matching list. The start colour and font sit at index 0, so the first change gets index 1.
 * getRichText copies the lists into typed arrays and passes them, the text and the width to a new
 * GAPIrichText; it leaves the builder unchanged, so it can be called more than once.
 */
using System;
using System.Text;
using System.Collections;

namespace PoRoBa
{
    public class RichTextBuilder
    {
        private StringBuilder daText;
        private ArrayList pix;
        private ArrayList fonts;
        private ArrayList colors;

        public RichTextBuilder(GAPIcolor startColor, GAPIFont startFont)
        {
            daText = new StringBuilder();
            pix = new ArrayList();
            fonts = new ArrayList();
            colors = new ArrayList();

            colors.Add(startColor);
            fonts.Add(startFont);
        }

        public void appendText(String toAppend)
        {
            daText.Append(toAppend);
        }

        /// <summary>
        /// The style chooses the tag prefix, and any unlisted style falls back to centred. The
        /// index is taken after Add, so the first image becomes, for example, "&lt;cen|0&gt;" when
        /// centred.
        /// </summary>
        public void insertImage(GAPIimage toInsert, GAPIrichText.drawingStyle style)
        {
            pix.Add(toInsert);

            switch(style)
            {
                case GAPIrichText.drawingStyle.background:
                    daText.Append("<bac|");
                    break;
                case GAPIrichText.drawingStyle.centered:
                    daText.Append("<cen|");
                    break;
                case GAPIrichText.drawingStyle.floating:
                    daText.Append("<flo|");
                    break;
                case GAPIrichText.drawingStyle.left:
                    daText.Append("<lef|");
                    break;
                case GAPIrichText.drawingStyle.right:
                    daText.Append("<rig|");
                    break;
                default:
                     daText.Append("<cen|");
                    break;
            }
            daText.Append((pix.Count-1)+">");
        }

        public void changeColor(GAPIcolor nuColor)
        {
            colors.Add(nuColor);
            // Example: the first call appends "<col|1>", because the start colour already holds
            // index 0.
            daText.Append("<col|" + (colors.Count - 1)+">");
        }

        public void changeFont(GAPIFont nuFont)
        {
            fonts.Add(nuFont);
            daText.Append("<fnt|" + (fonts.Count - 1)+">");
        }

        public GAPIrichText getRichText(int width)
        {
            GAPIFont[] fnts=new GAPIFont[fonts.Count];
            for(int i=0;i<fnts.Length;i++)
                fnts[i]=(GAPIFont)fonts[i];
            GAPIcolor[] cols=new GAPIcolor[colors.Count];
            for (int i = 0; i < cols.Length; i++)
                cols[i] = (GAPIcolor)colors[i];
            GAPIimage[] imgs=new GAPIimage[pix.Count];
            for (int i = 0; i < imgs.Length; i++)
                imgs[i] = (GAPIimage)pix[i];

            return new GAPIrichText(daText.ToString(),width,fnts,cols,imgs);
        }
    }
}
