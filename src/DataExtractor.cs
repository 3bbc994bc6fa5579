using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using PoRoBa.gameMenu;

namespace PoRoBa 
{
	/// <summary>
	/// This class provides methods to get data assets from a *.rbu-file.
	/// Although stored within the executable, it is refered to by the file-terminology.
	/// </summary>
	public class DataExtractor {

		private static string dataFilePath;
		private static GAPIimage[] pix;
		private static GAPIFont[] fonts;
		private static GAPIcolor[] colors;
		private static byte[][,] gradients;
		private static GAPIimage fakePic;


		/// <summary>
		/// Returns an image by index
		/// </summary>
		/// <param name="index">Index of the image within the *.rbu file.</param>
		/// <returns>an image! (* ~ * )</returns>
		public static GAPIimage getPic(int index) 
		{
			// Requests before any file is loaded, or past the last image, get the blank
			// placeholder instead of an exception. A negative index is not caught here and still
			// throws.
			if(pix == null || index >= pix.Length) {return fakePic;}
			else return pix[index];
		}

		public static GAPIFont getFont(int index) {return fonts[index];}
		public static GAPIcolor getColor(int index) {return colors[index];}
		public static byte[,] getGradient(int index) {return gradients[index];}





		//////////////////////////////////////////////////////////
		////     decode	the *.rbu (binary unit);
		//////////////////////////////////////////////////////////
		
		/// <summary>
		/// decodes a *.rbu file, which is included as an embedded Ressource [nested File] 
		/// within the executable's Assembly.
		/// The file is stored within the executable, partially as 565-RAW pixel memory.
		/// The file's data is directly read out from the exe-file.
		/// </summary>
		/// <param name="assemblyIdentifier">a string, which identifies the input-stream to decode.</param>
		public static bool setNewByAssemblyRessource(string assemblyIdentifier) {
			// The identifier alone is the cache key, shared with setNewByPath. Asking again for
			// the last loaded source returns true without reading anything; a failed load or
			// close clears the key, so the source is read again.
			if(assemblyIdentifier.Equals(dataFilePath)) return true;
			dataFilePath = assemblyIdentifier;

			try{
				System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				BinaryReader input = new BinaryReader(a.GetManifestResourceStream(assemblyIdentifier));
				bool toReturn = setNewByReader(input);
				input.Close();
				return toReturn;
			} catch{dataFilePath = null; return false;}
		}



		/// <summary>
		/// decodes a *.rbu file, which is stored on the PDA's storage-card.
		/// </summary>
		/// <param name="nuDataFilePath">the path to the file</param>
		public static bool setNewByPath(string nuDataFilePath) {
			// Existence is checked before the cache compare, so a path that is already loaded but
			// has since vanished returns false.
			if(!File.Exists(nuDataFilePath)) return false;
			else if(nuDataFilePath.Equals(dataFilePath)) return true;
			dataFilePath = nuDataFilePath;
			try{
				Stream input = File.Open(nuDataFilePath, FileMode.Open);
				BinaryReader binReader = new BinaryReader(input);
				bool toReturn = setNewByReader(binReader);
				binReader.Close();
				return toReturn;
			} catch{dataFilePath = null; return false;}
		}


		/// <summary>
		/// this is where the magic begins...  O.o
		/// </summary>
		private static bool setNewByReader(BinaryReader reader) 
		{
			// there will be a fake - picture in case of an invalid picture request from a rbu-file...
			fakePic = new GAPIimage(
				Constants.TILE_PIXELS_H, 
				Constants.TILE_PIXELS_V, 
				new ushort[Constants.TILE_PIXELS_H * Constants.TILE_PIXELS_H]);

			// remove references to acutal rbu-stuff, so memory may be freed at next GarbageCollection
			pix = null;
			fonts = null;
			colors = null;
			GC.Collect();

			// first decode the number of the compressed file's version
			int rbuVersion = reader.ReadByte();

			// first flag: 555 or 565 - coding:
			Constants.LOADED_CODING_IS_555 = reader.ReadBoolean();

			// extract all images stored within this file
			// get number of images
			ushort nrOfImages = reader.ReadUInt16();
			// hoo, I didn't knew, as "Images" is a reserved keyword... hoo, don't use it! :D
			pix = new GAPIimage[nrOfImages];

			// The read order is the file layout: version byte, 555/565 flag, then images, fonts,
			// colours and gradients, each section being a ushort count followed by its entries.
			// Reordering these steps misreads every later section.
			for(ushort j = 0; j < nrOfImages;j++) {
				pix[j] = new GAPIimage(reader);
				// Lets an image report its position in this file's image table.
				pix[j].ExtractorIndex = j; // so an image can reveal its index within this file...  (^+^)
			}

			// get the number of fonts
			int nrOfFonts = reader.ReadUInt16();
			fonts = new GAPIFont[nrOfFonts];

			for(ushort j = 0; j < nrOfFonts;j++) {
				fonts[j] = new GAPIFont(reader);
			}

			// get the number of gAPI colors
			int nrOfColors = reader.ReadUInt16();
			colors = new GAPIcolor[nrOfColors];

			for(ushort j = 0; j < nrOfColors;j++) {
				colors[j] = new GAPIcolor(reader);
			}


			//extract we also the gradients  (o.O)

			int nrOfGradients = reader.ReadUInt16();
			gradients = new byte[nrOfGradients][,];

			for(ushort j = 0; j < nrOfGradients; j++) {
				// Each gradient takes exactly TILE_PIXELS_H * TILE_PIXELS_V bytes, stored row by
				// row (y outer, x inner) but indexed here as [x,y].
				gradients[j] = new byte[Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V];
				for(int y = 0; y < Constants.TILE_PIXELS_V; y++) 
					for(int x = 0; x < Constants.TILE_PIXELS_H; x++) {
						gradients[j][x,y] = reader.ReadByte();
					}
			}


			return true;
		}


		/// <summary>
		/// use this method to get 565-ushort-pixel values from a gdi+ - bitmap.
		/// the exact reverse to this method is GAPIcolor.colorToRaw();
		/// </summary>
		/// <param name="bitmap">a gdi + bitmap</param>
		/// <returns>A 565 - raw pixel image</returns>
		public static ushort[] makeRaw565(Bitmap bitmap) 
		{
			int n = 0;
			// Pixels are laid out row-major, so index = y * Width + x. In a 4x3 bitmap, pixel
			// (1,2) lands at 9.
			ushort[] toReturn = new ushort[bitmap.Width * bitmap.Height];

			for(int y = 0; y < bitmap.Height; y++)
				for(int x = 0; x < bitmap.Width; x++) 
				{
					toReturn[n] = GAPIcolor.colorToRaw(bitmap.GetPixel(x,y));
					n++;
				}

			return toReturn;
		}

		/// <summary>
		/// call this after you have finished with your map!
		/// </summary>
		public static void close() 
		{
			// Only the image table is released; fonts, colours and gradients stay loaded.
			pix = null;
			dataFilePath = null;
			GC.Collect();
		}
	}
}
