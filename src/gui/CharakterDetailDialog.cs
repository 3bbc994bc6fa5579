/*
 * Builds and runs a fixed-position, borderless detail window for one charakter: a header row with
 * face, name and map picture, an hp/sp/ap row, four selectable tags and a stats box below them,
 * plus an ok button. prepareForDisplay fills every widget from the charakter and must run before
 * the window is shown, because the tag handlers read activeChar. On its first paint the window
 * darkens the screen and keeps the captured region as its own backdrop. Later paints and repaint
 * requests redraw from that cached image. Clicking a tag moves the yellow border to it and refills
 * the stats box with that tag's content.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using PoRoBa.gapiControls;

namespace PoRoBa.gui{
	/// <summary>
	/// Each child gets two rectangles, one relative to the window and one in absolute screen
	/// coordinates, always offset by the bounds origin; e.g. the face at (1,1) sits on screen at
	/// (21,31).
	/// </summary>
	public class CharakterDetailDialog:Form,IRepaintable
	{
		/// <summary>
		/// Shared screen area: origin (20,30), 200 by 260. It is used for the form, for every
		/// child's absolute rectangle and for the grabbed backdrop.
		/// </summary>
		private static Rectangle bounds=new Rectangle(20,30,200,260);
		
		/// <summary>
		/// Backdrop captured on the first paint; null means the next paint grabs it afresh.
		/// </summary>
		private GAPIimage backGround;
		
		private GapiPictureLabel charFace;
		private GapiTextBox charName;
		private GapiPictureLabel charMapPic;
		
		private GapiTextBox hpValue;
		private GapiTextBox spValue;
		private GapiTextBox apValue;
		
		private GapiPictureLabel charakterTag;
		private GapiPictureLabel action1Tag;
		private GapiPictureLabel action2Tag;
		private GapiTextBox teTag;
		private Charakter activeChar;
		/// <summary>
		/// This value is stored but never read.
		/// </summary>
		private byte activeTeam;
		
		/// <summary>
		/// The border colour of the four tags doubles as selection state: exactly one tag holds
		/// activeBorder, and the click handlers test it to decide whether to act.
		/// </summary>
		private GAPIcolor inactiveBorder=GAPIcolor.Gray;
		private GAPIcolor activeBorder=GAPIcolor.Yellow;
		
		private StatsBox statsBox;
		
		private PictureButton btnResume;

		
		public CharakterDetailDialog():base()
		{
			this.MaximizeBox=false;
			this.ControlBox=false;
			this.FormBorderStyle=FormBorderStyle.None;
			this.MinimizeBox=false;
			
			this.Bounds=CharakterDetailDialog.bounds;
			this.Location=new Point(CharakterDetailDialog.bounds.X, CharakterDetailDialog.bounds.Y);
			this.StartPosition=FormStartPosition.Manual;
			
			// The header row leaves 30 pixels at each end: face at x 1, name from 31 with width
			// 200-2-60=138, map picture at 200-31=169.
			charFace=new GapiPictureLabel(new Rectangle(1,1,30,30),new Rectangle(bounds.X+1,bounds.Y+1,30,30));
			charFace.BorderColor=GAPIcolor.Gray;
			charFace.DrawBorder=true;
			charFace.Parent=this;
			charName=new GapiTextBox(new Rectangle(31,1,bounds.Width-2-60,30),new Rectangle(bounds.X+31,bounds.Y+1,bounds.Width-2-60,30));
			charName.setText("--");
			charName.TextFont=SkinLoader.getFont(enmSkinFont.bigFont);
			charName.Parent=this;
			charMapPic=new GapiPictureLabel(new Rectangle(bounds.Width-31,1,30,30),new Rectangle(bounds.Right-31,bounds.Y+1,30,30));
			charMapPic.BorderColor=GAPIcolor.Gray;
			charMapPic.DrawBorder=true;
			charMapPic.Parent=this;
			
			// (200-2)/3 = 66, so the hp, sp and ap boxes start at x 1, 67 and 133.
			int width=(bounds.Width-2)/3;
			hpValue=new GapiTextBox(new Rectangle(1,32,width,12),new Rectangle(bounds.X+1,bounds.Y+32,width,12));
			hpValue.setText("-/- hp");
			hpValue.TextColor=GAPIcolor.Red;
			hpValue.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			hpValue.Parent=this;
			spValue=new GapiTextBox(new Rectangle(1+width,32,width,12),new Rectangle(bounds.X+1+width,bounds.Y+32,width,12));
			spValue.setText("-/- sp");
			spValue.TextColor=GAPIcolor.Gold;
			spValue.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			spValue.Parent=this;
			apValue=new GapiTextBox(new Rectangle(1+2*width,32,width,12),new Rectangle(bounds.X+1+2*width,bounds.Y+32,width,12));
			apValue.setText("-/- ap");
			apValue.TextColor=GAPIcolor.Blue;
			apValue.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			apValue.Parent=this;
			
			// The tags sit 58 pixels apart at x 1, 59, 117 and 175. The last one ends at 199,
			// inside the 200-wide window.
			charakterTag=new GapiPictureLabel(new Rectangle(1,50,24,24),new Rectangle(bounds.X+1,bounds.Y+50,24,24));
			charakterTag.DrawBorder=true;
			charakterTag.BorderColor=activeBorder;
			charakterTag.Parent=this;
			charakterTag.Click+=new EventHandler(this.charakterTag_Click);
			
			action1Tag=new GapiPictureLabel(new Rectangle(59,50,24,24),new Rectangle(bounds.X+59,bounds.Y+50,24,24));
			action1Tag.DrawBorder=true;
			action1Tag.BorderColor=inactiveBorder;
			action1Tag.Parent=this;
			action1Tag.Click+=new EventHandler(this.action1Tag_Click);
			
			action2Tag=new GapiPictureLabel(new Rectangle(117,50,24,24),new Rectangle(bounds.X+117,bounds.Y+50,24,24));
			action2Tag.DrawBorder=true;
			action2Tag.BorderColor=inactiveBorder;
			action2Tag.Parent=this;
			action2Tag.Click+=new EventHandler(this.action2Tag_Click);
			
			teTag=new GapiTextBox(new Rectangle(175,50,24,24),new Rectangle(bounds.X+175,bounds.Y+50,24,24));
			teTag.setText("te");
			teTag.HasBorder=true;
			teTag.BorderColor=inactiveBorder;
			teTag.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			teTag.Parent=this;
			teTag.Click+=new EventHandler(this.teTag_Click);
			
			// Fills y 74 to 238, leaving room for the 18-high button placed at Height-19 = 241.
			statsBox=new StatsBox(new Rectangle(1,74,bounds.Width-2,164),new Rectangle(bounds.X+1,bounds.Y+74,bounds.Width-2,164),SkinLoader.getFont(enmSkinFont.mediumFont));
			statsBox.Parent=this;
			statsBox.DrawBorder=true;
			statsBox.BorderColor=GAPIcolor.Yellow;
			
			// Both button images are scaled to the inner width of 198 so the pressed and unpressed
			// states line up.
			GAPIimage unpressed=SkinLoader.getPic(enmSkinImage.menuBigButton).getResizedImage((ushort)(bounds.Width-2),18);
			GAPIimage pressed=SkinLoader.getPic(enmSkinImage.menuBigButtonPressed).getResizedImage((ushort)(bounds.Width-2),18);
			btnResume=new PictureButton(unpressed,pressed,new Rectangle(1,bounds.Height-19,bounds.Width-2,18),this,new Rectangle(bounds.X+1,bounds.Bottom-19,bounds.Width-2, 18));
			btnResume.setText("ok");
			btnResume.UnpressedBlendFunction=BlendFunctions.solid;
			btnResume.PressedBlendFunction=BlendFunctions.blend;
			btnResume.TextBlendFunction=BlendFunctions.solid;
			btnResume.Click+=new EventHandler(this.btnResume_Click);
		}
		
		
		
		
		/// <summary>
		/// Loads the charakter's face, name, map picture, points, action icons and main stats. The
		/// face, name and map borders take the colour from TEAM_COLORS indexed by the charakter's
		/// Team. The selection is reset to the charakter tag so the stats box and the borders
		/// agree.
		/// </summary>
		public void prepareForDisplay(Charakter nuActiveChar, byte nuActiveTeam)
		{
			this.activeChar=nuActiveChar;
			this.activeTeam=nuActiveTeam;
			
			this.charFace.Image=this.activeChar.getDetailPic();
			this.charFace.BorderColor=Constants.TEAM_COLORS[this.activeChar.Team];
			this.charName.setText(this.activeChar.Name);
			this.charName.TextColor=Constants.TEAM_COLORS[this.activeChar.Team];
			
			this.charMapPic.Image=this.activeChar.getPic(this.activeChar.LookingTo);
			this.charMapPic.BorderColor=Constants.TEAM_COLORS[this.activeChar.Team];
			
			this.hpValue.setText(this.activeChar.HP+"/"+this.activeChar.MaxHP+" hp");
			this.spValue.setText(this.activeChar.SP+"/"+this.activeChar.MaxSP+" sp");
			this.apValue.setText(this.activeChar.ActionPoints+"/"+this.activeChar.MaxAP+" ap");
			
			this.charakterTag.Image=nuActiveChar.getDetailPic();
			this.action1Tag.Image=nuActiveChar.getAction(0).getProjectile();
			this.action2Tag.Image=nuActiveChar.getAction(1).getProjectile();
			
			this.statsBox.setStats(this.activeChar.getCommentedStats());
			
			this.charakterTag.BorderColor=this.activeBorder;
			this.action1Tag.BorderColor=this.inactiveBorder;
			this.action2Tag.BorderColor=this.inactiveBorder;
			this.teTag.BorderColor=this.inactiveBorder;
		}
		
		
		/// <summary>
		/// On the first paint the screen is darkened, flushed and the bounds region is grabbed, so
		/// the dimmed game view becomes the backdrop. Every later paint redraws that image instead.
		/// The children then paint into the buffer, and drawingDone flushes only the dialog area.
		/// </summary>
		protected override void OnPaint (PaintEventArgs e)
		{
			if(this.backGround==null)
			{
				GAPIwrap.darkenScreen(18);
				GAPIwrap.drawingDone();
				
				this.backGround=GAPIwrap.grabFrame(CharakterDetailDialog.bounds);
			}
			else
			{
				GAPIwrap.drawPic(this.backGround,(ushort)CharakterDetailDialog.bounds.X,(ushort)CharakterDetailDialog.bounds.Y);
			}
			
			GAPIwrap.drawRectangle(GAPIcolor.Red.Color,this.Bounds);
			
			// Each entry in Controls is cast to GapiControl, so any child added to this form has
			// to be one or the cast throws.
			for(int i=0;i<this.Controls.Count;i++)
			{
				((GapiControl)this.Controls[i]).paintToBuffer();
			}
			
			GAPIwrap.drawingDone(CharakterDetailDialog.bounds);
		}
		
		protected override void OnPaintBackground (PaintEventArgs e)
		{
			//DONT!
		}

		
		/// <summary>
		/// True because the backdrop is a frozen image that does not change while the dialog is
		/// open.
		/// </summary>
		public bool isStatic()
		{
			return true;
		}
		
		/// <summary>
		/// Turns a screen rectangle into coordinates inside the backdrop image; e.g. a screen rect
		/// at (40,80) becomes (20,50) within the image.
		/// </summary>
		public GAPIimage getBackgroundFor(Rectangle rect)
		{
			return this.backGround.getPartPic(new Rectangle(rect.X-this.Bounds.X,rect.Y-this.Bounds.Y,rect.Width,rect.Height));
		}
		
		
		/// <summary>
		/// Restores only the given area by drawing the cached backdrop at the dialog origin,
		/// clipped to rect.
		/// </summary>
		public void repaint(Rectangle rect)
		{
			GAPIwrap.drawPic(this.backGround,CharakterDetailDialog.bounds.X,CharakterDetailDialog.bounds.Y,false,rect);
		}
		
		
		/// <summary>
		/// Clearing the backdrop makes the next showing of this same dialog grab the screen as it
		/// looks then, rather than reuse an old frame.
		/// </summary>
		private void btnResume_Click(object sender, EventArgs e)
		{
			this.backGround=null;
			this.Close();
		}
		
		/// <summary>
		/// Returns early when already selected, so repeated clicks cause no redraw. Otherwise all
		/// four tags are repainted, since any one of them may have lost the highlight, and the
		/// stats box goes back to the charakter's stats.
		/// </summary>
		private void charakterTag_Click(object sender, EventArgs e)
		{
			if(this.charakterTag.BorderColor==this.activeBorder)
				return;
			
			this.charakterTag.BorderColor=this.activeBorder;
			this.action1Tag.BorderColor=this.inactiveBorder;
			this.action2Tag.BorderColor=this.inactiveBorder;
			this.teTag.BorderColor=this.inactiveBorder;
			
			this.charakterTag.paintToScreen();
			this.action1Tag.paintToScreen();
			this.action2Tag.paintToScreen();
			this.teTag.paintToScreen();
			
			this.statsBox.setStats(this.activeChar.getCommentedStats());
			this.statsBox.paintToScreen();
		}
		
		/// <summary>
		/// Same pattern as the charakter tag, but the stats box shows the full description of
		/// action slot 0.
		/// </summary>
		private void action1Tag_Click(object sender, EventArgs e)
		{
			if(this.action1Tag.BorderColor==this.activeBorder)
				return;
			
			this.charakterTag.BorderColor=this.inactiveBorder;
			this.action1Tag.BorderColor=this.activeBorder;
			this.action2Tag.BorderColor=this.inactiveBorder;
			this.teTag.BorderColor=this.inactiveBorder;
			
			this.charakterTag.paintToScreen();
			this.action1Tag.paintToScreen();
			this.action2Tag.paintToScreen();
			this.teTag.paintToScreen();
			
			this.statsBox.setStats(this.activeChar.getAction(0).getFullDescription());
			this.statsBox.paintToScreen();
		}
		
		/// <summary>
		/// Same pattern, showing the full description of action slot 1.
		/// </summary>
		private void action2Tag_Click(object sender, EventArgs e)
		{
			if(this.action2Tag.BorderColor==this.activeBorder)
				return;
			
			this.charakterTag.BorderColor=this.inactiveBorder;
			this.action1Tag.BorderColor=this.inactiveBorder;
			this.action2Tag.BorderColor=this.activeBorder;
			this.teTag.BorderColor=this.inactiveBorder;
			
			this.charakterTag.paintToScreen();
			this.action1Tag.paintToScreen();
			this.action2Tag.paintToScreen();
			this.teTag.paintToScreen();
			
			this.statsBox.setStats(this.activeChar.getAction(1).getFullDescription());
			this.statsBox.paintToScreen();
		}
		
		/// <summary>
		/// Same pattern. The stats box then shows the charakter's linked temporary effects as rows
		/// of three strings.
		/// </summary>
		private void teTag_Click(object sender, EventArgs e)
		{
			if(this.teTag.BorderColor==this.activeBorder)
				return;
			
			this.charakterTag.BorderColor=this.inactiveBorder;
			this.action1Tag.BorderColor=this.inactiveBorder;
			this.action2Tag.BorderColor=this.inactiveBorder;
			this.teTag.BorderColor=this.activeBorder;
			
			this.charakterTag.paintToScreen();
			this.action1Tag.paintToScreen();
			this.action2Tag.paintToScreen();
			this.teTag.paintToScreen();
			
			
			ArrayList activeEffects=this.activeChar.getLinkedTempEffects();
			ArrayList reportMeThis=new ArrayList();
			
			string[] nuLine={"","",""};
			string[] endLine={"-----------------","",""};
			// Effects are joined with a blank row, a dashed row and another blank row between
			// them. With two effects the list is: the first effect's rows, blank, dashes, blank,
			// the second effect's rows.
			if(activeEffects.Count>0)
			{
				reportMeThis.AddRange(((TemporaryEffect)activeEffects[0]).getCommentedStats());
				
				for(int i=1;i<activeEffects.Count;i++)
				{
					reportMeThis.Add(nuLine);
					reportMeThis.Add(endLine);
					reportMeThis.Add(nuLine);
					reportMeThis.AddRange(((TemporaryEffect)activeEffects[i]).getCommentedStats());
				}
			}
			else
			{
				// With no effects, a single explanatory row keeps the box from being empty.
				string[] curLine={"There are currently no temporary effects influencing this character!","",""};
				reportMeThis.Add(curLine);
			}
			
			
			this.statsBox.setStats(reportMeThis);
			this.statsBox.paintToScreen();
		}
	}
}
