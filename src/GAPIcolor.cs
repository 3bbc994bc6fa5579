/*
 * Holds a display color as one or more raw 16-bit pixel values in either 555 or 565 layout, chosen
 * by Constants.LOCAL_CODING_IS_555, and offers static conversions between those layouts and
 * System.Drawing.Color. Color returns the value to draw. While Animated is set, which is the
 * default, it picks an entry by Animator's tick count for Delay; otherwise it returns the entry
 * that update() steps through. Values read from a game file are converted when the file's coding
 * differs from the local one. The static constructor fills the named palette once, from one of two
 * tables, according to the local coding.
 */
using System.Drawing;
using System.IO;
using PoRoBa;

namespace PoRoBa
{
	/// <summary>
	/// Beschreibt eine bestimmte Farbe
	/// Grundlegende Klasse für die gesamte Darstellung am PPC
	/// </summary>
	public class GAPIcolor : IAnimatable
	{
		/// <summary>
		/// Raw pixel values in the local coding; entries after the first are frames that Color
		/// cycles through. An empty array makes both Color and FirstColor throw.
		/// </summary>
		protected ushort[] colors;

		/// <summary>
		/// Read by Color only while animated is false; update() advances it and wraps it.
		/// </summary>
		protected byte currentIndex;

		public static GAPIcolor Black;
		public static GAPIcolor BlackGray;
		public static GAPIcolor DarkGray;
		public static GAPIcolor Gray;
		public static GAPIcolor LightGray;
		public static GAPIcolor White;
		public static GAPIcolor Red;
		public static GAPIcolor Blue;
		public static GAPIcolor Green;
		public static GAPIcolor Yellow;

		public static GAPIcolor Brown;
		public static GAPIcolor Gold;
		public static GAPIcolor Violet;
		public static GAPIcolor Orange;
		public static GAPIcolor DarkGreen;
		public static GAPIcolor DarkOrange;
		public static GAPIcolor DarkBrown;
		public static GAPIcolor DarkBlue;
		public static GAPIcolor DarkViolet;
		public static GAPIcolor LightGreen;
		public static GAPIcolor LightBlue;
		public static GAPIcolor LightYellow;
		public static GAPIcolor LightRed;
		public static GAPIcolor LightViolet;

		public static GAPIcolor GrayRed;
		public static GAPIcolor GrayYellow;
		public static GAPIcolor GrayGreen;
		public static GAPIcolor GrayCyan;
		public static GAPIcolor GrayBlue;
		public static GAPIcolor GrayMagenta;

		public static GAPIcolor YellowWhite;
		public static GAPIcolor DynRed;
		public static GAPIcolor DynBlue;
		public static GAPIcolor DynGreen;
		public static GAPIcolor DynYellow;
		public static GAPIcolor DynGray;

		public static GAPIcolor FadingGreen;

		public static GAPIcolor Rainbow;

		public ushort Color
		{
			get
			{
				if(animated)
				{
					// The tick count for delay, taken modulo the length, picks the entry, so a
					// one-entry color always yields that entry and an eight-entry color repeats
					// every eight ticks.
					return colors[Animator.getTix(delay) % colors.Length];
				}
				else
				{
					return colors[currentIndex];
				}
			}
		}

