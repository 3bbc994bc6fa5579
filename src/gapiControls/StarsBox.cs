using System.Windows.Forms;
using System.Drawing;

namespace PoRoBa.gapiControls{

	/// <summary>
	/// Zeigt Levelsterne mit innen liegenden buttons an, auf die man druecken kann.
	/// </summary>
	public class StarsBox : GapiControl,IAnimatable{
		static private byte STAR_INTER_SPACE=1;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="absoluteBounds">Die Groesse der Rectangles in Pixeln in denen auf den Controls gemalt wird.</param>
		/// <param name="stars">Die Anzahl der anzuzeigenden Sterne.</param>
		/// <param name="startStars">Die Anzahl der Sterne die nicht veraenderbar sind weil sie schon da sind.</param>
		public StarsBox(Rectangle absoluteBounds,byte stars,byte startStars){
			this.Bounds=absoluteBounds;
			this.absoluteBounds=absoluteBounds;
			this.stars=stars;
			this.startStars=startStars;
			
			// The width left after the 1-pixel gaps is split evenly; 50 pixels for 5 stars gives
			// (50-4)/5 = 9 pixels per star. With zero stars a 3-pixel width is used.
			int seizeOfStar=absoluteBounds.Width-(stars-1)*STAR_INTER_SPACE;
			if(stars>0){
				seizeOfStar/=stars;
			}else{
				seizeOfStar=3;
			}
			
			this.starPic=SkinLoader.getPic(enmSkinImage.menuPlus).getResizedImage((ushort)seizeOfStar,(ushort)absoluteBounds.Height);
			this.newStarPic=SkinLoader.getPic(enmSkinImage.menuPlusPressed).getResizedImage((ushort)seizeOfStar,(ushort)absoluteBounds.Height);
			MouseDown+=new MouseEventHandler(StarsBox_MouseDown);
		}
		
		private void StarsBox_MouseDown(object sender,MouseEventArgs e){
			 // The star index comes from the tap's x position. Tapping a fixed or added star
			 // removes the last added star first, and only adds one when none have been added.
			 int starIndex=e.X/(starPic.Width+STAR_INTER_SPACE);
			 if(starIndex<startStars+addStars){
				 if(addStars>0){
				 	addStars--;
				 	OnStarRemoved();
				 }else if(addableStars>0){
				 	if(increase())OnStarAdded();
				 }
			 }else{
				if(addableStars>0){
				 	if(increase())OnStarAdded();
				}
			}
		}

		
		/// <summary>
		/// Erhöht die Anzahl der hinzuzufügenden Sterne.
		/// Wenn man es zu viele sind geht nichts .
		/// </summary>
		/// <returns>obs geklappt hat</returns>
		public bool increase(){
			// A star can only be added if it fits within the total and a point is available.
			// addableStars is not reduced here.
			if(startStars+addStars+1>stars||addableStars<=0)return false;
			addStars++;
			// The star registers with the animator only once, on the first add, and is removed
			// again in Dispose.
			if(!animated){
				animated=true;
				Animator.animateMe(this,2,true);
			}
			return true;
		}
		
		/// <summary>
		/// Gibt an, wie viele sterne momentan hinzugefügt sind.
		/// </summary>
		/// <returns></returns>
		public sbyte getAddedStars(){
			return addStars;
		}
		/// <summary>
		/// Die Anzahl der momentan hinzugefügten Sterne.
		/// </summary>
		private sbyte addStars=0;
		private sbyte addableStars=0;
		
		/// <summary>
		/// Setzt wie viele Sterne momentan verfuegbar sind.
		/// </summary>
		public sbyte AddableStars{
			get{return addableStars;}
			set{addableStars=value;}
		}
		
		/// <summary>
		/// Das neue Sternbild.
		/// </summary>
		private GAPIimage starPic;
		
		/// <summary>
		/// Das noch nicht aktuelle Sternbild.
		/// </summary>
		private GAPIimage newStarPic;
		
		/// <summary>
		/// Wie viele Sterne sollen angezeigt werden.
		/// </summary>
		private byte stars;
		
