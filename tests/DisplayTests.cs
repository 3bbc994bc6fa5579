/*
 * Builds small pictures from bytes in GAPIimage's reader layout, draws them through GAPIwrap, and
 * reads the display back with grabFrame as a 240-wide array. The screenshot test finds its bitmap
 * as the one file that is new after the call, and deletes it afterwards.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// Drawing through GAPIwrap onto the device stand-in's display and reading it back, and
	/// GAPIwrap.screenShot writing it as screenshotN.bmp in the working folder.
	/// </summary>
	[Collection("Display")]
	public class DisplayTests
	{
		/// <summary>
		/// A one-frame picture read from a stream in the (BinaryReader) layout.
		/// </summary>
		private static GAPIimage read(int width, int height, params ushort[] pixels)
		{
			MemoryStream s = new MemoryStream();
			BinaryWriter w = new BinaryWriter(s);
			// Width, height and a frame count of 1, followed by the pixels row by row.
			w.Write((ushort)width); w.Write((ushort)height); w.Write((ushort)1);
			foreach(ushort p in pixels) w.Write(p);
			s.Position = 0;
			return new GAPIimage(new BinaryReader(s));
		}

		[Fact]
		public void PictureReadFromAStreamReachesTheDisplay()
		{
			ushort[] pixels = {0xF800, 0x07E0, 0x001F, 0xFFFF, 0x1234, 0x8410};
			GAPIimage pic = read(3, 2, pixels);

			Assert.True(GAPIwrap.initGapi());
			GAPIwrap.clearBlack();
			GAPIwrap.drawPic(pic, (ushort)10, (ushort)20);
			GAPIwrap.drawingDone();
			ushort[] screen = GAPIwrap.grabFrame();
			for(int y = 0; y < 2; y++)
				for(int x = 0; x < 3; x++)
					Assert.Equal(pixels[y * 3 + x], screen[(20 + y) * 240 + 10 + x]);
			// The column just right of the 3-pixel-wide picture stays black.
			Assert.Equal(0, screen[20 * 240 + 13]);

			// Only the given rectangle is copied.
			GAPIwrap.clearBlack();
			// The cleared frame is copied only at (10,20) and (11,20).
			GAPIwrap.drawingDone(new Rectangle(10, 20, 2, 1));
			screen = GAPIwrap.grabFrame();
			Assert.Equal(0, screen[20 * 240 + 11]);
			// Outside the rectangle the display keeps the previous frame's blue pixel.
			Assert.Equal(0x001F, screen[20 * 240 + 12]);
		}

		[Fact]
		public void ScreenshotIsABitmapOfTheDisplay()
		{
			GAPIimage pic = read(2, 2, 0xF800, 0x07E0, 0x001F, 0xFFFF);
			// The expected bitmap colours for full red, green, blue and white.
			Color[] colors = {Color.FromArgb(248, 0, 0), Color.FromArgb(0, 248, 0),
				Color.FromArgb(0, 0, 248), Color.FromArgb(248, 248, 248)};

			Assert.True(GAPIwrap.initGapi());
			GAPIwrap.clearBlack();
			GAPIwrap.drawPic(pic, (ushort)0, (ushort)0);
			// The lower right corner of the 240x320 display.
			GAPIwrap.drawPic(pic, (ushort)238, (ushort)318);
			GAPIwrap.drawingDone();

			string[] before = Directory.GetFiles(".", "screenshot*.bmp");
			GAPIwrap.screenShot();
			string[] written = Directory.GetFiles(".", "screenshot*.bmp");
			Assert.Equal(before.Length + 1, written.Length);
			string file = written.Except(before).Single();
			try
			{
				using (Bitmap shot = new Bitmap(file))
				{
					Assert.Equal(new Size(240, 320), shot.Size);
					for (int i = 0; i < 4; i++)
					{
						Assert.Equal(colors[i].ToArgb(), shot.GetPixel(i % 2, i / 2).ToArgb());
						Assert.Equal(colors[i].ToArgb(), shot.GetPixel(238 + i % 2, 318 + i / 2).ToArgb());
					}
					// Cleared areas next to the picture and at the centre are black.
					Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(2, 0).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(120, 160).ToArgb());
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
