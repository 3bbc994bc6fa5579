namespace PoRoBa
{
	using System;
	using System.Drawing;

	using global::PoRoBa.gapiControls;

	public class Tests
	{
		private static GAPIimage tileImage;
		private static GAPIFont testFont;

		/// <summary>executes some preset tests</summary>
		public static void doTests()
		{
			tileImage = ((GAPIimage)RessourceManager.getRessource("Image:loadIcon")).getResizedImage(Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_H);
			testFont = (GAPIFont)RessourceManager.getRessource("Font:default");
			doRandomGapiTests();
		}

		/// <summary>executes gapi tests, should not let the program crash</summary>
		private static void doRandomGapiTests()
		{
			Random r = new Random();
			int x;
			int y;
			Rectangle rect;
			for(int i = 0; i < 1000; i++)
			{
				if(i % 20 == 0)
					GAPIwrap.darkenScreen(1);
				
				x = r.Next(-100, 300);
				y = r.Next(-100, 300);
				rect = makeRandomRectangle();
				GAPIcolor.Rainbow.update();
				#if DEBUG
					GAPIwrap.drawText(i.ToString(), testFont, GAPIcolor.Rainbow, new Point(x, y));
					GAPIwrap.drawText(i.ToString(), testFont, GAPIcolor.Transparent, new Point(x, y));
					GAPIwrap.drawRectangle(rect, GAPIcolor.Rainbow);
					GAPIwrap.drawRectangle(rect, GAPIcolor.Transparent);
					GAPIwrap.fillImage(tileImage, rect, GAPIcolor.Rainbow);
					GAPIwrap.fillImage(tileImage, rect, GAPIcolor.White);
					GAPIwrap.fillImage(tileImage, rect, GAPIcolor.Transparent);
					GAPIwrap.fillRectangle(rect, GAPIcolor.Rainbow);
					GAPIwrap.fillRectangle(rect, GAPIcolor.White);
					GAPIwrap.fillRectangle(rect, GAPIcolor.Transparent);
				#endif
				GAPIwrap.drawingDone();
			}
		}
		
		private static Rectangle makeRandomRectangle()
		{
			Random r = Constants.randomizer;
			return new Rectangle(r.Next(-100, 270), r.Next(-100, 350), r.Next(-100, 300), r.Next(-100, 350));
		}
	}
}
