/*
 * Draws and handles the charakter info strip of the game input panel. It shows the face, the two
 * actions, stat bars, armor and evasion values, four resistency gauges and the name for whatever
 * stands at a chosen map coordinate. setInfo picks the charakter and fills the child controls.
 * paintMe draws what the children do not: the backdrop, the name and the gauges. Clicks and mouse
 * movement are passed to the owning panel as tooltips, action boxes or the detail dialog.
 * Background and repaint requests are handed up to that panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;

namespace PoRoBa.gui
{
	public class InfoBoxCharakter:GapiControl,IRepaintable
	{
		GameInputPanel daddy;
		GAPIFont gFont;

		/// <summary>
		/// These four gauge frames are in absolute screen coordinates, not relative to the control,
		/// so the mouse handler converts event positions before testing them.
		/// </summary>
		private Rectangle resBluntRect=new Rectangle(152,286,13,32);
		private Rectangle resSharpRect=new Rectangle(166,286,13,32);
		private Rectangle resElementalRect=new Rectangle(180,286,13,32);
		private Rectangle resMagicRect=new Rectangle(194,286,13,32);

		private GapiPictureLabel face;
		private Coordinate charPicPosition=new Coordinate(64,254);
		
		private GapiPictureLabel act1Pic;
		private GapiTextBox act1Name;
		private GapiPictureLabel act2Pic;
		private GapiTextBox act2Name;

		private Coordinate namePosition=new Coordinate(97,254);
		
		private StatBars statBars;
		private Rectangle statsBounds=new Rectangle(2,34,58,32);

		private GapiTextBox evasionPointsBox;
		private GapiTextBox basicArmorBox;
		private Map map;
		private Coordinate activeCoord;
		private Charakter activeCharakter;

        
		
		public InfoBoxCharakter(GameInputPanel daddy,Map daMap):base()
		{
			this.daddy=daddy;
			gFont=SkinLoader.getFont(enmSkinFont.bigFont);
			map=daMap;
			
			// The relative and absolute rectangles differ only by 240 in y. Child absolute rects
			// are the box origin (62,252) plus their relative position; e.g. the face at (2,2) is
			// at (64,254).
			this.Bounds=new Rectangle(62,12,146,67);
			this.absoluteBounds=new Rectangle(62,252,146,67);
			
			face=new GapiPictureLabel(new Rectangle(2,2,30,30),new Rectangle(64,254,30,30));
			face.Parent=this;
			face.Click+=new EventHandler(this.face_Click);
			
			act1Pic=new GapiPictureLabel(new Rectangle(35,16,16,16),new Rectangle(97,268,16,16));
			act1Pic.Parent=this;
			act1Pic.Click+=new EventHandler(this.act1Click);
			
			act1Name=new GapiTextBox(new Rectangle(51,16,38,16),new Rectangle(113,268,38,16));
			act1Name.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			act1Name.AllowScrolling=false;
			act1Name.Parent=this;
			act1Name.Click+=new EventHandler(this.act1Click);
			
			act2Pic=new GapiPictureLabel(new Rectangle(91,16,16,16),new Rectangle(153,268,16,16));
			act2Pic.Parent=this;
			act2Pic.Click+=new EventHandler(this.act2Click);
			
			act2Name=new GapiTextBox(new Rectangle(107,16,38,16),new Rectangle(169,268,38,16));
			act2Name.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			act2Name.AllowScrolling=false;
			act2Name.Parent=this;
			act2Name.Click+=new EventHandler(this.act2Click);
			
			// The absolute rectangle is built from statsBounds plus the box origin:
			// (64,286,58,32).
			statBars=new StatBars(daddy,statsBounds,new Rectangle(statsBounds.X+absoluteBounds.X,statsBounds.Y+absoluteBounds.Y,statsBounds.Width,statsBounds.Height));
			statBars.Parent=this;
			statBars.BarBlendFunction=BlendFunctions.blend;
			
			basicArmorBox=new GapiTextBox(new Rectangle(63,34,26,15),new Rectangle(125,286,26,15));
			basicArmorBox.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			basicArmorBox.AllowScrolling=false;
			basicArmorBox.Parent=this;
			// MouseMove is wired to the same handler, so the tooltip also appears while the
			// pointer moves over the box.
			this.basicArmorBox.MouseDown+=new MouseEventHandler(this.basicArmorBox_MouseDown);
			this.basicArmorBox.MouseMove+=new MouseEventHandler(this.basicArmorBox_MouseDown);
			
			evasionPointsBox=new GapiTextBox(new Rectangle(63,50,26,15),new Rectangle(125,302,26,15));
			evasionPointsBox.TextFont=SkinLoader.getFont(enmSkinFont.mediumFont);
			evasionPointsBox.AllowScrolling=false;
			evasionPointsBox.Parent=this;
			this.evasionPointsBox.MouseDown+=new MouseEventHandler(this.evasionPointsBox_MouseDown);
			this.evasionPointsBox.MouseMove+=new MouseEventHandler(this.evasionPointsBox_MouseDown);
			

			//make it also react to mouseDowns that are being done at the specific resistency areas
			this.MouseDown+=new MouseEventHandler(this.InfoBoxCharakter_MouseDown);
			this.MouseMove+=new MouseEventHandler(this.InfoBoxCharakter_MouseDown);
		}
		
		
		public void setNewMap(Map newMap)
		{
			this.map=newMap;
		}
		
		/// <summary>
		/// The coordinate is stored even when invalid. Only a valid coordinate is looked up on the
		/// map, and whatever getCharakterAt returns decides between the filled and the
		/// question-mark display.
		/// </summary>
		public void setInfo(Coordinate nuCoord)
		{
			this.activeCoord=nuCoord;
			if(map.isValidCoordinate(nuCoord))
			{
				this.activeCharakter=this.map.getCharakterAt(nuCoord);
				this.statBars.setCharakter(this.map.getCharakterAt(nuCoord));
			}
			else
			{
				this.activeCharakter=null;
				this.statBars.setCharakter(null);
			}
			
			
			if(this.activeCharakter!=null)
			{
				this.face.Image=this.activeCharakter.getDetailPic();
				this.act1Pic.Image=this.activeCharakter.getAction(0).getProjectile();
				
				this.act1Name.setText(this.activeCharakter.getAction(0).getName());
				this.act2Pic.Image=this.activeCharakter.getAction(1).getProjectile();
				this.act2Name.setText(this.activeCharakter.getAction(1).getName());

				this.basicArmorBox.setText(""+this.activeCharakter.BasicArmor);
				this.evasionPointsBox.setText(""+this.activeCharakter.EvasionPoints);
			}
			else
			{
				this.face.Image=null;
				
				this.act1Pic.Image=null;
				
				this.act1Name.setText("?");
				this.act2Pic.Image=null;
				this.act2Name.setText("?");

				this.basicArmorBox.setText("?");
				this.evasionPointsBox.setText("?");
			}
		}
		
		
		/// <summary>
		/// The panel repaints the box's own area first, so the old name and gauges are wiped before
		/// they are drawn again.
		/// </summary>
		protected override void paintMe()
		{
			daddy.repaint(absoluteBounds);
			
			GAPIwrap.drawRectangle(GAPIcolor.Gray.Color,this.resBluntRect);
			GAPIwrap.drawRectangle(GAPIcolor.Gray.Color,this.resSharpRect);
			GAPIwrap.drawRectangle(GAPIcolor.Gray.Color,this.resElementalRect);
			GAPIwrap.drawRectangle(GAPIcolor.Gray.Color,this.resMagicRect);
			
			
			if(this.activeCharakter!=null)
			{
				// The name is drawn twice, as a relief and then additively in the team colour at
				// the same spot, clipped to the box.
				GAPIwrap.drawStringReliefed(this.activeCharakter.Name,gFont,this.namePosition.X,this.namePosition.Y,this.absoluteBounds);
				GAPIwrap.drawString(this.activeCharakter.Name,gFont,Constants.TEAM_COLORS[activeCharakter.Team].Color,BlendFunctions.add,this.namePosition.X,this.namePosition.Y,this.absoluteBounds);
				
				
				// Bars start one pixel inside the first frame and advance by frame width plus one
				// (14), giving x 153, 167, 181 and 195. Bar i therefore lands inside the i-th
				// frame from the left.
				int curBarStart=this.resBluntRect.X+1;
				for(int i=0;i<4;i++)
				{
					Resistency curRes=this.activeCharakter.getResistency(i);
					// All bars end at y 317, the inner bottom of the frames, and shrink from the
					// top by level: 30, 24, 18, 12 and 6 pixels. Any value other than the four
					// named ones gets the shortest bar.
					if(curRes==Resistency.immune)
					{
						GAPIwrap.fillRectangle(GAPIcolor.Red.Color,BlendFunctions.blend,new Rectangle(curBarStart,287,this.resBluntRect.Width-2,30));
					}
					else if(curRes==Resistency.strong)
					{
						GAPIwrap.fillRectangle(GAPIcolor.Orange.Color,BlendFunctions.blend,new Rectangle(curBarStart,293,this.resBluntRect.Width-2,24));
					}
					else if(curRes==Resistency.normal)
					{
						GAPIwrap.fillRectangle(GAPIcolor.Yellow.Color,BlendFunctions.blend,new Rectangle(curBarStart,299,this.resBluntRect.Width-2,18));
					}
					else if(curRes==Resistency.weak)
					{
						GAPIwrap.fillRectangle(GAPIcolor.Green.Color,BlendFunctions.blend,new Rectangle(curBarStart,305,this.resBluntRect.Width-2,12));
					}
					else
					{
						GAPIwrap.fillRectangle(GAPIcolor.LightGreen.Color,BlendFunctions.blend,new Rectangle(curBarStart,311,this.resBluntRect.Width-2,6));
					}
					curBarStart+=this.resBluntRect.Width+1;
				}
				
			}
			else
			{
				// With no charakter, each gauge frame is filled dark gray one pixel inside its
				// border.
				GAPIwrap.drawString("?????",this.gFont,GAPIcolor.Gray.Color,BlendFunctions.solid,this.namePosition.X,this.namePosition.Y,this.absoluteBounds);
				GAPIwrap.fillRectangle(GAPIcolor.DarkGray.Color,BlendFunctions.blend,new Rectangle(resBluntRect.X+1,resBluntRect.Y+1,resBluntRect.Width-2,resBluntRect.Height-2));
				GAPIwrap.fillRectangle(GAPIcolor.DarkGray.Color,BlendFunctions.blend,new Rectangle(resSharpRect.X+1,resSharpRect.Y+1,resSharpRect.Width-2,resSharpRect.Height-2));
				GAPIwrap.fillRectangle(GAPIcolor.DarkGray.Color,BlendFunctions.blend,new Rectangle(resElementalRect.X+1,resElementalRect.Y+1,resElementalRect.Width-2,resElementalRect.Height-2));
				GAPIwrap.fillRectangle(GAPIcolor.DarkGray.Color,BlendFunctions.blend,new Rectangle(resMagicRect.X+1,resMagicRect.Y+1,resMagicRect.Width-2,resMagicRect.Height-2));
			}
			
			GAPIwrap.drawRectangle(GAPIcolor.Gray.Color,this.absoluteBounds);
		
		}
		
		/// <summary>
		/// Does nothing when no charakter is selected. Otherwise the owning panel opens the detail
		/// dialog for it.
		/// </summary>
		private void face_Click(object sender, EventArgs e)
		{
			if(this.activeCharakter!=null)
			{
				this.daddy.showCharakterDetailDialog(this.activeCharakter);
			}
		}
		
		/// <summary>
		/// The box has no backdrop of its own, so repaint, isStatic and getBackgroundFor defer to
		/// the owning panel.
		/// </summary>
		public void repaint(Rectangle thisArea)
		{
			this.daddy.repaint(thisArea);
		}
		
		public bool isStatic()
		{
			return false;
		}
		
		public GAPIimage getBackgroundFor(Rectangle rect)
		{
			return daddy.getBackgroundFor(rect);
		}
		
		/// <summary>
		/// Releases the mouse capture the press would take, then converts the control-relative
		/// point to screen coordinates by adding the box origin; e.g. e=(92,40) becomes (154,292),
		/// which lies in the blunt frame.
		/// </summary>
		private void InfoBoxCharakter_MouseDown(object sender, MouseEventArgs e)
		{
			this.Capture=false;
			if(this.activeCharakter==null)
				return;
			
			int x=e.X+absoluteBounds.X;
			int y=e.Y+absoluteBounds.Y;
			if(this.resBluntRect.Contains(x,y))
			{
				// The frames map to action types in this order: blunt, sharp, elemental, magic.
				// The type is cast to byte to index EFFECT_TYPE_NAMES.
				this.daddy.showToolTip("this charakters resistency against "+Constants.EFFECT_TYPE_NAMES[(byte)enmActionTypes.blunt].ToUpper()+" attacks: "+this.activeCharakter.getResistency(enmActionTypes.blunt));
			}
			else if(this.resSharpRect.Contains(x,y))
			{
				this.daddy.showToolTip("this charakters resistency against "+Constants.EFFECT_TYPE_NAMES[(byte)enmActionTypes.sharp].ToUpper()+" attacks: "+this.activeCharakter.getResistency(enmActionTypes.sharp));
			}
			else if(this.resElementalRect.Contains(x,y))
			{
				this.daddy.showToolTip("this charakters resistency against "+Constants.EFFECT_TYPE_NAMES[(byte)enmActionTypes.elemental].ToUpper()+" attacks: "+this.activeCharakter.getResistency(enmActionTypes.elemental));
			}
			else if(this.resMagicRect.Contains(x,y))
			{
				this.daddy.showToolTip("this charakters resistency against "+Constants.EFFECT_TYPE_NAMES[(byte)enmActionTypes.magic].ToUpper()+" attacks: "+this.activeCharakter.getResistency(enmActionTypes.magic));
			}
		}
		
		/// <summary>
		/// Mouse capture is released here too, and nothing is shown while the box is empty.
		/// </summary>
		private void basicArmorBox_MouseDown(object sender, MouseEventArgs e)
		{
			this.basicArmorBox.Capture=false;
			if(this.activeCharakter==null)
				return;
			this.daddy.showToolTip("This fighter has "+this.activeCharakter.BasicArmor+" ARMOR points");
		}
		
		private void evasionPointsBox_MouseDown(object sender, MouseEventArgs e)
		{
			this.evasionPointsBox.Capture=false;
			if(this.activeCharakter==null)
				return;
			this.daddy.showToolTip("This fighter has "+this.activeCharakter.EvasionPoints+" EVASION points");
		}
		
		/// <summary>
		/// The action name box and the action icon share this handler, so clicking either opens the
		/// action box for slot 0.
		/// </summary>
		private void act1Click(object sender, EventArgs e)
		{
			if(this.activeCharakter==null)
				return;
			daddy.showActionBox(this.activeCharakter.getAction(0));
		}
		
		/// <summary>
		/// Same as act1Click, for action slot 1.
		/// </summary>
		private void act2Click(object sender, EventArgs e)
		{
			if(this.activeCharakter==null)
				return;
			daddy.showActionBox(this.activeCharakter.getAction(1));
		}
	}
}
