using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls{
	/// <summary>
	/// Zeigt ein Bild.
	/// </summary>
	public class GapiPictureLabel:GapiControl,IAnimatable{
		public GapiPictureLabel(Rectangle bounds,Rectangle absoluteBounds){
			this.Bounds=bounds;
			this.absoluteBounds=absoluteBounds;
		}
		
		/// <summary>
		/// Wenn autoResizes gesetzt wird, wird das Bild sofort auf die gesetzte Größe verändert.
		/// </summary>
		public bool AutoResize{
			get{return autoResizes;}
			// Turning auto-resize on scales the current image right away. Turning it off does not
			// restore the original size.
			set{if(value && daImage!=null)daImage=daImage.getResizedImage((ushort)absoluteBounds.Width,(ushort)absoluteBounds.Height);
				autoResizes=value;}
		}
		
		/// <summary>
		/// Die Hintergrundfarbe.
		/// </summary>
		public GAPIcolor BackGroundColor{
			get{return backGroundColor;}
			set{backGroundColor=value;}
		}
		
		/// <summary>
		/// Whehter to use a background color.
		/// </summary>
		public bool UseBackGround{
			get{return useBackGround;}
			set{useBackGround=value;}
		}
		
		/// <summary>
		/// Ob der Ramen gezeigt wird.
		/// </summary>
		public bool DrawBorder{
			get{return drawBorder;}
			set{drawBorder=value;}
		}
		
		/// <summary>
		/// Die RahmenFarbe.
		/// </summary>
		public GAPIcolor BorderColor{
			get{return borderColor;}
			set{borderColor=value;}
		}
		
		/// <summary>
		/// Das anzuzeigende Bild.
		/// </summary>
		public GAPIimage Image{
			get{return daImage;}
			set{if(value==null){
				daImage=null;
				}else{
					// With auto-resize on, a resized image is stored and the original is not kept.
					if(autoResizes)daImage=value.getResizedImage((ushort)absoluteBounds.Width,(ushort)absoluteBounds.Height);
					else daImage=value;
				}
			}
		}
		
		/// <summary>
		/// Schreitet die Animation des Bildes fort.
		/// </summary>
		public void update(){
			if(daImage!=null)daImage.proceedAnimation();
		}
		
		protected override void paintMe(){
			// Painting from another thread is handed to invokePaintMe so that drawing happens on
			// the UI thread.
			if(InvokeRequired){
				invokePaintMe();
			}else{
				if(Parent is IRepaintable){
					((IRepaintable)Parent).repaint(absoluteBounds);
				}
				if(Enabled){
					//Hintergrund zeichnen
					if(daImage==null || useBackGround){
						GAPIwrap.fillRectangle(backGroundColor.Color,(ushort)absoluteBounds.X,(ushort)absoluteBounds.Y,(ushort)absoluteBounds.Width,(ushort)absoluteBounds.Height);
					}
					//Bild malen
					if(daImage!=null){
						GAPIwrap.drawPic(daImage,absoluteBounds.X,absoluteBounds.Y,true,absoluteBounds);
					}
					//Rahmen malen
					if(drawBorder){
						GAPIwrap.drawRectangle(borderColor.Color,absoluteBounds);
					}
				}else{
					//dieselben Schritte, nur ausgegraut
					if(daImage==null || useBackGround){
						// When disabled, the same layers are drawn through disabledBlendFunction.
						// The border is blended with gray.
						GAPIwrap.fillRectangle(backGroundColor.Color,disabledBlendFunction,(ushort)absoluteBounds.X,(ushort)absoluteBounds.Y,(ushort)absoluteBounds.Width,(ushort)absoluteBounds.Height);
					}
					if(daImage!=null){
						GAPIwrap.drawPic(daImage,absoluteBounds.X,absoluteBounds.Y,true,disabledBlendFunction,absoluteBounds);
					}
					if(drawBorder){
						GAPIwrap.drawRectangle(disabledBlendFunction(GAPIcolor.Gray.Color,borderColor.Color),absoluteBounds);
					}
				}
			}
		}
		
		/// <summary>
		/// The image we show.
		/// </summary>
		protected GAPIimage daImage;
		/// <summary>
		/// How the image is supposed to look if we are disabled.
		/// </summary>
		protected BlendFunction disabledBlendFunction=BlendFunctions.blend;
		/// <summary>
		/// Die Rahmenfarbe.
		/// </summary>
		protected GAPIcolor borderColor=GAPIcolor.Black;
		/// <summary>
		/// Die Hintergrundfarbe.
		/// </summary>
		protected GAPIcolor backGroundColor=GAPIcolor.Black;
		/// <summary>
		/// whether or not to use the backgroundcolor.
		/// </summary>
		protected bool useBackGround=false;
		/// <summary>
		/// Ob der Rahmen gezeigt wird.
		/// </summary>
		protected bool drawBorder=true;
		/// <summary>
		/// Ob er sich automatisch passend skaliert.
		/// </summary>
		protected bool autoResizes=true;

		/// <summary>
		/// Some arbitrary object at the users dispossal
		/// </summary>
		protected object tag;
	}
}
