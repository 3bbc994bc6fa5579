/*
 * Sequential-layout display description: width, height, x and y pitches, bits per pixel, pixel
 * format.
 */
namespace PoRoBa
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public class GXDisplayProperties
	{
		public uint cxWidth; 
		public uint cyHeight; 
		public int cbxPitch; 
		public int cbyPitch; 
		public int cBPP; // bits per pixel
		public uint ffFormat; 
		public GXDisplayProperties() {}
	}
}