		/// <summary>
		/// Always the first entry, ignoring both animation and currentIndex, for callers that need
		/// a value that does not change between reads.
		/// </summary>
		public ushort FirstColor
		{
			get
			{
				return colors[0];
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
		/// Used only as the argument to Animator.getTix when Color is read in animated mode.
		/// </summary>
		protected ushort delay = 0;
		/// <summary>
		/// Defaults to true, so every color reads through Animator unless Animated is cleared,
		/// including the one-entry palette colors.
		/// </summary>
		protected bool animated = true;

		/// <summary>
		/// Konstruktor für eine Farbe mit mehreren Farbwerten
		/// alle Farbwerte sind bereits als 565-codierte ushorts darzustellen
		/// per Default wird die erste Farbe angenommen
		/// </summary>
		/// <param name="colors">565-codierte ushorts, die die Farbe ausmachen</param>
		public GAPIcolor(params ushort[] colors)
		{
			// The caller's array is kept by reference, so later changes to it change this color.
			// The values are not converted to the local coding.
			this.colors = colors;
			currentIndex = 0;
		}

		/// <summary>
		/// Each Color is packed with colorToRaw, so the result is in the local coding.
		/// </summary>
		public GAPIcolor(params Color[] colors)
		{
			this.colors = new ushort[colors.Length];
			for(int i = 0; i < colors.Length; i++)
			{
				this.colors[i] = colorToRaw(colors[i]);
			}
			currentIndex = 0;
		}

		/// <summary>
		/// The components go through Color.FromArgb, so values outside 0 to 255 throw there before
		/// any packing.
		/// </summary>
		public GAPIcolor(int r, int g, int b)
		{
			colors = new ushort[1];
			colors[0] = colorToRaw(System.Drawing.Color.FromArgb(r,g,b));
			currentIndex = 0;
		}

		/// <summary>
		/// Erstellt die Farbe zeitgerecht nach dem BinaryReader der SPiel- und Editor-Datei codiert
		/// </summary>
		/// <param name="r">BinaryReader der SpielDatei</param>
		public GAPIcolor(BinaryReader r)
		{
			// The stream holds a 16-bit count followed by that many raw values; a count of 0 gives
			// an empty color.
			colors = new ushort[r.ReadUInt16()];
			// Values are stored as read when the file coding and the local coding agree, and are
			// converted one by one otherwise.
			if(Constants.LOCAL_CODING_IS_555 == Constants.LOADED_CODING_IS_555)
			{
				for(int i = 0; i < colors.Length; i++)
				{
					colors[i] = r.ReadUInt16();
				}
			}
			else
			{
				if(Constants.LOCAL_CODING_IS_555)
				{
					for(int i = 0; i < colors.Length; i++)
					{
						colors[i] = conv565to555(r.ReadUInt16());
					}
				}
				else
				{
					for(int i = 0; i < colors.Length; i++)
					{
						colors[i] = conv555to565(r.ReadUInt16());
					}
				}
			}
			currentIndex = 0;
		}

		/// <summary>
		/// wechselt einfach zur nächsten Farbe des ushort[]-Arrays
		/// </summary>
		public void update()
		{
			currentIndex++;
			// Resets to 0 after the last entry, so a three-entry color steps 0, 1, 2, 0.
			if(!(currentIndex < colors.Length))
				currentIndex = 0;
		}

		/// <summary>
		/// Mask 32736 keeps the red and green bits 5–14, and shifting them up one moves them to
		/// bits 6–15. The blue bits 0–4 are copied unchanged, so green's new low bit is 0. For
		/// example, 32767 gives 65472 | 31 = 65503, the 565 White entry.
		/// </summary>
		public static ushort conv555to565(ushort so)
		{
			ushort dest = 0;
			//rgb -> 565
			dest = (ushort)((so & 32736) << 1);
			dest |= (ushort)(so & 31);
			return dest;
		}

		/// <summary>
		/// Mask 65472 keeps bits 6–15, and shifting down one puts them at bits 5–14 and drops
		/// green's lowest bit. Blue is then copied. For example, 65503 gives 32736 | 31 = 32767.
		/// </summary>
		public static ushort conv565to555(ushort so)
		{
			ushort dest = 0;
			dest = (ushort)((so & 65472) >> 1);
			dest |= (ushort)(so & 31);
			return dest;
		}

		/// <summary>
		/// Erstellt einen ushort aus einem System.Drawing.Color, dem ushort ist je nach System 555 oder 565 codiert
		/// 5bits Rot, LOCAL_CODING_IS_555: 5bits Grün sonst 6bits, 5bits Blau
		/// </summary>
		/// <param name="col">Farbe, deren ushort ermittelt werden soll</param>
		/// <returns></returns>
		public static ushort colorToRaw(Color col)
		{
			// Each channel keeps its top five bits. In 565, green goes to bits 6–10 and bit 5
			// stays zero, the same layout conv555to565 produces. For example, 255,255,255 gives
			// 31<<11 | 31<<6 | 31 = 65503 in 565 and 32767 in 555.
			if(Constants.LOCAL_CODING_IS_555)
			{
				return (ushort)(col.R >> 3 << 10 | col.G >> 3 << 5 | col.B >> 3);
			}
			else
			{
				return (ushort)(col.R >> 3 << 11 | col.G >> 3 << 6 | col.B >> 3);
			}
		}

		/// <summary>
		/// Reverses colorToRaw by shifting each five-bit field back up by three, so every channel
		/// tops out at 248; white 65503 returns 248,248,248. In 565, mask 1984 reads green from
		/// bits 6–10 and ignores bit 5.
		/// </summary>
		public static Color rawToColor(ushort ucol)
		{
			int red, green,  blue;
			if(Constants.LOCAL_CODING_IS_555)
			{
				// The shifts apply before the & 255, which drops bit 15, so a 555 value with bit
				// 15 set, such as 65535, still gives red 248.
				red = ucol >> 10 << 3 & 255;
				green = ((ucol&992)>>5) << 3;
				blue = ((ucol&31) << 3);
				return System.Drawing.Color.FromArgb(red,green,blue);
			}
			else
			{
				red = ucol >> 11 << 3 & 255;
				green = ((ucol&1984)>>6) << 3;
				blue = ((ucol&31) << 3);
				return System.Drawing.Color.FromArgb(red,green,blue);
			}
		}

		/// <summary>
		/// Berechnet die Hintergrundfarbe wie sie im Bitmap in der gAPI codiert wäre
		/// </summary>
		/// <returns>Hintergrundfarbe in int</returns>
		public static uint getDesktopColor(ushort ucol)
		{
			// Unpacks a 555 value the way rawToColor does and adds alpha 255 (-16777216 is
			// 0xFF000000) to form an ARGB value. In 565 mode the result is 0.
			if(Constants.LOCAL_CODING_IS_555)
			{
				int red = (ucol >> 10) << 3 & 255;
				int green = ((ucol&992)>>5) << 3;
				int blue = (ucol&31) << 3;
				return (uint)(-16777216+(red<<16)+(green<<8)+blue);
			}
			else
				return 0;
		}

		/// <summary>
		/// Berechnet die Hintergrundfarbe wie sie im Bitmap in der gAPI codiert wäre
		/// </summary>
		/// <returns>Hintergrundfarbe in int</returns>
		public static Color getDesktopColorCol(ushort ucol)
		{
			// Uses the same unpacking as getDesktopColor but returns a Color; in 565 mode it
			// returns Color.Gold instead.
			if(Constants.LOCAL_CODING_IS_555)
			{
				int red = (ucol >> 10) << 3 & 255;
				int green = ((ucol&992)>>5) << 3;
				int blue = (ucol&31) << 3;
				return System.Drawing.Color.FromArgb(red,green,blue);
			}
			else
				return System.Drawing.Color.Gold;
		}

		/// <summary>
		/// Complements all 16 bits of every entry, so in 555 bit 15 becomes set. The new color
		/// starts with animation on and delay 0, whatever the source had.
		/// </summary>
		public static GAPIcolor getInverse(GAPIcolor source)
		{
			ushort[] destCols = new ushort[source.colors.Length];
			for(int i = 0; i < source.colors.Length; i++)
			{
				destCols[i] = (ushort)(source.colors[i] ^ 0xFFFF);
			}
			return new GAPIcolor(destCols);
		}

		/// <summary>
		/// Runs once before the class is first used, so the palette follows the coding in effect at
		/// that moment. Entries with several values, such as YellowWhite, the Dyn colors,
		/// FadingGreen and Rainbow, cycle while animated. The two tables differ in entry count only
		/// for YellowWhite, which has two values in 555 and eight in 565.
		/// </summary>
		static GAPIcolor()
		{
			if(Constants.LOCAL_CODING_IS_555)
			{
				//black
				Black =			new GAPIcolor(new ushort[] {0});
				BlackGray =		new GAPIcolor(new ushort[] {3171});
				DarkGray =		new GAPIcolor(new ushort[] {7399});
				Gray =			new GAPIcolor(new ushort[] {15855});
				LightGray =		new GAPIcolor(new ushort[] {25368});
				White =			new GAPIcolor(new ushort[] {32767});

				Red =			new GAPIcolor(new ushort[] {31744});
				Green =			new GAPIcolor(new ushort[] {992});
				Blue =			new GAPIcolor(new ushort[] {31});
				Yellow =		new GAPIcolor(new ushort[] {32736});

				Brown =			new GAPIcolor(new ushort[] {16384});
				Gold =			new GAPIcolor(new ushort[] {32544});
				Violet =		new GAPIcolor(new ushort[] {24607});
				Orange =		new GAPIcolor(new ushort[] {32320});
				DarkGreen =		new GAPIcolor(new ushort[] {512});
				DarkOrange =	new GAPIcolor(new ushort[] {18816});
				DarkBrown =		new GAPIcolor(new ushort[] {8192});
				DarkBlue =		new GAPIcolor(new ushort[] {16});
				DarkViolet =	new GAPIcolor(new ushort[] {24592});
				LightGreen =	new GAPIcolor(new ushort[] {26617});
				LightBlue =		new GAPIcolor(new ushort[] {26399});
				LightYellow =	new GAPIcolor(new ushort[] {32760});
				LightRed =		new GAPIcolor(new ushort[] {32503});
				LightViolet =	new GAPIcolor(new ushort[] {30367});

				GrayRed =		new GAPIcolor(new ushort[] {26095});
				GrayYellow =	new GAPIcolor(new ushort[] {26415});
				GrayGreen =		new GAPIcolor(new ushort[] {16175});
				GrayCyan =		new GAPIcolor(new ushort[] {16185});
				GrayBlue =		new GAPIcolor(new ushort[] {15865});
				GrayMagenta =	new GAPIcolor(new ushort[] {26105});

				YellowWhite =	new GAPIcolor(new ushort[] {32736, 65535});
				DynRed = new GAPIcolor(new ushort[]
					{26624, 31744, 31909, 31744});
				DynBlue = new GAPIcolor(new ushort[]
					{26, 26, 31, 31, 5311, 5311, 31, 31});
				DynGreen = new GAPIcolor(new ushort[]
					{832, 992, 6117, 992});
				DynYellow = new GAPIcolor(new ushort[]
					{27456, 32736, 32741, 32736});
				DynGray = new GAPIcolor(new ushort[]
					{22197, 15855, 9513, 15855});

				FadingGreen = new GAPIcolor(new ushort[]
					{992, 736, 480, 224, 0, 224, 480, 736});

				Rainbow =		new GAPIcolor(new ushort[]
					{31744, 32000, 32256, 32480, 32736, 24544, 17376, 9184,
					992, 1000, 1008, 1015, 1023, 767, 543, 287,
					31, 8223, 16415, 23583, 31775, 31767, 31760});
			}
			else
			{
				//black
				Black =			new GAPIcolor(new ushort[] {0});
				BlackGray =		new GAPIcolor(new ushort[] {6339});
				DarkGray =		new GAPIcolor(new ushort[] {14791});
				Gray =			new GAPIcolor(new ushort[] {31695});
				LightGray =		new GAPIcolor(new ushort[] {50712});
				White =			new GAPIcolor(new ushort[] {65503});

				Red =			new GAPIcolor(new ushort[] {63488});
				Green =			new GAPIcolor(new ushort[] {1984});
				Blue =			new GAPIcolor(new ushort[] {31});
				Yellow =		new GAPIcolor(new ushort[] {65472});

				Brown =			new GAPIcolor(new ushort[] {32768});
				Gold =			new GAPIcolor(new ushort[] {65217});
				Violet =		new GAPIcolor(new ushort[] {49183});
				Orange =		new GAPIcolor(new ushort[] {64640});
				DarkGreen =		new GAPIcolor(new ushort[] {1024});
				DarkOrange =	new GAPIcolor(new ushort[] {37632});
				DarkBrown =		new GAPIcolor(new ushort[] {16384});
				DarkBlue =		new GAPIcolor(new ushort[] {16});
				DarkViolet =	new GAPIcolor(new ushort[] {12304});
				LightGreen =	new GAPIcolor(new ushort[] {53209});
				LightBlue =		new GAPIcolor(new ushort[] {52767});
				LightYellow =	new GAPIcolor(new ushort[] {65496});
				LightRed =		new GAPIcolor(new ushort[] {64983});
				LightViolet =	new GAPIcolor(new ushort[] {60703});

				GrayRed =		new GAPIcolor(new ushort[] {52175});
				GrayYellow =	new GAPIcolor(new ushort[] {52815});
				GrayGreen =		new GAPIcolor(new ushort[] {32335});
				GrayCyan =		new GAPIcolor(new ushort[] {32345});
				GrayBlue =		new GAPIcolor(new ushort[] {31705});
				GrayMagenta =	new GAPIcolor(new ushort[] {52185});

				YellowWhite =	new GAPIcolor(new ushort[] {65472, 65476, 65484, 65494, 65498, 65494, 65484, 65476});
				DynRed = new GAPIcolor(new ushort[]
					{53248, 63488, 63813, 63488});
				DynBlue = new GAPIcolor(new ushort[]
					{26, 26, 31, 31, 10591, 10591, 31, 31});
				DynGreen = new GAPIcolor(new ushort[]
					{1664, 1984, 12229, 1984});
				DynYellow = new GAPIcolor(new ushort[]
					{54912, 65472, 65477, 65472});
				DynGray = new GAPIcolor(new ushort[]
					{44373, 31695, 19017, 31695});

				FadingGreen = new GAPIcolor(new ushort[]
					{1984, 1472, 960, 448, 0, 448, 960, 1472});

				Rainbow =		new GAPIcolor(new ushort[]
					{63488, 64000, 64512, 64960, 65472, 49088, 34752, 18368,
					1984, 1992, 2000, 2007, 2015, 1503, 1055, 543,
					31, 16415, 32799, 47135, 63519, 63511, 63504});
			}
		}
	}
}
