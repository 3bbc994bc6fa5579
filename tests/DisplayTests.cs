using System.Drawing;
using System.IO;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// Drawing through GAPIwrap onto the device stand-in's display and reading it back.
	/// </summary>
	[Collection("Display")]
	public class DisplayTests
	{
		[Fact]
		public void PictureReadFromAStreamReachesTheDisplay()
		{
			MemoryStream s = new MemoryStream();
			BinaryWriter w = new BinaryWriter(s);
			w.Write((ushort)3); w.Write((ushort)2); w.Write((ushort)1);
			ushort[] pixels = {0xF800, 0x07E0, 0x001F, 0xFFFF, 0x1234, 0x8410};
			foreach(ushort p in pixels) w.Write(p);
			s.Position = 0;
			GAPIimage pic = new GAPIimage(new BinaryReader(s));

			Assert.True(GAPIwrap.initGapi());
			GAPIwrap.clearBlack();
			GAPIwrap.drawPic(pic, (ushort)10, (ushort)20);
			GAPIwrap.drawingDone();
			ushort[] screen = GAPIwrap.grabFrame();
			for(int y = 0; y < 2; y++)
				for(int x = 0; x < 3; x++)
					Assert.Equal(pixels[y * 3 + x], screen[(20 + y) * 240 + 10 + x]);
			Assert.Equal(0, screen[20 * 240 + 13]);

			// Only the given rectangle is copied.
			GAPIwrap.clearBlack();
			GAPIwrap.drawingDone(new Rectangle(10, 20, 2, 1));
			screen = GAPIwrap.grabFrame();
			Assert.Equal(0, screen[20 * 240 + 11]);
			Assert.Equal(0x001F, screen[20 * 240 + 12]);
		}
	}
}
