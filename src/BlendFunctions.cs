using System;

namespace PoRoBa {
	/// <summary>
	/// Pixels are 16-bit: red in bits 11-15 (mask 63488), green in bits 6-10 (mask 1984), blue in
	/// bits 0-4 (mask 31). Bit 5 is outside every channel mask.
	/// </summary>
	public abstract class BlendFunctions {
		// these semi-transparency codes can be called.
		// note: you instantiate the call by BlendFunctions.solid(sourceRGB, targetRGB) for instance.
		public static BlendFunction solid = new BlendFunction(solidPainting);
		public static BlendFunction blend = new BlendFunction(semiTransBlend);
		public static BlendFunction add = new BlendFunction(semiTransAdd);
		public static BlendFunction halfAdd = new BlendFunction(semiTransHalfAdd);
		public static BlendFunction sub = new BlendFunction(semiTransSub);
		public static BlendFunction darker = new BlendFunction(darken);
		public static BlendFunction brighter = new BlendFunction(brighten);
		public static BlendFunction AND = new BlendFunction(semiTransAND);
		public static BlendFunction OR = new BlendFunction(semiTransOR);
		public static BlendFunction NOR = new BlendFunction(semiTransNOR);
		public static BlendFunction XOR = new BlendFunction(semiTransXOR);
		public static BlendFunction NAND = new BlendFunction(semiTransNAND);
		public static BlendFunction invert = new BlendFunction(invertize);
		public static BlendFunction transparent = new BlendFunction(fullyTransparent);

		private static UInt16 nuR, nuG, nuB, temp;

		static private UInt16 fullyTransparent(UInt16 sourceRGB, UInt16 targetRGB){
			return sourceRGB;
		}

		static private UInt16 semiTransBlend(UInt16 sourceRGB, UInt16 targetRGB){
			// After the shift, the mask 31695 keeps red bits 11-14, green 6-9 and blue 0-3. This
			// drops the bit each channel receives from the field above, so the halves add without
			// carrying between channels. Example: 0xFFFF with 0xFFFF gives 0x7BCF + 0x7BCF =
			// 0xF79E.
			return (UInt16)((sourceRGB >> 1 & 31695) + (targetRGB >> 1 & 31695));
		}

		static private UInt16 semiTransAdd(UInt16 sourceRGB, UInt16 targetRGB){
			temp = (UInt16)(sourceRGB & 63488);	// filter red.
			// Red sits in the top bits, so overflow wraps the 16-bit sum. A wrapped result is
			// smaller than either operand, which is how the next line detects it.
			nuR	= (UInt16)(temp + (targetRGB & 63488));	// fade off any overflow.
			if (nuR < temp) nuR = 63488;

			nuG = (UInt16)((sourceRGB & 1984) + (targetRGB & 1984));	// filter green.
			// Green and blue cannot wrap here, so they are capped against their own field maximum
			// instead.
			if (nuG > 1984) nuG = 1984;

			nuB = (UInt16)((sourceRGB & 31) + (targetRGB & 31));	// filter blue.
			if (nuB > 31) nuB = 31;

			return (UInt16)(nuR | nuG | nuB);
		}

		static private UInt16 semiTransHalfAdd(UInt16 sourceRGB, UInt16 targetRGB){
			sourceRGB = (UInt16)(sourceRGB >> 1 & 31695);	// take rgb/2 as blend does, so no bit spills into the next channel.
			temp = (UInt16)(sourceRGB & 63488);	// filter red.
			nuR	= (UInt16)(temp + (targetRGB & 63488));	// fade off any overflow.
			if (nuR < temp) nuR = 63488;

			nuG = (UInt16)((sourceRGB & 1984) + (targetRGB & 1984));	// filter green.
			if (nuG > 1984) nuG = 1984;

			nuB = (UInt16)((sourceRGB & 31) + (targetRGB & 31));	// filter blue.
			if (nuB > 31) nuB = 31;
			
			return (UInt16)(nuR | nuG | nuB);
		}

		static private UInt16 semiTransSub(UInt16 sourceRGB, UInt16 targetRGB){
			nuR	= (UInt16)((sourceRGB & 63488) - (targetRGB & 63488));	// fade off any overflow.
			if (nuR > sourceRGB) nuR = 0; else nuR &= 63488;

			// A negative difference wraps to a value above the field maximum, so that case is
			// clamped to zero.
			nuG = (UInt16)((sourceRGB & 1984) - (targetRGB & 1984));	// filter green.
			if (nuG > 1984) nuG = 0; else nuG &= 1984;

			nuB = (UInt16)((sourceRGB & 31) - (targetRGB & 31));	// filter blue.
			if (nuB > 31) nuB = 0; else nuB &= 31;

			return (UInt16)(nuR | nuG | nuB);
		}

		static private UInt16 darken(UInt16 sourceRGB, UInt16 targetRGB){
			return (UInt16)(sourceRGB >> 1 & 31695);	// take rgb/2:  adjust carried colors into rgb/2 equivalents.
		}

		static private UInt16 brighten(UInt16 sourceRGB, UInt16 targetRGB){
			// Doubles each channel, then adds one to it (2113 holds one in each channel), both
			// capped at the field maximum as in add.
			return semiTransAdd(semiTransAdd(sourceRGB, sourceRGB), 2113);
		}

		static private UInt16 solidPainting(UInt16 sourceRGB, UInt16 targetRGB){
			return targetRGB;
		}

		static private UInt16 semiTransAND(UInt16 sourceRGB, UInt16 targetRGB){
			return (UInt16)(sourceRGB & targetRGB);
		}

		static private UInt16 semiTransNAND(UInt16 sourceRGB, UInt16 targetRGB){
			return (UInt16)(sourceRGB & ~targetRGB);
		}

		static private UInt16 semiTransOR(UInt16 sourceRGB, UInt16 targetRGB){
			return (UInt16)(sourceRGB | targetRGB);
		}

		static private UInt16 semiTransNOR(UInt16 sourceRGB, UInt16 targetRGB){
			return (UInt16)(sourceRGB | ~targetRGB);
		}

		static private UInt16 semiTransXOR(UInt16 sourceRGB, UInt16 targetRGB){
			return (UInt16)(sourceRGB ^ targetRGB);
		}

		static private UInt16 invertize(UInt16 sourceRGB, UInt16 targetRGB){
			// Flips all 16 bits, including bit 5.
			return (UInt16)(sourceRGB ^ 65535);
		}
	}
}
