/*
 * Loads a bitmap font from a binary stream and draws text with it into 16-bit pixel buffers,
 * blending each set pixel through a caller-supplied BlendFunction. The stream holds four header
 * bytes (space width, glyph height, gap between characters, gap between lines), then 256 glyph
 * records. Each record is a width byte, followed by `height` 16-bit rows when the width is
 * nonzero. The three drawString overloads clip differently: to the screen with a width and height
 * limit, to a rectangle, or to a GAPIimage. The other drawing methods call them line by line.
 * measureString, restructText and getFullWordsInLine use the same per-character advances to
 * measure and wrap text before it is drawn.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Text;
namespace PoRoBa
{
	public class GAPIFont
	{
		/// <summary>
		/// One glyph: its advance width in pixels and one ushort per pixel row, where bit 15
		/// (tested first with checker 32768) is the leftmost column.
		/// </summary>
		protected class GAPIGlyphe
		{
			public byte width;
			public ushort[] bitmap;
		}
		public byte InterLineSpace
		{
			set
			{
				interLineSpace = value;
			}
			get 
			{
				return interLineSpace;
			}
		}

		protected byte spaceWidth;
		protected byte height;
		protected byte interCharSpace;
		protected byte interLineSpace;
		protected GAPIGlyphe[] glyphes;

		/// <summary>
		/// Reads the header and the 256 glyph records in stream order, so the field order here must
		/// match the file format exactly; ReadUInt16 reads each row little-endian.
		/// </summary>
		public GAPIFont(Stream sourceStream)
		{
			BinaryReader reader = new BinaryReader(sourceStream);
			spaceWidth = reader.ReadByte();
			height = reader.ReadByte();
			interCharSpace = reader.ReadByte();
			interLineSpace = reader.ReadByte();
			glyphes = new GAPIGlyphe[256];
			ushort i;
			byte k;
			ushort[] gBitmap;
			byte gWidth;
			// The slot index is the character code, so drawing looks glyphs up directly by char;
			// only codes below 256 have a slot, and higher codes count as characters without a glyph.
			for(i = 0; i < 256; i++)
			{
				gWidth = reader.ReadByte();
				// gWidth is a byte, so this is the width-0 case: the code has no glyph and no row
				// data follows it in the stream.
				if(gWidth<=0)
				{
					glyphes[i] = null;
				}
				else
				{
					gBitmap = new ushort[height];
					for(k = 0; k < height; k++)
					{
						gBitmap[k] = reader.ReadUInt16();
					}
					glyphes[i] = new GAPIGlyphe();
					glyphes[i].width = gWidth;
					glyphes[i].bitmap = gBitmap;

				}
			}

		}
		/// <summary>
		/// Same parsing as the Stream constructor, but from an existing reader, which is left
		/// positioned just after the last glyph record.
		/// </summary>
		public GAPIFont(BinaryReader reader)
		{
			spaceWidth = reader.ReadByte();
			height = reader.ReadByte();
			interCharSpace = reader.ReadByte();
			interLineSpace = reader.ReadByte();
			glyphes = new GAPIGlyphe[256];
			ushort i;
			byte k;
			ushort[] gBitmap;
			byte gWidth;
			for(i = 0; i < 256; i++)
			{
				gWidth = reader.ReadByte();
				if(gWidth<=0)
				{
					glyphes[i] = null;
				}
				else
				{
					gBitmap = new ushort[height];
					for(k = 0; k < height; k++)
					{
						gBitmap[k] = reader.ReadUInt16();
					}
					glyphes[i] = new GAPIGlyphe();
					glyphes[i].width = gWidth;
					glyphes[i].bitmap = gBitmap;

				}
			}

		}
		/// <summary>
		/// Stacks the strings downward, each offset by the measured height of the previous ones
		/// plus interLineSpace. With height 9 and interLineSpace 2, three one-line strings start at
		/// ulY, ulY+11 and ulY+22.
		/// </summary>
		public unsafe void drawStrings(string[] strings, ushort color, BlendFunction bf,
			int ulX, int ulY, Rectangle paintArea, ushort* buffer)
		{
			int h = 0;
			for(int i = 0; i < strings.Length; i++)
			{
				drawString(strings[i], color,
					bf, ulX, ulY + h,  
					paintArea, buffer); 
				h += measureString(strings[i]).Height + interLineSpace;
			}
		}
		public unsafe void drawStringCentered(	string text, 
			ushort color, 
			BlendFunction bf,
			Rectangle paintArea,
			ushort* buffer)
		{
			// `>>` binds weaker than `-`, so this is (area height - text height) / 2: an area at Y
			// 10 with height 100 and text height 20 gives ulY 50.
			drawStringCentered(text, color, bf, 
				(ushort)(paintArea.Y + (paintArea.Height - measureString(text).Height >> 1)),
				paintArea, buffer);
		}
		/// <summary>
		/// Each pass of the do-loop collects characters up to the next '\n', draws that line
		/// centered horizontally in paintArea and moves startAt past the newline. The text after
		/// the last newline (or the whole text if none) is drawn after the loop, so "ab\ncd" draws
		/// "ab" and then "cd" one line lower.
		/// </summary>
		public unsafe void drawStringCentered(	string text, 
			ushort color, 
			BlendFunction bf,
			int ulY,
			Rectangle paintArea,
			ushort* buffer)
		{
			StringBuilder sb;
			bool ln;
			int startAt = 0;
			Size textSize;
			int j;
			int lineULy = ulY;
			do
			{
				ln = false;
				// A fresh builder each pass, so after the loop sb holds only the text after the
				// last newline.
				sb = new StringBuilder();
				for(j = startAt; j < text.Length; j++)
				{
					if(text[j] == '\n')
					{
						ln = true;
						textSize = measureString(sb.ToString());
						drawString(sb.ToString(),
							color, bf,
							(ushort)(paintArea.X + (paintArea.Width - textSize.Width >> 1)),
							lineULy,
							paintArea, buffer);
						lineULy += textSize.Height + interLineSpace;
						startAt = j+1;
						break;
					}
					sb.Append(text[j]);
				}
			}
			while(ln);
			drawString(sb.ToString(),
				color, bf,
				(ushort)(paintArea.X + (paintArea.Width - measureString(sb.ToString()).Width >> 1)),
				lineULy,
				paintArea, buffer);

		}
		/// <summary>
		/// Draws relative to (ulX, ulY) directly into a screen-sized buffer. Nothing is drawn if
		/// the origin is off screen, and maxWidth and maxHeight are clamped so the drawing stays
		/// inside the screen. Once curX reaches maxWidth, every later character, '\n' included,
		/// falls into the empty branch and is skipped.
		/// </summary>
		public unsafe void drawString(string text, ushort color, BlendFunction bf,
			ushort ulX, ushort ulY, 
			ushort maxWidth, ushort maxHeight,  
			ushort* buffer)
		{
			if(ulX >= Constants.SCREEN_PIXEL_H || ulY >= Constants.SCREEN_PIXEL_V)
				return;
			// Example: with ulX 200 on a 240-pixel-wide screen, maxWidth 100 becomes 39.
			if(ulX + maxWidth >= Constants.SCREEN_PIXEL_H)
				maxWidth = (ushort)Math.Max(0, Constants.SCREEN_PIXEL_H - ulX - 1); 
			if(ulY + maxHeight >= Constants.SCREEN_PIXEL_V)
				maxHeight = (ushort)Math.Max(0, Constants.SCREEN_PIXEL_V - ulY - 1); 
			ushort curX = 0;
			ushort curY = 0;
			ushort checker;
			int i;
			byte k;
			int pos; 
			for(i = 0; i < text.Length; i++)
			{
				if(curX >= maxWidth)
				{
				}
				else
				{
					if(curY >= maxHeight)      
						return;
					if(text[i] == ' ') 
					{
						curX += spaceWidth;
					}   
					else if(text[i] == '\n')
					{
						curX = 0;
						curY += (ushort)(height + interLineSpace);
					}
					else if(text[i] > 255 || glyphes[text[i]] == null)
					{
						curX += spaceWidth;
					}
					else
					{
						for(k = 0; k < height; k++)
						{
							// Row clipping: rows at or below maxHeight are skipped; column
							// clipping below uses `>`, so the column at exactly maxWidth is still
							// drawn.
							if(curY + k >= maxHeight) 
							{
								break;
							}
							checker = 32768;
							for(int j = 0; j < glyphes[text[i]].width; j++)
							{
								if(curX + j > maxWidth)
								{
									break;
								}
								if((glyphes[text[i]].bitmap[k] & checker) != 0)
								{
									// Row-major index into a buffer whose stride is SCREEN_PIXEL_H
									// pixels per row.
									pos = 
										ulX + curX + j + 
										(ulY + curY + k) *
										Constants.SCREEN_PIXEL_H;
									buffer[pos] = bf(buffer[pos], color); 
								}
								checker >>= 1;
							}
						}
						curX += (ushort)(glyphes[text[i]].width + interCharSpace);
					}
				}
			} 
		}
		/// <summary>
		/// Clips each glyph against paintArea by computing, relative to the glyph, the first and
		/// last row and column to draw. A glyph left of or above the area gets startX or startY
		/// above 0; one to the right gets endX at or below 0 and draws nothing.
		/// </summary>
		public unsafe void drawString(string text, ushort color, BlendFunction bf,
			int ulX, int ulY, 
			Rectangle paintArea, 
			ushort* buffer)
		{  
			ushort curX = 0;
			ushort curY = 0;
			ushort checker;
			int i, k, pos, startY, endY, startX, endX; 
			for(i = 0; i < text.Length; i++)
			{
				if(text[i] == ' ') 
				{
					curX += spaceWidth;
				}   
				else if(text[i] == '\n')
				{
					curX = 0;
					curY += (ushort)(height + interLineSpace);
				}
				else if(text[i] > 255 || glyphes[text[i]] == null)
				{
					curX += spaceWidth;
				}
				else
				{
					// Example: paintArea.Top 50 with the glyph at y 45 gives startY 5, so its
					// first five rows are skipped.
					startY    = Math.Max(paintArea.Top - (ulY + curY),                                     0);
					endY      = Math.Min(paintArea.Bottom - (ulY + curY),                                  height);
					// The glyph lies wholly below the area; curY never decreases, so no later
					// glyph can be visible and drawing stops.
					if(endY < 0)
						return;
					startX    = Math.Max(paintArea.Left - (ulX + curX),                                     0);
					endX      = Math.Min(paintArea.Right - (ulX + curX), glyphes[text[i]].width);
					for(k = startY; k < endY; k++) 
					{
						checker = 32768;
						for(int j = startX; j < endX; j++)
						{
							if((glyphes[text[i]].bitmap[k] & checker) != 0)
							{
								pos = 
									ulX + curX + j + 
									(ulY + curY + k) * 
									Constants.SCREEN_PIXEL_H;
								buffer[pos] = bf(buffer[pos], color); 
							}
							checker >>= 1;
						}
					}
					curX += (ushort)(glyphes[text[i]].width + interCharSpace);
				} 
			}
		}
		/// <summary>
		/// Same clipping as the rectangle overload, but against the whole target image (0..Width,
		/// 0..Height), using the image width as row stride.
		/// </summary>
		public void drawString(string text, ushort color, BlendFunction bf,
			int ulX, int ulY, 
			GAPIimage paintTarget)
		{  
			ushort curX = 0;
			ushort curY = 0;
			ushort checker;
			int i, k, pos, startY, endY, startX, endX; 
			for(i = 0; i < text.Length; i++)
			{
				if(text[i] == ' ') 
				{
					curX += spaceWidth;
				}   
				else if(text[i] == '\n')
				{
					curX = 0;
					curY += (ushort)(height + interLineSpace);
				}
				else if(text[i] > 255 || glyphes[text[i]] == null)
				{
					curX += spaceWidth;
				}
				else
				{
					startY        = Math.Max(-(ulY + curY),                                     0);
					endY          = Math.Min(paintTarget.Height - (ulY + curY),                                  height);
					if(endY < 0)
						return;
					startX        = Math.Max(-(ulX + curX),                                     0);
					endX          = Math.Min(paintTarget.Width - (ulX + curX), glyphes[text[i]].width);
					for(k = startY; k < endY; k++) 
					{
						checker = 32768;
						for(int j = startX; j < endX; j++)
						{
							if((glyphes[text[i]].bitmap[k] & checker) != 0)
							{
								pos = 
									(ulX + curX) + j + 
									(ulY + curY + k) * 
									paintTarget.Width;
								paintTarget.Image[pos] = bf(paintTarget.Image[pos], color); 
							}
							checker >>= 1;
						}
					}
					curX += (ushort)(glyphes[text[i]].width + interCharSpace);
				} 
			}
		}
		/// <summary>
		/// Width is that of the widest line; height is one glyph height plus height +
		/// interLineSpace per '\n'. Example: glyphs a=5, b=6, c=4, interCharSpace 1, height 9,
		/// interLineSpace 2. "ab\nc" gives lines of 13 and 5, so the size is 13 by 20. The trailing
		/// interCharSpace is counted, and a character without a glyph adds only interCharSpace.
		/// </summary>
		public Size measureString(string text)
		{
			int iWidthS = 0;
			int iWidth  = 0;
		    int height  = this.height;
			for(int i = 0; i < text.Length; i++)
			{
				if(text[i] == ' ')
					iWidthS += spaceWidth;
				else if(text[i] == '\n')
				{
					iWidth = Math.Max(iWidth, iWidthS);
					iWidthS = 0;
					height += this.height + interLineSpace;
				}
				else if(text[i] > 255 || glyphes[text[i]]==null)
				{
					iWidthS += interCharSpace;
				}
				else
				{ 
					iWidthS += glyphes[text[i]].width + interCharSpace;
				}
			}
			return new Size(Math.Max(iWidthS, iWidth), height);
		}
		/// <summary>
		/// The first pass drops leading and repeated spaces and spaces after a newline. It keeps
		/// each '\n' or, if keepLineFeeds is false, turns it into one space. The second pass wraps:
		/// on the first point where a line's width reaches maxWidth, the nearest earlier space on
		/// that line becomes '\n'. If there is none, a '\n' is inserted before the overflowing
		/// character, and the scan restarts from the beginning until a whole pass finds no
		/// overflow.
		/// </summary>
		public string restructText(string toRestruct,
			int maxWidth, 
			bool keepLineFeeds)
		{
			bool cont = false;
			bool clean;
			StringBuilder sb = new StringBuilder(toRestruct.Length);
			if(toRestruct.Length == 0)
				return "";    
			bool isEndOfX = true;
			for(int i = 0; i < toRestruct.Length; i++)
			{   
				if(toRestruct[i] == '\n')
				{
					if(keepLineFeeds) 
						sb.Append('\n');
					else if(!isEndOfX)
						sb.Append(' ');
					isEndOfX = true;
				}
				else if(toRestruct[i] == ' ')
				{
					if(isEndOfX)
					{   
						continue;
					}
					else       
					{
						sb.Append(' ');
						isEndOfX = true;
					}
				}
				else 
				{
					sb.Append(toRestruct[i]);
					isEndOfX = false;
				}
			}
			int x = 0;
			while(!cont)
			{
				x = 0;
				cont = true;
				for(int i = 0; i < sb.Length; i++)
				{
					if(sb[i]==' ')
						x += spaceWidth;
					else if(sb[i] == '\n')
						x = 0;
					else if(sb[i] > 255 || glyphes[sb[i]]==null)
						x += interCharSpace;
					else
						x += glyphes[sb[i]].width + interCharSpace;
					// Uses `>=`, so a line must stay narrower than maxWidth. Example: maxWidth 20,
					// letters 4 wide with interCharSpace 1, spaceWidth 3: "aaa bbb" reaches 23 at
					// the first b, so the space at index 3 becomes '\n' and the result is
					// "aaa\nbbb".
					if(x >= maxWidth)
					{
						//necessary, otherwise it is a crash thing!
						//finds out: is too low to keep even one char in this line
						if(maxWidth < glyphes['W'].width + interCharSpace)
						{ 
							sb = new StringBuilder();
							break;
						}
						cont = false;
						clean = false;
						int j;
						for(j = i - 1; j > 0; j--)
						{
							if(sb[j] == ' ')
							{
								clean = true;
								break;
							}
							if(sb[j] == '\n')
							{
								break;
							}
						}
						if(clean)
						{
							sb[j] = '\n';
						}
						else
						{
							// Inserting at i moves the overflowing character itself to the next
							// line.
							sb.Insert(i, "\n");
						}
						break; 
					}
				}
			}
			return sb.ToString();
		} 
		//liefert einen Array aus Zeilen die mithilfe von "restructText()" 
		//restructured wurden
		public string[] restructToSingleLines(string text, int maxWidth)
		{
			string s = restructText(text, maxWidth, true);
			ArrayList sl = new ArrayList();
			// j is the index of the last newline seen (-1 for none); each line is the text
			// strictly between two newlines, so a trailing newline yields an empty last element.
			int j = -1;
			for(int i = 0; i < s.Length; i++)
			{
				if(s[i]=='\n')
				{
					sl.Add(s.Substring(j+1, i-j-1));
					j = i;
				}
			}
			if(j < 0)
			{
				sl.Add(s);
			}
			else
			{
				sl.Add(s.Substring(j+1, s.Length - j-1));     
			}
			string[] restr = new string[sl.Count];
			for(int i = 0; i < sl.Count; i++)
			{
				restr[i] = (string)sl[i];
			}
			return restr;
		}
		/// <summary>
		/// Every line gets a leading space and all are joined. restructText then collapses these
		/// spaces, so the input's line breaks are lost and the text is re-wrapped as one paragraph.
		/// </summary>
		public string[] restructToSingleLines(string[] lines, int nuMaxWidth)
		{                
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < lines.Length; i++)
			{
				sb.Append(' ');
				sb.Append(lines[i]);
			}
			return restructToSingleLines(sb.ToString(), nuMaxWidth); 
		}
		/// <summary>
		/// Returns the whole text if it fits within maxWidth with no newline. Otherwise it returns
		/// the prefix through the last space before the overflow, or through the first '\n'. If the
		/// width overflows before any space, loc is still 0 and only the first character is
		/// returned.
		/// </summary>
		public string getFullWordsInLine(string text, int maxWidth)
		{
			if(text.Length==0)
				return ""; 
			int x = 0;
			int loc = 0;
			bool wh = true;
			for(int i = 0; i < text.Length; i++)
			{
				if(text[i]==' ')
				{
					loc = i;
					x += spaceWidth;
				}
				else if(text[i]=='\n')
				{
					wh = false;
					loc = i;
					break;;        
				}
				else
				{
					if(text[i] > 255 || glyphes[text[i]]==null)
						x += interCharSpace;
					else 
						x += glyphes[text[i]].width + interCharSpace;
				}
				if(x > maxWidth)
				{
					wh = false;
					break;
				}     
			}
			if(wh)
				return text;
			return text.Substring(0, loc+1);
		}
		public byte getHeight()
		{
			return height;
		}

	}
}
