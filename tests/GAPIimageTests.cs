/*
 * Tests GAPIimage by building images either from pixel arrays or by writing them with write into a
 * MemoryStream and reading them back through the BinaryReader constructor. Frames are read out
 * with frame, which rewinds the image and steps through it with proceedAnimation. The checks cover
 * back-to-back reading, 5-5-5 to 5-6-5 conversion, nearest-neighbour resizing of every frame,
 * copying a part, 90° and free rotation, and alpha overlay. Constants.LOADED_CODING_IS_555 is
 * shared static state, so the test that sets it resets it in a finally block.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace PoRoBa.UnitTests
{
	public class GAPIimageTests
	{
		/// <summary>
		/// Writes images in the (BinaryReader) layout: width, height, frame count, pixels.
		/// </summary>
		private static void write(BinaryWriter w, int width, int height, params ushort[][] frames)
		{
			// All three header values and every pixel are ushorts, so a 3x2 image with two frames
			// takes 3 + 2·6 = 15 ushorts.
			w.Write((ushort)width);
			w.Write((ushort)height);
			w.Write((ushort)frames.Length);
			foreach(ushort[] frame in frames)
				foreach(ushort p in frame)
					w.Write(p);
		}

		private static GAPIimage read(int width, int height, params ushort[][] frames)
		{
			MemoryStream s = new MemoryStream();
			write(new BinaryWriter(s), width, height, frames);
			// The writer leaves the stream at its end, so the stream is moved back to 0 before the
			// constructor reads it.
			s.Position = 0;
			return new GAPIimage(new BinaryReader(s));
		}

		/// <summary>
		/// The pixels of frame f, stepped to with proceedAnimation.
		/// </summary>
		private static ushort[] frame(GAPIimage img, int f)
		{
			// Animation is turned off and the image rewound before stepping, so the frame returned
			// depends only on f and not on earlier calls.
			img.Animated = false;
			img.rewind();
			for(int i = 0; i < f; i++)
				img.proceedAnimation();
			return img.Image;
		}

		[Fact]
		public void BinaryReaderReadsImagesBackToBack()
		{
			MemoryStream s = new MemoryStream();
			BinaryWriter w = new BinaryWriter(s);
			write(w, 3, 2, new ushort[] {1, 2, 3, 4, 5, 6}, new ushort[] {7, 8, 9, 10, 11, 12});
			write(w, 1, 1, new ushort[] {13});
			// A marker after both images: reading it back below shows that each constructor took
			// exactly its own bytes and no more.
			w.Write((ushort)0xBEEF);
			s.Position = 0;
			BinaryReader r = new BinaryReader(s);

			GAPIimage a = new GAPIimage(r);
			GAPIimage b = new GAPIimage(r);

			Assert.Equal(new[] {3, 2, 2}, new[] {a.Width, a.Height, a.AnimationSteps});
			Assert.Equal(new ushort[] {1, 2, 3, 4, 5, 6}, frame(a, 0));
			Assert.Equal(new ushort[] {7, 8, 9, 10, 11, 12}, frame(a, 1));
			Assert.Equal(new ushort[] {13}, frame(b, 0));
			Assert.Equal(0xBEEF, r.ReadUInt16());
		}

		[Fact]
		public void BinaryReaderConverts555To565()
		{
			Constants.LOADED_CODING_IS_555 = true;
			try
			{
				// 0x7FFF sets all five bits of each 5-5-5 channel. In 5-6-5, red moves up one bit,
				// green becomes 111110 and blue stays: 11111 111110 11111 = 0xFFDF. 0x001F is blue
				// only and is unchanged.
				Assert.Equal(new ushort[] {0xFFDF, 0x001F}, read(2, 1, new ushort[] {0x7FFF, 0x001F}).Image);
			}
			finally
			{
				// Reset here because the flag is static and would change how later tests load
				// images.
				Constants.LOADED_CODING_IS_555 = false;
			}
		}

		[Fact]
		public void ResizeScalesEveryFrameByNearestNeighbour()
		{
			GAPIimage img = read(2, 2, new ushort[] {1, 2, 3, 4}, new ushort[] {5, 6, 7, 8});

			// Going from 2x2 to 4x3, each source column is doubled and the three target rows take
			// source rows 0, 0 and 1. Shrinking the 4x2 image to 2x1 keeps columns 0 and 2 of row
			// 0, which gives 1 and 3.
			GAPIimage big = img.getResizedImage(4, 3);
			GAPIimage small = read(4, 2, new ushort[] {1, 2, 3, 4, 5, 6, 7, 8}).getResizedImage(2, 1);

			Assert.Equal(new[] {4, 3, 2}, new[] {big.Width, big.Height, big.AnimationSteps});
			Assert.Equal(new ushort[] {1, 1, 2, 2, 1, 1, 2, 2, 3, 3, 4, 4}, frame(big, 0));
			Assert.Equal(new ushort[] {5, 5, 6, 6, 5, 5, 6, 6, 7, 7, 8, 8}, frame(big, 1));
			Assert.Equal(new ushort[] {1, 3}, small.Image);
		}

		[Fact]
		public void PartPicCopiesTheRectangle()
		{
			ushort[] px = {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11};
			GAPIimage part = new GAPIimage(4, 3, px).getPartPic(new Rectangle(1, 1, 2, 2));

			// Rectangle (1,1,2,2) of a 4-wide image covers indices 5, 6, 9 and 10. Writing 99 into
			// the part while px[5] stays 5 shows the part does not share the source array.
			part.Image[0] = 99;

			Assert.Equal(new[] {2, 2}, new[] {part.Width, part.Height});
			Assert.Equal(new ushort[] {99, 6, 9, 10}, part.Image);
			Assert.Equal(5, px[5]);
		}

		[Theory]
		[InlineData(true, new ushort[] {3, 0, 4, 1, 5, 2})]
		[InlineData(false, new ushort[] {2, 5, 1, 4, 0, 3})]
		public void RotateBy90TurnsAndSwapsSize(bool clockwise, ushort[] expected)
		{
			// Turning rows [0 1 2] [3 4 5] clockwise gives a 2-wide image whose rows read 3 0, 4
			// 1, 5 2. Counter-clockwise gives 2 5, 1 4, 0 3.
			GAPIimage img = new GAPIimage(3, 2, new ushort[] {0, 1, 2, 3, 4, 5}).getRotatedBy90(clockwise);

			Assert.Equal(new[] {2, 3}, new[] {img.Width, img.Height});
			Assert.Equal(expected, img.Image);
		}

		[Fact]
		public void RotatedPicTurnsClockwiseAndClearsUncoveredPixels()
		{
			ushort[] px = new ushort[25];
			for(int i = 0; i < px.Length; i++)
				px[i] = (ushort)(i + 1);
			GAPIimage img = new GAPIimage(5, 5, px);

			// 0.785398 is about π/4. A 5x5 picture turned by an eighth leaves corner 0 uncovered,
			// so it becomes TRANSP_COLOR, while centre pixel 12 stays in place.
			GAPIimage quarter = img.getRotatedPic(FPint.PI_HALF);
			GAPIimage eighth = img.getRotatedPic(new FPint(0.785398f));

			Assert.Equal(img.getRotatedBy90(true).Image, quarter.Image);
			Assert.Equal(Constants.TRANSP_COLOR, eighth.Image[0]);
			Assert.Equal(px[12], eighth.Image[12]);
		}

		[Fact]
		public void OverlayBlendsEachChannelByAlpha()
		{
			// 565: full red under full blue, with alpha 0, 255 and 128 for the blue.
			GAPIimage red = read(3, 1, new ushort[] {0xF800, 0xF800, 0xF800}, new ushort[] {0, 0, 0});
			GAPIimage blue = new GAPIimage(3, 1, new ushort[] {0x001F, 0x001F, 0x001F});

			// The alpha array is indexed [x, y], one value per pixel of the 3x1 row. At alpha 128,
			// red becomes 31·127/255 ≈ 15 and blue 31·128/255 ≈ 15, both rounded down. In the
			// second frame only blue's 15 shows, so the overlay reaches every frame.
			red.overlayWith(blue, new byte[,] {{0}, {255}, {128}});

			Assert.Equal(new ushort[] {0xF800, 0x001F, 15 << 11 | 15}, frame(red, 0));
			Assert.Equal(new ushort[] {0, 0x001F, 15}, frame(red, 1));
		}
	}
}
