using System;
using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls
{
	public class StateButton : GapiControl, IAnimatable
	{
		#region Attributes----------------------------------------------
		// Const
		protected const ushort NOT_YET_COMPUTED=65530;

		public event PressedChangedHandler PressedChanged;

		private string daText;
		private GAPIimage unpressedImage;
		private GAPIimage pressedImage;
		private GAPIimage overlayImage;
		private bool useOverlayImage=false;
		private int overlayMargin=4;
		private BlendFunction disabledBlendFunction;
		private BlendFunction enabledBlendFunction;
		private GAPIcolor unpressedColor;
		private GAPIcolor pressedColor;
		private GAPIcolor disabledColor;
		private GAPIFont gFont;
		private bool pressed;
		/// <summary>
		/// Both text coordinates are cached after the first paint with text; only textPosX is
		/// checked, so resetting it alone forces both to be recomputed.
		/// </summary>
		private ushort textPosX=NOT_YET_COMPUTED;
		private ushort textPosY=NOT_YET_COMPUTED;
		#endregion------------------------------------------------------

		#region properties----------------------------------------------
		/// <summary>
		/// Font to paint the text of this button.
		/// </summary>
		public GAPIFont TextFont{
			get{return gFont;}
			set{gFont=value;}
		}

		/// <summary>
		/// Color of the text of this button when it is pressed.
		/// </summary>
		public GAPIcolor PressedColor{
			set{pressedColor=value;}
		}

		/// <summary>
		/// Color of the text of this button when it is NOT pressed.
		/// </summary>
		public GAPIcolor UnpressedColor{
			set{unpressedColor=value;}
		}
		
		/// <summary>
		/// Checkes whether this button is pressed or not.
		/// </summary>
		public bool Checked{
			get{return pressed;}
			set{
				// Repaints only on a real change; assigning the current state does nothing and
				// raises no PressedChanged.
				if(value!=pressed){
					pressed=value;
					paintToScreen();
				}
			}
		}

		/// <summary>
		/// Overlay image that will be drawn at the upper left.
		/// </summary>
		public GAPIimage OverlayImage{
			get{return overlayImage;}
			set{
				if(value!=null){
					// The overlay is shrunk by the margin on each side, e.g. a 32x32 image becomes
					// 24x24 with the margin of 4.
					overlayImage=value.getResizedImage(
						(ushort)Math.Min(value.Width,value.Width-2*overlayMargin),
						(ushort)Math.Min(value.Height,value.Height-2*overlayMargin)
						);
				}else{
					overlayImage=null;
				}
			}
		}

		/// <summary>
		/// Should the overlay image be used?
		/// </summary>
		public bool UseOverlayImage{
			get{return useOverlayImage;}
			set{useOverlayImage=value;}
		}

		#endregion------------------------------------------------------

		/// <summary>
		/// Creator for the class where it is possible to specify an pressed and an unpressed image.
		/// </summary>
		/// <param name="unpressedImage">Image for unpressed buttons</param>
		/// <param name="pressedImage">Image for prssed buttons</param>
		/// <param name="absoluteBounds">Position and Width and Height of this button</param>
		public StateButton(GAPIimage unpressedImage, GAPIimage pressedImage, Rectangle absoluteBounds){
			this.pressedImage=pressedImage;
			this.unpressedImage=unpressedImage;
			this.absoluteBounds=absoluteBounds;
			// The default font comes from the resource manager; pressed text is yellow, unpressed
			// white and disabled gray until changed.
			gFont=(GAPIFont)RessourceManager.getRessource("Font:default");
			unpressedColor=GAPIcolor.White;
			pressedColor=GAPIcolor.Yellow;
			disabledColor=GAPIcolor.Gray;
			enabledBlendFunction=BlendFunctions.solid;
			disabledBlendFunction=BlendFunctions.blend;
			// Both state images are resized to the button's size so they fill it exactly when
			// drawn at its top-left corner.
			if(unpressedImage.Width!=absoluteBounds.Width||unpressedImage.Height!=absoluteBounds.Height){
				this.unpressedImage=unpressedImage.getResizedImage((ushort)absoluteBounds.Width,(ushort)absoluteBounds.Height);
			}
			if(pressedImage.Width!=absoluteBounds.Width||pressedImage.Height!=absoluteBounds.Height){
				this.pressedImage=pressedImage.getResizedImage((ushort)absoluteBounds.Width,(ushort)absoluteBounds.Height);
			}
			daText="";
		}//---------------------------------------------------------

		/// <summary>
		/// Sets the text of this button to set_text.
		/// </summary>
		/// <param name="nuText">new text to show</param>
		public void setText(string nuText){
			daText=nuText;
			// Forces the text to be re-centred for the new string on the next paint.
			textPosX=NOT_YET_COMPUTED;
		}//----------------------------------------------

		#region Paint-Events--------------------------------------------

		protected override void paintMe(){
			// The parent redraws the area behind the button first, so transparent parts of the
			// images show the background and not the previous frame.
			if(Parent!=null&&Parent is IRepaintable){
				((IRepaintable)Parent).repaint(absoluteBounds);
			}
			int overlayX=0; // position of overlay Image
			int overlayY=0; // position of overlay Image
			if(overlayImage!=null){
				// The overlay is centred in the button.
				overlayX=absoluteBounds.X+(absoluteBounds.Width-overlayImage.Width)/2;
				overlayY=absoluteBounds.Y+(absoluteBounds.Height-overlayImage.Height)/2;
			}
			// A disabled button always shows the unpressed image, blended, whatever its pressed
			// state.
			if(!Enabled){
				GAPIwrap.drawPic(unpressedImage,(ushort)absoluteBounds.X,(ushort)absoluteBounds.Y,true,disabledBlendFunction);
				if(useOverlayImage&&overlayImage!=null){
					GAPIwrap.drawPic(overlayImage,overlayX,overlayY,true,disabledBlendFunction,absoluteBounds);
				}
			}else{
				if(pressed){
					// drawPressed
					GAPIwrap.drawPic(pressedImage,(ushort)absoluteBounds.X,(ushort)absoluteBounds.Y,true);
					if(useOverlayImage&&overlayImage!=null){
						GAPIwrap.drawPic(overlayImage,overlayX,overlayY,true,BlendFunctions.solid,absoluteBounds);
					}
				}else{
					// drawUnpressed
					GAPIwrap.drawPic(unpressedImage,(ushort)absoluteBounds.X,(ushort)absoluteBounds.Y,true);
					if(useOverlayImage&&overlayImage!=null){
						GAPIwrap.drawPic(overlayImage,overlayX,overlayY,true,BlendFunctions.blend,absoluteBounds);
					}
				}
			}
			if(daText.Length>0){
				if(textPosX==NOT_YET_COMPUTED){
					Size textBounds=gFont.measureString(daText);
					textPosX=(ushort)(absoluteBounds.X+absoluteBounds.Width/2-textBounds.Width/2);
					// The text is centred; its top is kept at or below the button's top so tall
					// text does not start above it.
					textPosY=(ushort)Math.Max(absoluteBounds.Y+absoluteBounds.Height/2-textBounds.Height/2,absoluteBounds.Y);
				}
				if(!Enabled){
					GAPIwrap.drawString(daText,gFont,disabledColor.Color,disabledBlendFunction,textPosX,textPosY,absoluteBounds);
				}else{
					if(pressed){
						// write pressed colored text
						GAPIwrap.drawString(daText,gFont,pressedColor.Color,enabledBlendFunction,textPosX,textPosY,absoluteBounds);
					}else{
						// write unpressed colored text
						GAPIwrap.drawString(daText,gFont,unpressedColor.Color,enabledBlendFunction,textPosX,textPosY,absoluteBounds);
					}
				}
			}
		}//----------------------------------------------------------
		#endregion------------------------------------------------------

		#region Events--------------------------------------------------

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			// Every release toggles the state, raises PressedChanged and then repaints.
			pressed=!pressed;
			OnPressedChanged();
			paintToScreen();
			base.OnMouseUp (e);
		}

		#endregion------------------------------------------------------

		#region IAnimatable---------------------------------------------

		public void update(){
		}//------------------------------------------------------

		public override string Text{
			get{return "";}
		}

		public virtual void OnPressedChanged() {
			if (PressedChanged != null) 
			{
				PressedChanged();
			}
		}

		#endregion------------------------------------------------------
	}
}
