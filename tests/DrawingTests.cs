using System.Drawing;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// GAPIwrap's drawing operations on the offscreen buffer, read back from the display.
	/// </summary>
	[Collection("Display")]
	public class DrawingTests
	{
		private const ushort White = 0xFFFF;

		/// <summary>
		/// The pixels of the offscreen buffer that are not black, row by row, as "x,y" keys.
		/// </summary>
		private static string drawn()
		{
			GAPIwrap.drawingDone();
			ushort[] s = GAPIwrap.grabFrame();
			string found = "";
			for (int i = 0; i < s.Length; i++)
				if (s[i] != 0)
					found += i % 240 + "," + i / 240 + " ";
			return found.Trim();
		}

		/// <summary>
		/// The pixels of outline o that lie inside clip, in the order of drawn().
		/// </summary>
		private static string outline(Rectangle o, Rectangle clip)
		{
			string found = "";
			for (int y = clip.Top; y < clip.Bottom; y++)
				for (int x = clip.Left; x < clip.Right; x++)
					if (o.Contains(x, y) && (x == o.Left || x == o.Right - 1 || y == o.Top || y == o.Bottom - 1))
						found += x + "," + y + " ";
			return found.Trim();
		}

		[Fact]
		public void OutlinesKeepInsideTheirClipAndTheScreen()
		{
			Assert.True(GAPIwrap.initGapi());
			Rectangle clip = new Rectangle(10, 20, 6, 5);
			// The clip itself; from left of and above it to inside; from left of it, or from above
			// it, to past its far sides; at its right and at its bottom border.
			Rectangle[] outlines = { clip, new Rectangle(8, 18, 5, 5), new Rectangle(8, 22, 20, 10),
				new Rectangle(12, 18, 10, 20), new Rectangle(16, 20, 5, 5), new Rectangle(10, 25, 6, 5) };
			foreach (Rectangle o in outlines)
			{
				GAPIwrap.clearBlack();
				GAPIwrap.drawRectangle(White, o.X, o.Y, o.Width, o.Height, clip);
				Assert.Equal(outline(o, clip), drawn());
				GAPIwrap.clearBlack();
				GAPIwrap.drawRectangle(White, BlendFunctions.solid, o.X, o.Y, o.Width, o.Height, clip);
				Assert.Equal(outline(o, clip), drawn());
			}

			// An outline of no height or width, given or trimmed at the screen's edge, draws nothing.
			GAPIwrap.clearBlack();
			GAPIwrap.drawRectangle(White, 10, 5, 20, 0);
			GAPIwrap.drawRectangle(White, 10, 319, 20, 5);
			GAPIwrap.drawRectangle(White, 239, 10, 5, 5);
			Assert.Equal("", drawn());
		}

		[Fact]
		public void LowLinesAndClippedMasksLandOnTheirRows()
		{
			Assert.True(GAPIwrap.initGapi());
			GAPIwrap.clearBlack();
			GAPIwrap.drawLine(White, 5, 300, 3, 0);
			Assert.Equal("5,300 6,300 7,300 8,300", drawn());

			GAPIwrap.clearBlack();
			GAPIimage mask = new GAPIimage(2, 4, new ushort[8]);
			GAPIwrap.drawMask(White, mask, 10, 10, BlendFunctions.solid, new Rectangle(0, 12, 240, 10));
			Assert.Equal("10,12 11,12 10,13 11,13", drawn());
		}

		[Fact]
		public void GrabbedRectangleIsCutToTheScreen()
		{
			Assert.True(GAPIwrap.initGapi());
			GAPIwrap.clearBlack();
			GAPIwrap.drawPic(new GAPIimage(1, 1, new[] {White}), (ushort)239, (ushort)319);
			GAPIwrap.drawingDone();
			GAPIimage grabbed = GAPIwrap.grabFrame(new Rectangle(230, 310, 20, 20));
			Assert.Equal(new[] {10, 10, 100}, new[] {grabbed.Width, grabbed.Height, grabbed.Image.Length});
			Assert.Equal(White, grabbed.Image[99]);
		}

		/// <summary>
		/// On a 5-5-5 display (as initGapi sets it up for one) the halving mask keeps each
		/// channel's bits apart.
		/// </summary>
		[Fact]
		public void BlendsOnA555DisplayKeepTheChannelsApart()
		{
			Assert.True(GAPIwrap.initGapi());
			Constants.LOCAL_CODING_IS_555 = true;
			Constants.COLOR_SemiTransAdd = 15855;
			Constants.COLOR_EdgeUnseenTransAdd = 7399;
			try
			{
				GAPIwrap.clearBlack();
				GAPIwrap.fillRectangleTransAdd(0x7FFF, 0, 0, 1, 1);
				GAPIwrap.drawGlow(new GAPIimage(1, 1, new ushort[] {0x7FFF}), 1, 0);
				GAPIwrap.drawingDone();
				ushort[] s = GAPIwrap.grabFrame();
				Assert.Equal(new ushort[] {0x3DEF, 0x3DEF}, new[] {s[0], s[1]});
			}
			finally
			{
				Assert.True(GAPIwrap.initGapi());
			}
		}
	}
}
