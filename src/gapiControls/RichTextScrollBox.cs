using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls
{
	public class RichTextScrollBox : GapiControl, IAnimatable
	{
		#region Attributes----------------------------------------------
		/// <summary>
		/// Number of animation ticks to skip before moving; slow gears set it to 1 after each step,
		/// halving their speed.
		/// </summary>
		protected ushort waitCycles=4;
		protected bool allShownMessaged=false;
		/// <summary>
		/// Whether a step sent by update to the control's thread has not run yet.
		/// </summary>
		protected volatile bool proceedQueued=false;
		public event AllTextShownHandler AllTextShown;
		protected int textScroll;
		protected int textX;
		/// <summary>
		/// Whether to scroll slowly or to scroll fast. 1=slow, 2=normal, 3=fast,-1=backwards,-2=normal,-3=fast
		/// </summary>
		protected sbyte gear=1; // 1=slow, 2=normal, 3=fast

		protected Rectangle textRectangle;

		protected GAPIimage backGround;

		protected GAPIcolor backColor;

		protected GAPIrichText richText;
		#endregion------------------------------------------------------

		#region properties----------------------------------------------
		public sbyte Gear{
			set{
				if(value>3)gear=3;
				else if(value<-3)gear=-3;
				else gear=value;
			}
			get{return gear;}
		}

		/// <summary>
		/// BackgroundColor of the text box.
		/// </summary>
		public GAPIcolor BackgroundColor{
			set{backColor=value;}
			get{return backColor;}
		}
		#endregion-------------------------------------------------------

		/// <summary>
		/// Creator for the class.
		/// </summary>
		/// <param name="richText">Text To Scroll</param>
		public RichTextScrollBox(GAPIrichText richText,Rectangle bounds){
			Bounds=bounds;
			this.absoluteBounds=bounds;
			this.richText=richText;
			backColor=new GAPIcolor(new Color[]{Color.Green});
			textRectangle=new Rectangle(bounds.X+1,bounds.Y+1,bounds.Width-2,bounds.Height-2);
			textX=bounds.X+(bounds.Width-richText.Width)/2;
			// The text starts just below the bottom edge and scrolls upward into view.
			textScroll=bounds.Bottom+1;
		}//------------------------------------------------------

		/// <summary>
		/// Starts the scrolling. Has to be called BEFORE the Parent showed itself.
		/// </summary>
		public void startScrolling(){
			// A static parent's background is fetched and tinted once at start; otherwise the
			// parent repaints and the color is blended each frame.
			if(((IRepaintable)Parent).isStatic()){
				backGround=((IRepaintable)Parent).getBackgroundFor(Bounds);
				for(int i=0;i<backGround.Image.Length;i++){
					backGround.Image[i]=BlendFunctions.blend(backColor.Color,backGround.Image[i]);
				}
			}
			// Registration with the animator makes update run on each tick.
			Animator.animateMe(this,0,false);
		}//------------------------------------------------------

		/// <summary>
		/// Stopps scrolling. Has to be called AFTER the Parent hid itself and after 5 cycles of all other
		/// animated components.
		/// </summary>
		public void stopScrolling(){
			Animator.stopMyAnimation(this,0);
		}//------------------------------------------------------


		#region IAnimatable---------------------------------------------
		public void update() {
			// Ticks are marshalled to the control's thread, where the drawing happens. No step is
			// queued before the control has its window, nor while one is still waiting there.
			if(proceedQueued||!IsHandleCreated)return;
			proceedQueued=true;
			this.BeginInvoke(new SimpleInvokeDelegate(this.proceed));				
		}
		
		public void proceed() {
			proceedQueued=false;
			if(waitCycles>0){
				waitCycles--;
			}else{
				if(gear==1){
					// slow
					textScroll--;
					waitCycles=1;
				}else if(gear==2){
					// normal
					textScroll--;
				}else if(gear==3){	
					// fast
					textScroll-=10;
				}else if(gear==-1){
					// slow backwards
					if(textScroll<Bounds.Bottom+1){
						textScroll++;
						waitCycles=1;
					}
				}else if(gear==-2){
					// normal backwards
					if(textScroll<Bounds.Bottom+1){
						textScroll++;
					}
				}else if(gear==-3){	
					// fast backwards
					if(textScroll<Bounds.Bottom+1){
						textScroll+=8;
					}else{
						// The fast backward step of 8 can overshoot, so the position is reset to
						// the start.
						textScroll=Bounds.Bottom+1;
					}
				}

				// draw the backgorund
				if(backGround==null){
					((IRepaintable)Parent).repaint(Bounds);
					GAPIwrap.fillRectangle(backColor.Color,BlendFunctions.blend,(ushort)Bounds.X,(ushort)Bounds.Y,(ushort)Bounds.Width,(ushort)Bounds.Height);
				}else{
					GAPIwrap.drawPic(backGround,(ushort)Bounds.X,(ushort)Bounds.Y);
				}
				richText.drawRichText(textX,textScroll,textRectangle);
				richText.update();

				// display the surface on screen
				display();
				
				// AllTextShown is raised only once, the first time the rich text reports it was
				// fully drawn.
				if(!allShownMessaged&&richText.WasFullyDrawn){
					allShownMessaged=true;
					OnAllTextShown();
				}
			}
		}//------------------------------------------------------

		public override string Text{
			get{return "";}
		}


		public virtual void OnAllTextShown() {
			if (AllTextShown != null) 
			{
				AllTextShown();
			}
		}

		//---------------------------------------------------------------

		#endregion-----------------------------------------------------

		protected override void paintMe() {
			// draw the backgorund
			if(backGround==null){
				((IRepaintable)Parent).repaint(Bounds);
				GAPIwrap.fillRectangle(backColor.Color,BlendFunctions.blend,(ushort)Bounds.X,(ushort)Bounds.Y,(ushort)Bounds.Width,(ushort)Bounds.Height);
			}else{
				GAPIwrap.drawPic(backGround,(ushort)Bounds.X,(ushort)Bounds.Y);
			}

			richText.drawRichText(textX,textScroll,textRectangle);
			richText.update();
		}

		protected override void Dispose(bool disposing) {
			// Stops the animation so no more ticks reach a disposed control.
			Animator.stopMyAnimation(this,0);
			base.Dispose (disposing);
		}
	}//----------------------------------------------
}//---------------------------
