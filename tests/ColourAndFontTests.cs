/*
 * Pixel values are 16-bit 565 colours, and the screen buffers are 240 wide, so (x, y) is index y *
 * 240 + x. AnimatorTests shares the display's collection and checks that the animator thread can
 * start again after it ends.
 */
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// Blending, colours, fonts, particles and skins, drawn into plain buffers without the display.
	/// </summary>
	public class ColourAndFontTests
	{
		[Fact]
		public void BlendModesKeepTheChannelsApart()
		{
			Assert.Equal(0xF81E, BlendFunctions.NAND(0xF81F, 0x0001));
			Assert.Equal(0x07FF, BlendFunctions.NOR(0x07C0, 0xF800));
			// full red halves to red 15, and green and blue stay 0
			Assert.Equal(0x7800, BlendFunctions.halfAdd(0xF800, 0));
			// each channel doubles and gains one, up to its maximum
			Assert.Equal(0xFFDF, BlendFunctions.brighter(0xFFDF, 0));
			// Red 16 becomes 33, capped at 31; green 1 becomes 3 and blue 2 becomes 5.
			Assert.Equal(0xF800 | 3 << 6 | 5, BlendFunctions.brighter(0x8000 | 1 << 6 | 2, 0));
		}

		[Fact]
		public unsafe void FontDrawsLongTextsAndCharactersWithoutAGlyph()
		{
			GAPIFont font = new GAPIFont(typeof(GAPIFont).Assembly.GetManifestResourceStream("PoRoBa.ressources.myFont9.pft"));
			// Curly quotation marks, both above 255.
			string quoted = "\u201Cx\u201D";
			GAPIimage drawn = new GAPIimage(40, 20, new ushort[800]);
			GAPIimage spaced = new GAPIimage(40, 20, new ushort[800]);

			font.drawString(quoted, 1, BlendFunctions.solid, 0, 0, drawn);
			font.drawString(" x ", 1, BlendFunctions.solid, 0, 0, spaced);

			// a character above 255 has no glyph, like one with an empty slot
			Assert.Equal(spaced.Image, drawn.Image);
			// Colour 1 was drawn, so both images are not merely blank.
			Assert.Contains((ushort)1, drawn.Image);
			// Character 1 stands for a slot with no glyph.
			Assert.Equal(font.measureString("\u0001x\u0001"), font.measureString(quoted));
			Assert.Equal(quoted, font.restructText(quoted, 200, false));
			Assert.Equal(quoted, font.getFullWordsInLine(quoted, 200));
			// the fixed-size draw ends on a text of more than 255 characters
			ushort[] screen = new ushort[240 * 320];
			// Run on a background thread and joined with a timeout, so a draw that never ends
			// fails the test instead of hanging it.
			Thread draw = new Thread(() => { fixed (ushort* b = screen) font.drawString(new string('x', 300), 1, BlendFunctions.solid, 0, 0, 200, 100, b); });
			draw.IsBackground = true;
			draw.Start();
			Assert.True(draw.Join(10000));
		}

		[Fact]
		public void EveryColourIsSetOnA555Display()
		{
			Constants.LOCAL_CODING_IS_555 = true;
			try
			{
				FieldInfo[] colours = typeof(GAPIcolor).GetFields(BindingFlags.Public | BindingFlags.Static);
				foreach (FieldInfo f in colours)
					f.SetValue(null, null);
				// Emptying every public static colour and then running the static constructor
				// again rebuilds them all under the 555 flag.
				typeof(GAPIcolor).TypeInitializer.Invoke(null, null);
				foreach (FieldInfo f in colours)
					Assert.True(f.GetValue(null) != null, f.Name);
				Assert.Equal(GAPIcolor.conv565to555(64640), GAPIcolor.Orange.Color);
			}
			finally
			{
				Constants.LOCAL_CODING_IS_555 = false;
				// Rebuilt as 565 colours for the tests that follow.
				typeof(GAPIcolor).TypeInitializer.Invoke(null, null);
			}
		}

		[Fact]
		public unsafe void RoundEffectScattersAPixelAtTheCentre()
		{
			Particulator part = new Particulator(new GAPIimage(1, 1, new ushort[] {0xFFDF}), 10, 20,
				ParticleEffectType.round, (FPint)2);
			ushort[] screen = new ushort[240 * 320];

			fixed (ushort* b = screen) part.drawYourself(b);

			// The single pixel at the effect's centre (10, 20).
			Assert.Equal(0xFFDF, screen[20 * 240 + 10]);
		}

		[Fact]
		public void SkinLoadsFromAFileOpenElsewhereButNotInAnotherVersion()
		{
			string path = Path.GetTempFileName();
			string other = path + ".skn";
			using (Stream skin = typeof(SkinLoader).Assembly.GetManifestResourceStream(Constants.DEFAULT_SKIN))
			using (FileStream f = File.Create(path))
				skin.CopyTo(f);
			byte[] data = File.ReadAllBytes(path);
			// A changed first byte marks the copy as another version.
			data[0]++;
			File.WriteAllBytes(other, data);
			try
			{
				// Held open by another reader, the skin still loads.
				using (File.OpenRead(path))
					Assert.True(SkinLoader.loadSkin(path));
				Assert.False(SkinLoader.loadSkin(other));
			}
			finally
			{
				File.Delete(path);
				File.Delete(other);
			}
		}
	}

	[Collection("Display")]
	public class AnimatorTests
	{
		[Fact]
		public void StartAfterEndLeavesOneLoop()
		{
			// The private thread field, read to see which thread runs.
			FieldInfo thread = typeof(Animator).GetField("animatorThread", BindingFlags.NonPublic | BindingFlags.Static);
			Animator.startAnimator();
			Thread first = (Thread)thread.GetValue(null);

			Animator.endAnimator();
			Animator.startAnimator();
			try
			{
				// The first loop has ended and only the new thread runs.
				Assert.False(first.IsAlive);
				Assert.True(((Thread)thread.GetValue(null)).IsAlive);
			}
			finally
			{
				Animator.endAnimator();
			}
		}
	}
}
