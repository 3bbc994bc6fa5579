using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;

namespace PoRoBa.gui{
    /// <summary>
    /// Zum Darstellen der Felder wenn das Inventar geöffnet ist.
    /// </summary>
    public class InfoBoxTile : GapiControl{
        /// <summary>
        /// Der Inputpanel der InfoBox
        /// </summary>
        private GameInputPanel daddy;
        /// <summary>
        /// Font
        /// </summary>
        private GAPIFont gFont;
        /// <summary>
        /// Map
        /// </summary>
        private Map map;
		/// <summary>
		/// An dieser Position wird das TileImage und das daraufstehende Objekt angezeigt.
		/// </summary>
		private Coordinate infoCoord=new Coordinate(-1,-1);
		/// <summary>
		/// In diese Richtung schaut der auf dem gewählten Feld stehende Charakter.
		/// </summary>
		private Direction lookDirection=Direction.none;
		/// <summary>
		/// Das zum aktuellen Feld gehörende Bild
		/// </summary>
        private GAPIimage tileImage;
		/// <summary>
		/// Das Bild des Objektes, das sich auf dem aktuellen senkrecht stehenden Feld befindet (ist >Hero> oder MapObject oder null, wenn nichts da ist)
		/// </summary>
        private GAPIimage onImage;
		/// <summary>
		/// Die Richtungs-Pfeile
		/// </summary>
		private GAPIimage[] directionImages;
		/// <summary>
		/// Die Positionen des Tilemarkers
		/// </summary>
		private Coordinate[] directionImagePositions=new Coordinate[]{new Coordinate(76,254),new Coordinate(108,278),new Coordinate(76,310),new Coordinate(64,278)};
		/// <summary>
		/// Die Position des Tilebildes
		/// </summary>
		private Coordinate tilePicPosition=new Coordinate(69,276);
		/// <summary>
		/// Die Position des Verdeckungsbildes
		/// </summary>
		private Coordinate onPicPosition=new Coordinate(74,260);
		/// <summary>
		/// Die Position des Namens.
		/// </summary>
		private Coordinate namePosition=new Coordinate(110,254);
		/// <summary>
		/// Die Position der APCost-Aufschrift
		/// </summary>
		private Coordinate apCostPosition=new Coordinate(130,272);
		/// <summary>
		/// Die Position der EffectModifier-Aufschrift
		/// </summary>
		private Coordinate effectPosition=new Coordinate(130,286);
		/// <summary>
		/// Die Position der AttackPoint-Modifier-Aufschrift
		/// </summary>
		private Coordinate attackPointPosition=new Coordinate(130,300);
		/// <summary>
		/// Der Buchstabe der für unendlich steht
		/// </summary>
		private const char infinity='@';
		/// <summary>
		/// Die X-Position der Werte
		/// </summary>
		private ushort valuePosition=159;
        
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="daddy">Das Panel, das den Hintergrund der InfoBox neu malt.</param>
        /// <param name="daMap">Die Map, deren Felder angezeigt werden.</param>
        public InfoBoxTile(GameInputPanel daddy,Map daMap){
            this.daddy=daddy;
            
            gFont=SkinLoader.getFont(enmSkinFont.bigFont);
            
            map=daMap;
            Bounds=new Rectangle(62,12,146,67);
            absoluteBounds=new Rectangle(62,252,146,67);
            
            // The arrow indices follow the Direction values: 1 is the right-pointing arrow, and
            // each further clockwise rotation fills 2, 3 and then 0. directionImagePositions uses
            // the same order.
            directionImages=new GAPIimage[4];
            directionImages[1]=SkinLoader.getPic(enmSkinImage.menuArrowRight).getResizedImage(5,20);
            directionImages[2]=directionImages[1].getRotatedBy90(true);
            directionImages[3]=directionImages[2].getRotatedBy90(true);
            directionImages[0]=directionImages[3].getRotatedBy90(true);
            
        }
        
        /// <summary>
        /// Setzt eine neue Map
        /// </summary>
        /// <param name="newMap">Die neue Map.</param>
        public void setNewMap(Map newMap){
            map=newMap;
        }
        
        /// <summary>
        /// Setzt eine neue Koordinate für die InfoBox
        /// </summary>
		/// <param name="nuCoord">Anzuzeigende Koordinate.</param>
        public void setInfo(Coordinate nuCoord){
			// Choosing the same coordinate again is ignored, so the resized images are not
			// rebuilt.
			if(nuCoord.equals(infoCoord))return;
			infoCoord=nuCoord;
            if(map.isValidCoordinate(nuCoord)){ 
        		// The tile and object images are resized once here, so paintMe can draw them
        		// without scaling on every frame.
        		tileImage=map.getTilePic(infoCoord).getResizedImage(35,35);
        		lookDirection=Direction.none;
        		// A map object on the tile takes priority over a character, and its direction
        		// arrow is not shown.
        		if(map.getGraphicObject(infoCoord)!=null){
            		onImage=map.getGraphicObject(infoCoord).getPic().getResizedImage(34,34);
        		}else if(map.getCharakterAt(nuCoord)!=null && map.getSeen(nuCoord,MasterGUI.ActiveTeam)){
            		onImage=map.getCharakterAt(nuCoord).getPic().getResizedImage(34,34);
            		lookDirection=map.getCharakterAt(nuCoord).LookingTo;
        		}else{
					onImage=null;
				}
            }else{
            	tileImage=null;
            	onImage=null; 
        	}
        }

