/*
 * Shows a scrollable table of named statistics, each with a right-aligned amount column and a
 * description that is passed to a BackgroundPanel parent when the pointer is over its row.
 * setStats wraps the texts and precomputes each row's vertical offset, paintMe draws the rows
 * shifted by the scroll bar's CurrentValue, and showDescription maps a pointer position back to a
 * row through the same offsets. The first paint caches the parent's background tinted with
 * backColor, and getBackgroundFor and repaint serve children from that cache, so they need paintMe
 * to have run first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;


namespace PoRoBa.gapiControls
{
	public class StatsBox : GapiControl, IRepaintable
	{
		#region  attributes  --------------------------------------
		/// <summary>
		/// Pixels taken from the right side of statsRectangle for the amounts column; names with an
		/// amount are wrapped to the remaining width.
		/// </summary>
		private static int AMOUNT_COLUMN_WIDTH=60;

		protected BlendFunction textBlendFunction=BlendFunctions.solid;
		protected GAPIcolor textColor=GAPIcolor.White;

		protected BlendFunction backBlendFunction=BlendFunctions.blend;
		protected GAPIcolor backColor=GAPIcolor.Black;
		protected GAPIimage backGround;
		protected GapiScrollBar scrollBar;

		protected GAPIcolor borderColor=GAPIcolor.Black;
		protected bool drawBorder=false;

		protected GAPIFont gFont;
		protected Rectangle statsRectangle;
		protected string[] statNames;
		protected string[] amounts;
		protected string[] descriptions;
		/// <summary>
		/// Top of each row in pixels from the top of the content, before scrolling; offsets[i]
		/// ascends with i.
		/// </summary>
		protected int[] offsets;
		#endregion----------------------------------------------------
		
		#region properties----------------------------------------------
		
		public GAPIcolor TextColor{
			set{if(value!=null)textColor=value;}
			get{return textColor;}
		}
		
		public GAPIcolor BackgroundColor{
			set{if(value!=null)backColor=value;}
			get{return backColor;}
		}

		public GAPIcolor BorderColor{
			set{if(value!=null)borderColor=value;}
			get{return borderColor;}
		}

		public bool DrawBorder{
			set{drawBorder=value;}
			get{return drawBorder;}
		}
		#endregion-----------------------------------------------------

		/// <summary>
		/// Creator for the class.
		/// </summary>
		/// <param name="parent">Parent of the component</param>
		/// <param name="bounds">Rectangle in which the this component is positioned</param>
		/// <param name="absoluteBounds">Absolute bounds of this component on screen</param>
		/// <param name="gFont">Font to use with this textbox</param>
		public StatsBox(Control parent, Rectangle bounds, Rectangle absoluteBounds, GAPIFont gFont ,ArrayList stats)
		{
			this.Parent = parent;
			this.Bounds=bounds;
			this.absoluteBounds=absoluteBounds;
			this.gFont=gFont;
			// The 20 pixels taken from the width leave room for the scroll bar strip at the right
			// edge.
			statsRectangle=new Rectangle(absoluteBounds.X,absoluteBounds.Y,absoluteBounds.Width-20,absoluteBounds.Height);

			MouseDown+=new MouseEventHandler(StatsBox_MouseDown);
			MouseMove+=new MouseEventHandler(StatsBox_MouseMove);

			// The scroll bar gets the same strip twice, once relative to this control and once in
			// absolute screen coordinates.
			scrollBar=new GapiScrollBar(
				new Rectangle(Bounds.Width-21,1,20,Bounds.Height-2),
				new Rectangle(absoluteBounds.Right-21,absoluteBounds.Y+1,20,absoluteBounds.Height-2)
				);
			scrollBar.MinValue=0;
			scrollBar.Scrolled+=new ScrolledHandler(scrollBar_Scrolled);
			Controls.Add(scrollBar);
			setStats(stats);
		}//------------------------------------------------------

		/// <summary>
		/// Creator for the class.
		/// </summary>
		/// <param name="bounds">Rectangle in which the this component is positioned</param>
		public StatsBox(Rectangle bounds, Rectangle absoluteBounds, GAPIFont gFont)
		{
			this.Bounds=bounds;
			this.absoluteBounds=absoluteBounds;
			statsRectangle=new Rectangle(absoluteBounds.X+1,absoluteBounds.Y+1,absoluteBounds.Width-23,absoluteBounds.Height-2);
			this.gFont=gFont;

			MouseDown+=new MouseEventHandler(StatsBox_MouseDown);
			MouseMove+=new MouseEventHandler(StatsBox_MouseMove);

			scrollBar=new GapiScrollBar(
				new Rectangle(Bounds.Width-21,1,20,Bounds.Height-2),
				new Rectangle(absoluteBounds.Right-21,absoluteBounds.Y+1,20,absoluteBounds.Height-2)
				);
			scrollBar.MinValue=0;
			scrollBar.Scrolled+=new ScrolledHandler(scrollBar_Scrolled);
			Controls.Add(scrollBar);
		}//------------------------------------------------------


		/// <summary>
		/// backColor is only blended in when the background is first cached in paintMe, so a new
		/// color shows only if that has not happened yet.
		/// </summary>
		public void switchToSkinDesign(){
			backColor=SkinLoader.getColor(enmSkinColor.menuBackColor);
			textColor=SkinLoader.getColor(enmSkinColor.menuTextColor);
			scrollBar.switchToSkinImages();
		}

		/// <summary>
		/// Each element must be a string[] holding name, amount and description; a null list leaves
		/// the previous rows in place.
		/// </summary>
		public void setStats(ArrayList stats){
			if(stats==null) return;
			statNames=new string[stats.Count];
			amounts=new string[stats.Count];
			descriptions=new string[stats.Count];
			offsets=new int[stats.Count];
			int curOffset=0;
			for(int i=0; i<statNames.Length;i++){
				if(((string[])stats[i])[1].Equals("")){
					// if there is nothing to print wraped use all the width
					statNames[i]=gFont.restructText(((string[])stats[i])[0],statsRectangle.Width,false);
				}else{
					// amount column alters the name space
					statNames[i]=gFont.restructText(((string[])stats[i])[0],statsRectangle.Width-AMOUNT_COLUMN_WIDTH,false);
				}
				amounts[i]=gFont.restructText(((string[])stats[i])[1],AMOUNT_COLUMN_WIDTH,false);
				descriptions[i]=((string[])stats[i])[2];
				offsets[i]=curOffset;
				// A row is as tall as the taller of its wrapped name and amount, plus the font's
				// inter-line space and one pixel.
				curOffset+=Math.Max(gFont.measureString(statNames[i]).Height,gFont.measureString(amounts[i]).Height)+gFont.InterLineSpace+1;
			}
			// The scroll range is the content height beyond the visible height; for example rows
			// totalling 300 pixels in a 200-pixel box allow scrolling from 0 to 100.
			scrollBar.MaxValue=curOffset-statsRectangle.Height;
			scrollBar.MinValue=0;
		}
		#region Helper--------------------------------------------------

		private void scrollBar_Scrolled(){
			invokePaintToScreen();
		}

		#endregion-----------------------------------------------------

		#region Paint---------------------------------------------------

		/// <summary>
		/// With no parent nothing is drawn, because the tinted background can only be taken from an
		/// IRepaintable parent.
		/// </summary>
		protected override void paintMe(){
			if(backGround==null){
				if(Parent==null)return;
				backGround=((IRepaintable)Parent).getBackgroundFor(absoluteBounds);
				for(int i=0;i<backGround.Image.Length;i++){
					backGround.Image[i]=backBlendFunction(backGround.Image[i],backColor.Color);
				}
			}
			int amountsX=statsRectangle.X+(statsRectangle.Width-AMOUNT_COLUMN_WIDTH);

			GAPIwrap.drawPic(backGround,absoluteBounds.X,absoluteBounds.Y,false,statsRectangle);
			if(statNames==null) return;
			for(int i=0;i<statNames.Length;i++){
				GAPIwrap.drawString(statNames[i],gFont,textColor.Color,textBlendFunction,
					statsRectangle.X,statsRectangle.Y-scrollBar.CurrentValue+offsets[i],statsRectangle);
				GAPIwrap.drawString(amounts[i],gFont,textColor.Color,textBlendFunction,
					amountsX,statsRectangle.Y-scrollBar.CurrentValue+offsets[i],statsRectangle);
			}
			if(drawBorder)GAPIwrap.drawRectangle(borderColor.Color,absoluteBounds);
		}//------------------------------------------------------
		#endregion
		#region IRepaintable-ImpelemtationParent----------------------

		/// <summary>
		/// Converts screen coordinates into the cached background's own coordinates by subtracting
		/// this control's absolute position.
		/// </summary>
		public GAPIimage getBackgroundFor(Rectangle rect){
			return backGround.getPartPic(new Rectangle(rect.X-absoluteBounds.X,rect.Y-absoluteBounds.Y,rect.Width,rect.Height));
		}

		/// <summary>
		/// Returning true lets a child cache the background once, as
		/// RichTextScrollBox.startScrolling does, instead of asking for repaints each frame.
		/// </summary>
		public bool isStatic(){
			return true;
		}//------------------------------------------------------

		public void repaint(Rectangle rect){
			GAPIwrap.drawPic(backGround,absoluteBounds.X,absoluteBounds.Y,false,rect);
		}//------------------------------------------------------
		#endregion----------------------------------------------------

		#region Events--------------------------------------------------
		private void StatsBox_MouseDown(object sender, MouseEventArgs e) {
			showDescription(e.X,e.Y);
		}
		private void StatsBox_MouseMove(object sender, MouseEventArgs e) {
			showDescription(e.X,e.Y);
		}
		/// <summary>
		/// The loop stops at the first row starting below the pointer and steps back one; with
		/// offsets 0, 20, 40, y=25 and no scroll it stops at 2 and shows row 1, while a point past
		/// every row shows the last one and a negative one shows nothing.
		/// </summary>
		private void showDescription(int x,int y){
			if(offsets==null)return;
			// find out which element was clicked
			int yPos=y+scrollBar.CurrentValue;
			int i=0;
			for(;i<offsets.Length;i++){
				if(yPos<offsets[i]){
					break;
				}
			}
			i--;
			if(i<0||i>=descriptions.Length)return;
			// show the description if any
			if(!(Parent is BackgroundPanel))return;
			((BackgroundPanel)Parent).showDescription(descriptions[i]);
		}
		#endregion-----------------------------------------------------

	}//----------------------------------------------------
}//---------------------------
