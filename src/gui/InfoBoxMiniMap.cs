using System;
using PoRoBa.gapiControls;
using System.Drawing;
using PoRoBa;

namespace PoRoBa.gui
{
	/// <summary>
	/// Ansicht der gesamten Map unten links
	/// </summary>
	public class InfoBoxMiniMap : GapiControl
	{
		/// <summary>
		/// Das gesamte InputPanel
		/// </summary>
		GameInputPanel daddy;
		/// <summary>
		/// Die gesamte Map
		/// </summary>
		Map map;
		/// <summary>
		/// Das aktuelle Team des Spielers
		/// </summary>
		byte playerTeam;
		/// <summary>
		/// Clickbare Darstellung des Spielfelds
		/// </summary>
		BoardGUI boardGUI;
		/// <summary>
		/// Die Rechteraperung der sichtbaren Map in Bildschirmkoordinaten
		/// </summary>
		Rectangle mapRectangle;
		/// <summary>
		/// Map cells per mini-map pixel, set for each new map. For example, a lower-right X of
		/// 280 over 140 pixels gives 2, so pixel column 10 shows map column 20.
		/// </summary>
		FPint xFactor, yFactor;

		GAPIimage miniMap;

		public InfoBoxMiniMap(GameInputPanel daddy, Map map, byte playerTeam, BoardGUI boardGUI)
		{
			this.daddy = daddy;
			this.map = map;
			this.playerTeam = playerTeam;
			this.boardGUI = boardGUI;

			// mapRectangle is absoluteBounds inset 3 px on each side: 62+3, 252+3, 146-6, 67-6.
			Bounds =			new Rectangle(62, 12, 146, 67);
			absoluteBounds=		new Rectangle(62, 252, 146, 67);
			mapRectangle	=	new Rectangle(65, 255, 140, 61);
			MouseDown += new System.Windows.Forms.MouseEventHandler(this.InfoBoxMiniMap_MouseDown);
			MouseMove += new System.Windows.Forms.MouseEventHandler(this.InfoBoxMiniMap_MouseMove);
			MouseUp += new System.Windows.Forms.MouseEventHandler(this.InfoBoxMiniMap_MouseUp);

			ushort[] miniArr = new ushort[mapRectangle.Width * mapRectangle.Height];
			// Row-major, one ushort per pixel, 140 × 61 = 8540 entries.
			miniMap = new GAPIimage(mapRectangle.Width, mapRectangle.Height, miniArr);

			//errechne die Mapping-Koeffizienten
			xFactor = (FPint)map.getLowerRight().X/(FPint)mapRectangle.Width;
			yFactor = (FPint)map.getLowerRight().Y/(FPint)mapRectangle.Height;
		}

		public void setPlayerTeam(byte nuTeam)
		{
			playerTeam = nuTeam;
		}

		/// <summary>
		/// Berechnet die Mini-Map neu
		/// </summary>
		public void updateMap()
		{
			computeMiniMap();
		}

		public void setNewMap(Map newMap)
		{
			map = newMap;
			xFactor = (FPint)map.getLowerRight().X/(FPint)mapRectangle.Width;
			yFactor = (FPint)map.getLowerRight().Y/(FPint)mapRectangle.Height;
		}
		/// <summary>
		/// Berechnet die neuen Farben für die Mini-Map
		/// </summary>
		private void computeMiniMap()
		{
			ushort[] miniPic = miniMap.Image;
			//Hilfsarray für den Zugriff auf die Map-Koordinaten
			int[] xValues = new int[mapRectangle.Width];
			for(int x = 0; x < mapRectangle.Width; x++) xValues[x] = (int)((FPint)x*xFactor);
			Charakter tmp;
			int my;
			int miniIndex = 0;
			// Priority order: unexplored cells get TRANSP_COLOR; a unit in sight is white for the
			// own team and red otherwise. Other seen cells show frame 0 of the tile colour, and
			// explored but unseen cells show it blended with 0.
			for(int y = 0; y < mapRectangle.Height; y++)
			{
				my = (int)((FPint)y*yFactor);
				for(int x = 0; x < mapRectangle.Width; x++)
				{
					//Aufgedeckt?
					if(!map.getVisited(xValues[x], my, playerTeam))
					{
						miniPic[miniIndex] = Constants.TRANSP_COLOR;
					}
						//Gesehen?
					else
					{
						if(map.getSeen(xValues[x], my, playerTeam))
						{
							//Charakter?
							tmp = map.getCharakterAt(xValues[x], my);
							if(tmp != null)
							{
								//Teamzugehörigkeit
								if(tmp.Team == playerTeam)
								{
									miniPic[miniIndex] = GAPIcolor.White.Color;
								}
								else
								{
									miniPic[miniIndex] = GAPIcolor.Red.Color;
								}
							}
							else
							{
								//Tileferbung
								miniPic[miniIndex] = map.getTileType(xValues[x], my).color.FirstColor;
							}
						}
						else
						{
							//verblasstes Tile
							miniPic[miniIndex] =
								BlendFunctions.blend(0,
								map.getTileType(xValues[x], my).color.FirstColor);
						}
					}
					// This advances for every pixel so the index stays y * width + x.
					miniIndex++;
				}
			}

		}

		protected override void paintMe()
		{
			// The parent is repainted first so nothing old stays underneath, and the grey frame is
			// drawn last so it stays on top.
			daddy.repaint(absoluteBounds);
			GAPIwrap.drawPic(miniMap, (ushort)mapRectangle.X, (ushort)mapRectangle.Y, true);
			//Rahmen als Markierung -> z.Z. grau
			GAPIwrap.drawRectangle(GAPIcolor.Gray.Color, absoluteBounds);
		}

		private void InfoBoxMiniMap_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Board updates stay paused for the whole drag and resume only in MouseUp.
			boardGUI.pause();
			executeInput(e.X, e.Y);
			boardGUI.paintImmediatly();
		}

		private void InfoBoxMiniMap_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			executeInput(e.X, e.Y);
			boardGUI.paintImmediatly();
		}

		private void InfoBoxMiniMap_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			boardGUI.resume();
		}

		/// <summary>
		/// Zentriert die Spielfeldansicht auf den angeklickten Punkt der Mini-Map
		/// </summary>
		/// <param name="eX">Aktuelle x-Koordinate der Maus</param>
		/// <param name="eY">Aktuelle y-Koordinate der Maus</param>
		private void executeInput(int eX, int eY)
		{
			// Event coordinates are control-relative, so they are shifted to screen space for the
			// test and then reduced by the 3 px inset. For example, e.X = 3 is screen x 65, which
			// is mini-map column 0.
			int px = absoluteBounds.X + eX;
			int py = absoluteBounds.Y + eY;
			if(mapRectangle.Contains(px, py))
			{
				//Koordinaten auf Miniimage umrechnen
				px = eX-(mapRectangle.X - absoluteBounds.X);
				py = eY-(mapRectangle.Y - absoluteBounds.Y);
				boardGUI.centerTo(new Coordinate((int)((FPint)px*xFactor), (int)((FPint)py*yFactor)));
			}
		}
	}
}
