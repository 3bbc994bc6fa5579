using System;
using System.Drawing;
using System.IO;

namespace PoRoBa
{
	/// <summary>
	/// A 16-bit image in the local 555 or 565 layout with one or more frames, animated like
	/// GAPIcolor. Pixels are stored row-major, one array per frame.
	/// </summary>
	public class GAPIimage
	{
		/// <summary>
		/// One pixel array per frame, each width * height long. There is always at least one.
		/// </summary>
		protected ushort[][] frames;
		protected int width;
		protected int height;

		/// <summary>
		/// The frame shown while Animated is false; moved by proceedAnimation and rewind.
		/// </summary>
		protected int currentIndex = 0;
		/// <summary>
		/// Animation is on by default, as in GAPIcolor, so tiles with several frames play at their
		/// Delay without further setup.
		/// </summary>
		protected bool animated = true;
		protected ushort delay = 0;
		protected byte startDelay = 0;
		protected ushort extractorIndex = 0;

		public int Width
		{
			get
			{
				return width;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
		}

		/// <summary>
		/// The live pixels of the current frame: while animated the frame comes from
		/// Animator.getTix(Delay) shifted by StartDelay, otherwise from proceedAnimation.
		/// </summary>
		public ushort[] Image
		{
			get
			{
				if(animated)
				{
					return frames[(Animator.getTix(delay) + startDelay) % frames.Length];
				}
				else
				{
					return frames[currentIndex];
				}
			}
		}

		/// <summary>
		/// A still image of frame 0 that shares its pixels with this one.
		/// </summary>
		public GAPIimage FirstImage
		{
			get
			{
				return new GAPIimage(width, height, frames[0]);
			}
		}

		public bool Animated
		{
			set
			{
				animated = value;
			}

			get
			{
				return animated;
			}
		}

		public ushort Delay
		{
			set
			{
				delay = value;
			}

			get
			{
				return delay;
			}
		}

		/// <summary>
		/// Frames added to the animation clock, so objects sharing an image need not run in step.
		/// </summary>
		public byte StartDelay
		{
			set
			{
				startDelay = value;
			}

			get
			{
				return startDelay;
			}
		}

		/// <summary>
		/// The number of frames.
		/// </summary>
		public int AnimationSteps
		{
			get
			{
				return frames.Length;
			}
		}

		/// <summary>
		/// The position of this image in the image table of the DataExtractor's file, written by
		/// the Saver and read back by the Loader.
		/// </summary>
		public ushort ExtractorIndex
		{
			set
			{
				extractorIndex = value;
			}

			get
			{
				return extractorIndex;
			}
		}

		/// <summary>
		/// Reads UInt16 width, UInt16 height, UInt16 frame count, then every frame's pixels row by
		/// row. The pixels are converted like in GAPIcolor(BinaryReader).
		/// </summary>
		public GAPIimage(BinaryReader r)
		{
			width = r.ReadUInt16();
			height = r.ReadUInt16();
			frames = new ushort[r.ReadUInt16()][];
			for(int f = 0; f < frames.Length; f++)
			{
				ushort[] pixels = new ushort[width * height];
				for(int i = 0; i < pixels.Length; i++)
				{
					pixels[i] = r.ReadUInt16();
				}
				if(Constants.LOCAL_CODING_IS_555 != Constants.LOADED_CODING_IS_555)
				{
					for(int i = 0; i < pixels.Length; i++)
					{
						if(Constants.LOCAL_CODING_IS_555)
							pixels[i] = GAPIcolor.conv565to555(pixels[i]);
						else
							pixels[i] = GAPIcolor.conv555to565(pixels[i]);
					}
				}
				frames[f] = pixels;
			}
		}

		/// <summary>
		/// One frame per bitmap, all of the first one's size. Magenta (255,0,255) becomes
		/// Constants.TRANSP_COLOR.
		/// </summary>
		public GAPIimage(Bitmap[] bitmaps)
		{
			width = bitmaps[0].Width;
			height = bitmaps[0].Height;
			frames = new ushort[bitmaps.Length][];
			for(int f = 0; f < bitmaps.Length; f++)
			{
				ushort[] pixels = new ushort[width * height];
				for(int y = 0; y < height; y++)
				{
					for(int x = 0; x < width; x++)
					{
						Color c = bitmaps[f].GetPixel(x, y);
						if(c.R == 255 && c.G == 0 && c.B == 255)
							pixels[x + y * width] = Constants.TRANSP_COLOR;
						else
							pixels[x + y * width] = GAPIcolor.colorToRaw(c);
					}
				}
				frames[f] = pixels;
			}
		}

		/// <summary>
		/// A single-frame image around the caller's array, which is not copied, so drawing into
		/// the array or into Image changes the same pixels.
		/// </summary>
		public GAPIimage(int w, int h, ushort[] px)
		{
			width = w;
			height = h;
			frames = new ushort[][] {px};
		}

		/// <summary>
		/// A new image of the given size and frame count that takes the animation settings and
		/// ExtractorIndex of source.
		/// </summary>
		protected GAPIimage(GAPIimage source, int w, int h)
		{
			width = w;
			height = h;
			frames = new ushort[source.frames.Length][];
			for(int f = 0; f < frames.Length; f++)
			{
				frames[f] = new ushort[w * h];
			}
			currentIndex = source.currentIndex;
			animated = source.animated;
			delay = source.delay;
			startDelay = source.startDelay;
			extractorIndex = source.extractorIndex;
		}

		/// <summary>
		/// Goes back to frame 0 for the stepping used while Animated is false.
		/// </summary>
		public void rewind()
		{
			currentIndex = 0;
		}

		/// <summary>
		/// Steps to the next frame, after the last back to the first. Has no visible effect while
		/// Animated is true.
		/// </summary>
		public void proceedAnimation()
		{
			currentIndex++;
			if(currentIndex >= frames.Length)
				currentIndex = 0;
		}

		/// <summary>
		/// A deep copy: changing the clone's pixels leaves this image as it is.
		/// </summary>
		public GAPIimage clone()
		{
			GAPIimage res = new GAPIimage(this, width, height);
			for(int f = 0; f < frames.Length; f++)
			{
				Array.Copy(frames[f], res.frames[f], frames[f].Length);
			}
			return res;
		}

		/// <summary>
		/// Converts every frame from 565 to 555 in place.
		/// </summary>
		public void convertTo555()
		{
			for(int f = 0; f < frames.Length; f++)
			{
				for(int i = 0; i < frames[f].Length; i++)
				{
					frames[f][i] = GAPIcolor.conv565to555(frames[f][i]);
				}
			}
		}

		/// <summary>
		/// Writes the current frame as a 24-bit .bmp file.
		/// </summary>
		public void export(string path)
		{
			ushort[] pixels = Image;
			// Every row is padded to a multiple of four bytes, and rows go bottom-up.
			int rowSize = (width * 3 + 3) & ~3;
			BinaryWriter w = new BinaryWriter(File.Create(path));
			w.Write((byte)'B');
			w.Write((byte)'M');
			w.Write(54 + rowSize * height);
			w.Write(0);
			w.Write(54);
			w.Write(40);
			w.Write(width);
			w.Write(height);
			w.Write((ushort)1);
			w.Write((ushort)24);
			w.Write(0);
			w.Write(rowSize * height);
			w.Write(2835);
			w.Write(2835);
			w.Write(0);
			w.Write(0);
			for(int y = height - 1; y >= 0; y--)
			{
				for(int x = 0; x < width; x++)
				{
					Color c = GAPIcolor.rawToColor(pixels[x + y * width]);
					w.Write(c.B);
					w.Write(c.G);
					w.Write(c.R);
				}
				for(int i = width * 3; i < rowSize; i++)
				{
					w.Write((byte)0);
				}
			}
			w.Close();
		}

		/// <summary>
		/// A copy of the area rect of every frame; rect must lie inside the image.
		/// </summary>
		public GAPIimage getPartPic(Rectangle rect)
		{
			GAPIimage res = new GAPIimage(this, rect.Width, rect.Height);
			for(int f = 0; f < frames.Length; f++)
			{
				for(int y = 0; y < rect.Height; y++)
				{
					Array.Copy(frames[f], rect.X + (rect.Y + y) * width, res.frames[f], y * rect.Width, rect.Width);
				}
			}
			return res;
		}

		/// <summary>
		/// Every frame scaled to w x h by nearest neighbour.
		/// </summary>
		public GAPIimage getResizedImage(ushort w, ushort h)
		{
			GAPIimage res = new GAPIimage(this, w, h);
			for(int f = 0; f < frames.Length; f++)
			{
				for(int y = 0; y < h; y++)
				{
					int srcRow = y * height / h * width;
					for(int x = 0; x < w; x++)
					{
						res.frames[f][x + y * w] = frames[f][x * width / w + srcRow];
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Every frame turned by a quarter, clockwise as seen on the screen or against it; width
		/// and height swap.
		/// </summary>
		public GAPIimage getRotatedBy90(bool clockwise)
		{
			GAPIimage res = new GAPIimage(this, height, width);
			for(int f = 0; f < frames.Length; f++)
			{
				for(int y = 0; y < height; y++)
				{
					for(int x = 0; x < width; x++)
					{
						// Clockwise, (x, y) goes to (height-1-y, x); against it, to (y, width-1-x).
						if(clockwise)
							res.frames[f][(height - 1 - y) + x * height] = frames[f][x + y * width];
						else
							res.frames[f][y + (width - 1 - x) * height] = frames[f][x + y * width];
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Every frame turned about its centre by radians, clockwise on the screen for positive
		/// values, at the same size. Corners turned out are cut off and uncovered pixels are
		/// Constants.TRANSP_COLOR.
		/// </summary>
		public GAPIimage getRotatedPic(FPint radians)
		{
			GAPIimage res = new GAPIimage(this, width, height);
			float sin = FPint.toFloat(FPint.sin(radians));
			float cos = FPint.toFloat(FPint.cos(radians));
			float cx = (width - 1) / 2f;
			float cy = (height - 1) / 2f;
			for(int y = 0; y < height; y++)
			{
				for(int x = 0; x < width; x++)
				{
					// Each target pixel takes the source pixel turned back by the angle.
					float dx = x - cx;
					float dy = y - cy;
					int sx = (int)Math.Floor(cos * dx + sin * dy + cx + 0.5f);
					int sy = (int)Math.Floor(-sin * dx + cos * dy + cy + 0.5f);
					bool inside = sx >= 0 && sy >= 0 && sx < width && sy < height;
					for(int f = 0; f < frames.Length; f++)
					{
						res.frames[f][x + y * width] = inside ? frames[f][sx + sy * width] : Constants.TRANSP_COLOR;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Blends other over this image in place, alpha[x, y] being other's share from 0 (this
		/// image only) to 255 (other only), each colour channel apart. Frame f of this image
		/// takes frame f of other, wrapping when other has fewer. Both images and alpha must be
		/// the same size.
		/// </summary>
		public void overlayWith(GAPIimage other, byte[,] alpha)
		{
			int redMask, greenMask;
			if(Constants.LOCAL_CODING_IS_555)
			{
				redMask = 0x7C00;
				greenMask = 0x03E0;
			}
			else
			{
				redMask = 0xF800;
				greenMask = 0x07E0;
			}
			for(int f = 0; f < frames.Length; f++)
			{
				ushort[] dest = frames[f];
				ushort[] src = other.frames[f % other.frames.Length];
				for(int y = 0; y < height; y++)
				{
					for(int x = 0; x < width; x++)
					{
						int a = alpha[x, y];
						int i = x + y * width;
						int p = dest[i];
						int q = src[i];
						dest[i] = (ushort)(
							(((p & redMask) * (255 - a) + (q & redMask) * a) / 255 & redMask) |
							(((p & greenMask) * (255 - a) + (q & greenMask) * a) / 255 & greenMask) |
							(((p & 0x1F) * (255 - a) + (q & 0x1F) * a) / 255));
					}
				}
			}
		}

		/// <summary>
		/// A tile-sized image that is transparent all over.
		/// </summary>
		public static GAPIimage getEmptyPic()
		{
			ushort[] pixels = new ushort[Constants.TILE_PIXELS_H * Constants.TILE_PIXELS_V];
			for(int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Constants.TRANSP_COLOR;
			}
			return new GAPIimage(Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V, pixels);
		}
	}
}