        /// <summary>
        /// malt sich selbst.
        /// </summary>
        protected override void paintMe(){
            // The panel redraws the background under the box first, because the texts are painted
            // on top without clearing.
            daddy.repaint(absoluteBounds);
            
            GAPIwrap.drawStringReliefed("tr.:",gFont,apCostPosition.X,apCostPosition.Y,absoluteBounds);
            GAPIwrap.drawStringReliefed("ef.:",gFont,effectPosition.X,effectPosition.Y,absoluteBounds);
            GAPIwrap.drawStringReliefed("ht.:",gFont,attackPointPosition.X,attackPointPosition.Y,absoluteBounds);
            if(map.isValidCoordinate(infoCoord)){
            	//Die Werte lesen
            	int effectModifier=map.getTileType(infoCoord).effectModifier;
            	int hitpointModifier=map.getTileType(infoCoord).attackPointModifier;
            	
            	//Bilder malen
        		GAPIwrap.drawPic(tileImage,(ushort)tilePicPosition.X,(ushort)tilePicPosition.Y);
        		GAPIwrap.drawRectangle(map.getTileType(infoCoord).color.Color,(ushort)tilePicPosition.X,(ushort)tilePicPosition.Y,35,35);
        		if(onImage!=null)GAPIwrap.drawPic(onImage,(ushort)onPicPosition.X,(ushort)onPicPosition.Y,true);
        		if(lookDirection!=Direction.none){
					GAPIwrap.drawPic(directionImages[(int)lookDirection],(ushort)directionImagePositions[(int)lookDirection].X,(ushort)directionImagePositions[(int)lookDirection].Y,true);
				}
        		
        		//Namen schreiben
        		GAPIwrap.drawStringReliefed(map.getTileType(infoCoord).name,gFont,namePosition.X,namePosition.Y,absoluteBounds);
        		
        		//Hilfswerte schreiben
        		//	AP
        		if(map.getTrespassCost(infoCoord)>30000){
        			GAPIwrap.drawString(""+infinity,gFont,GAPIcolor.Yellow.Color,BlendFunctions.invert,valuePosition,apCostPosition.Y,absoluteBounds);
        		}else{
        			GAPIwrap.drawString(map.getTrespassCost(infoCoord)+"",gFont,GAPIcolor.Yellow.Color,BlendFunctions.invert,valuePosition,apCostPosition.Y,absoluteBounds);
				}
				if(effectModifier>0) GAPIwrap.drawString("+"+effectModifier,gFont,GAPIcolor.Green.Color,BlendFunctions.solid,valuePosition,effectPosition.Y,absoluteBounds);
				else if(effectModifier<0) {
					// Effect values of -30000 or lower show as minus infinity.
					if(effectModifier>-30000) GAPIwrap.drawString(""+effectModifier,gFont,GAPIcolor.Red.Color,BlendFunctions.solid,valuePosition,effectPosition.Y,absoluteBounds);
					else GAPIwrap.drawString("-"+infinity,gFont,GAPIcolor.Red.Color,BlendFunctions.solid,valuePosition,effectPosition.Y,absoluteBounds);
				}else GAPIwrap.drawString("0",gFont,GAPIcolor.Yellow.Color,BlendFunctions.solid,valuePosition,effectPosition.Y,absoluteBounds);
				if(hitpointModifier>0) GAPIwrap.drawString("+"+hitpointModifier,gFont,GAPIcolor.Green.Color,BlendFunctions.solid,valuePosition,attackPointPosition.Y,absoluteBounds);
				else if(hitpointModifier<0) {
					// The hit modifier uses a strict bound, so exactly -30000 is still shown as a
					// number.
					if(hitpointModifier<-30000) GAPIwrap.drawString("-"+infinity,gFont,GAPIcolor.Red.Color,BlendFunctions.solid,valuePosition,attackPointPosition.Y,absoluteBounds);
					else GAPIwrap.drawString(""+hitpointModifier,gFont,GAPIcolor.Red.Color,BlendFunctions.solid,valuePosition,attackPointPosition.Y,absoluteBounds);
				}else GAPIwrap.drawString("0",gFont,GAPIcolor.Yellow.Color,BlendFunctions.solid,valuePosition,attackPointPosition.Y,absoluteBounds);
			}else{
				// An invalid coordinate, including the starting value (-1,-1), shows a greyed tile
				// and "??" values.
				GAPIwrap.fillRectangleTransAdd(GAPIcolor.Gray.Color,(ushort)tilePicPosition.X,(ushort)tilePicPosition.Y,35,35);
				GAPIwrap.drawString("??",gFont,GAPIcolor.Gray.Color,BlendFunctions.solid,valuePosition,apCostPosition.Y,absoluteBounds);
				GAPIwrap.drawString("??",gFont,GAPIcolor.Gray.Color,BlendFunctions.solid,valuePosition,effectPosition.Y,absoluteBounds);
				GAPIwrap.drawString("??",gFont,GAPIcolor.Gray.Color,BlendFunctions.solid,valuePosition,attackPointPosition.Y,absoluteBounds);
			}
            GAPIwrap.drawRectangle(GAPIcolor.Gray.Color,absoluteBounds);
            
        }
    }
}