		/// <summary>
		/// Die Zahl der Sterne die nicht veraendert werden koennen.
		/// </summary>
		private byte startStars;
		
		
		
		/// <summary>
		/// Stellt den animationszustand fest.
		/// </summary>
		private int animationStep=0;
		/// <summary>
		/// Ob ich beim Animator angemeldet bin.
		/// </summary>
		private bool animated=false;
		
		/// <summary>
		/// Ob ich blinken soll.
		/// </summary>
		private bool animationActive=false;
		/// <summary>
		/// Ob ich blinken soll.
		/// </summary>
		public bool AnimationActive{
			get{return animationActive;}
			set{animationActive=value;}
		}
		
		/// <summary>
		/// Wenn ein Stern hinzugefügt wird.
		/// </summary>
		public event StarsChangedHandler StarAdded;

		/// <summary>
		/// Wenn ein Stern wieder abgemacht wird.
		/// </summary>
		public event StarsChangedHandler StarRemoved;
		
		/// <summary>
		/// macht die einzelnen Animationsschritte.
		/// </summary>
		public void update(){
			if(!animationActive)return;
			// Blinking starts at the first added star, right after the fixed ones.
			int xQ=absoluteBounds.X+startStars*(starPic.Width+STAR_INTER_SPACE);
			for(int i=0;i<addStars;i++){ 
				switch(animationStep){
					case 0:
						GAPIwrap.drawPic(newStarPic,(ushort)xQ,(ushort)absoluteBounds.Y,true,BlendFunctions.brighter);
					break;
					case 1:
					case 3:
						GAPIwrap.drawPic(newStarPic,(ushort)xQ,(ushort)absoluteBounds.Y,true,BlendFunctions.solid);
						GAPIwrap.drawPic(newStarPic,(ushort)xQ,(ushort)absoluteBounds.Y,true,BlendFunctions.brighter);
					break;
					case 2:
						GAPIwrap.drawPic(newStarPic,(ushort)xQ,(ushort)absoluteBounds.Y,true,BlendFunctions.solid);
					break;
				}
				xQ+=starPic.Width;
				xQ+=STAR_INTER_SPACE;
			}
			GAPIwrap.drawingDone(absoluteBounds);
			// The four animation steps repeat as bright, solid plus bright, solid, then solid plus
			// bright.
			animationStep=(animationStep+1)%4;
		}
		
		/// <summary>
		/// Malt sich selbst.
		/// </summary>
		protected override void paintMe(){
			if(Parent!=null && Parent is IRepaintable){
				((IRepaintable)Parent).repaint(absoluteBounds);
			}
			int xpos=absoluteBounds.X;
			// Stars are drawn in this order: fixed, added, addable (dim pressed image), then
			// unavailable (dim plain image).
			for(int i=0;i<stars;i++){
				if(i<startStars){
					GAPIwrap.drawPic(starPic,(ushort)xpos,(ushort)absoluteBounds.Y,true);	
				}else if(i<startStars+addStars){
					GAPIwrap.drawPic(newStarPic,(ushort)xpos,(ushort)absoluteBounds.Y,true);
				}else if(i<startStars+addStars+addableStars){
					GAPIwrap.drawPic(newStarPic,(ushort)xpos,(ushort)absoluteBounds.Y,true,BlendFunctions.darker);
				}else{
					GAPIwrap.drawPic(starPic,(ushort)xpos,(ushort)absoluteBounds.Y,true,BlendFunctions.darker);
				}
				xpos+=starPic.Width;
				xpos+=STAR_INTER_SPACE;
			}
		}
		
		protected override void  Dispose(bool disposing){
			if(animated)Animator.stopMyAnimation(this,2);
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Wird aufgerufen wenn ein Stern hinzugefügt wird.
		/// </summary>
		public virtual void OnStarAdded(){
			if(StarAdded!=null){
				StarAdded();
			}
		}
		/// <summary>
		/// Wird aufgerufen wenn ein Stern wieder entfernt wird.
		/// </summary>
		public virtual void OnStarRemoved(){
			if(StarRemoved!=null){
				StarRemoved();
			}
		}
    }
}
