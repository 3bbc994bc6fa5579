using System;
using System.Drawing;
using System.Windows.Forms;

using PoRoBa;
using PoRoBa.gapiControls;

namespace PoRoBa.gui
{
	/// <summary>
	/// panel containing all information about the hero fighting/acting right now
	/// </summary>
	public class InfoBoxHero : GapiControl, IRepaintable
	{
		/// <summary>
		/// the game-input-panel that is the parent
		/// </summary>
		GameInputPanel daddy;
		
		/// <summary>
		/// the currently fighting/acting hero
		/// </summary>
		Hero hero;
		
		/// <summary>
		/// the map to retrieve the current charakter from
		/// </summary>
		Map map;
		
		//nameRectangle & statusRectangle are absolute bounds
		
		/// <summary>
		/// rectangle where the charakters name will be printed onto
		/// </summary>
		Rectangle nameRectangle=new Rectangle (83, 256, 67, 16);
		
		/// <summary>
		/// font to print the name with
		/// </summary>
		GAPIFont nameFont;
		
		/// <summary>
		/// rectangle where the charakters status will be printed onto
		/// </summary>
		Rectangle statusRectangle=new Rectangle ( 154,254,52,16);
		
		/// <summary>
		/// font to print the status with
		/// </summary>
		GAPIFont gFont;
				
		/// <summary>
		/// button to go one ability back
		/// </summary>
		PictureButton prevAbility;
		
		/// <summary>
		/// button to go one ability forth
		/// </summary>
		PictureButton nextAbility;
		
		/// <summary>
		/// index of the currently active ability of this charakter
		/// </summary>
		int currentAbilityIndex;
		
		GapiTextBox abilityDescriptor;
		
		PictureButton useButton;
		
		/// <summary>
		/// constructor
		/// </summary>
		public InfoBoxHero (GameInputPanel daddy, Map daMap)
		{
			this.daddy=daddy;
			this.map=daMap;
			
			this.gFont=SkinLoader.getFont (enmSkinFont.mediumFont);
			this.nameFont=SkinLoader.getFont ( enmSkinFont.mediumFont );
			
			this.Bounds=new Rectangle (62, 12, 146, 67);
			this.absoluteBounds = new Rectangle (62, 252, 146, 67);
			
			this.prevAbility = new PictureButton (
				(GAPIimage)RessourceManager.getRessource ("Image:scrollUp"), 
				(GAPIimage)RessourceManager.getRessource ("Image:scrollUp_pressed"),
				new Rectangle (2,2,14,25),
				this,
				new Rectangle (64,254, 14, 25) );
			this.prevAbility.setText ("");
			this.prevAbility.Enabled=false;
			this.prevAbility.Click += new EventHandler (prevAbility_Click);
			
			this.nextAbility = new PictureButton (
				(GAPIimage)RessourceManager.getRessource ("Image:scrollDown"), 
				(GAPIimage)RessourceManager.getRessource ("Image:scrollDown_pressed"),
				new Rectangle (2,40, 14, 25),
				this,
				new Rectangle (64,292,14,25));
			this.nextAbility.setText( "");
			this.nextAbility.Enabled=false;
			this.nextAbility.Click += new EventHandler ( nextAbility_Click);
			
			this.abilityDescriptor=new GapiTextBox ( new Rectangle ( 20, 20, 103, 44), new Rectangle (80, 272, 103, 44));
			this.abilityDescriptor.setText ("");
			this.abilityDescriptor.TextFont = this.gFont;
			this.abilityDescriptor.TextColor = SkinLoader.getColor( enmSkinColor.skinTextColor);
			this.abilityDescriptor.DrawTextCentered = true;
			this.abilityDescriptor.Parent=this;

			this.useButton=new PictureButton (SkinLoader.getPic (enmSkinImage.btnAct2).getRotatedBy90 (true), SkinLoader.getPic (enmSkinImage.btnAct1Pressed).getRotatedBy90 (true), new Rectangle (123,27,20,30), this, new Rectangle (185,281,20,30) );
			this.useButton.setText( "use");
			this.useButton.Enabled=false;
			this.useButton.Click += new EventHandler (useButton_Click);
		}

		/// <summary>
		/// The ability is used first and then the button state is read again, so an ability that
		/// just went into recovery disables the button.
		/// </summary>
		private void useButton_Click (object sender, EventArgs e)
		{
			daddy.useAbility(this.hero.Abilities[this.currentAbilityIndex]);
			
			// An ability counts as ready when RestRecovery is zero or below.
			this.useButton.Enabled=this.hero.Abilities[currentAbilityIndex].RestRecovery<=0;
			
			this.paintToScreen ();
		}
		
		private void nextAbility_Click (object sender, EventArgs e)
		{
			this.currentAbilityIndex++;
			// The index is limited to the last ability; reaching it disables the next button.
			if (!(this.currentAbilityIndex<this.hero.Abilities.Length-1))
			{
				this.nextAbility.Enabled=false;
				this.currentAbilityIndex=this.hero.Abilities.Length-1;
			}
			this.prevAbility.Enabled=true;	

			this.useButton.Enabled=this.hero.Abilities[currentAbilityIndex].RestRecovery<=0;
			this.abilityDescriptor.setText (this.hero.Abilities[currentAbilityIndex].getDescription());
			this.paintToScreen();
		}
		
		private void prevAbility_Click (object sender, EventArgs e)
		{
			this.currentAbilityIndex--;
			// Index 0 disables the previous button, so it cannot go below the first ability.
			if (!(this.currentAbilityIndex>0))
			{
				this.prevAbility.Enabled=false;
				this.currentAbilityIndex=0;
			}
			// This guards against an index past the end after the hero's abilities shrank, so it
			// is brought back to the last valid entry.
			if (!(this.currentAbilityIndex<this.hero.Abilities.Length))
			{
				this.currentAbilityIndex=this.hero.Abilities.Length-1;
			}
			this.nextAbility.Enabled=true;	
			this.useButton.Enabled=this.hero.Abilities[currentAbilityIndex].RestRecovery<=0;
			
			this.abilityDescriptor.setText (this.hero.Abilities[currentAbilityIndex].getDescription());
			this.paintToScreen();
		}
		
		/// <summary>
		/// updates the map object
		/// </summary>
		public void setNewMap ( Map newMap)
			{	
			this.map=newMap;
		}
		
		/// <summary>
		/// updates the abstract displayed but not level based gui-stuff, message boxes etc
		/// this gets called everytime a new player acts
		/// </summary>
		public void setInfo (Coordinate coord)
		{	
			// This runs every time a new charakter acts, and the ability index resets only when a
			// different hero is selected, so the same hero keeps the ability chosen last.
			Charakter c=map.getCharakterAt (coord);
			if ( c is Hero )
			{	
				//charakter changed, start with first ability again
				if (c != this.hero)
				{
					this.hero=(Hero)c;
					this.currentAbilityIndex=0;
					
					// With a single ability there is nothing to scroll to, so the next button
					// stays disabled; at the first ability there is nothing before it.
					this.nextAbility.Enabled=this.hero.Abilities.Length>1;
					this.prevAbility.Enabled=false;
				}
				
				if (this.hero.Abilities.Length>0)
				{
					this.abilityDescriptor.setText (this.hero.Abilities[currentAbilityIndex].getDescription() );
					
					this.useButton.Enabled=this.hero.Abilities[currentAbilityIndex].RestRecovery<=0;
				}
				else
				{
					this.abilityDescriptor.setText ("You will find abilities in here later in the game!");
					this.useButton.Enabled=false;
				}
			}
			else
			{
				// Anything that is not a hero clears the box and disables every button, so no
				// stale hero can be used.
				this.hero=null;
				this.nextAbility.Enabled=false;
				this.prevAbility.Enabled=false;
				this.abilityDescriptor.setText ("");
				this.useButton.Enabled=false;
			}
		
		}
		
		#region GapiControl

		/// <summary>
		/// gets called by GapiControl.paintToScreen so this repaints
		/// my daddy that I may be automatically updated onto the gapiSurface
		/// </summary>
		protected override void paintMe ()
		{	
			// The parent redraws the background under this box first, so old text and status bars
			// are wiped before drawing.
			daddy.repaint(this.absoluteBounds);
			// The index is checked against the current ability list because it can be out of range
			// after the list changed.
			if (hero!=null && currentAbilityIndex<hero.Abilities.Length && currentAbilityIndex>=0)
			{
				HeroAbility curAbility=hero.Abilities[ currentAbilityIndex ];
				
				//print name
				GAPIwrap.drawStringReliefed (curAbility.Name,  this.nameFont, this.nameRectangle.X, this.nameRectangle.Y, this.nameRectangle);
				GAPIwrap.drawString (curAbility.Name, this.nameFont, GAPIcolor.White.Color, BlendFunctions.solid, this.nameRectangle.X, this.nameRectangle.Y, this.nameRectangle);
				
				//print status
				GAPIwrap.fillRectangle( GAPIcolor.Black.Color, BlendFunctions.darker, this.statusRectangle );
				if (curAbility.RestRecovery<=0)
				{	
					GAPIwrap.fillRectangle( GAPIcolor.DarkGreen.Color, 
						BlendFunctions.blend, 
						new Rectangle (this.statusRectangle.X+1, this.statusRectangle.Y+1, this.statusRectangle.Width-2, this.statusRectangle.Height-2));	

					GAPIwrap.drawStringCentered( "ready", this.gFont, GAPIcolor.White, BlendFunctions.solid, this.statusRectangle );
				}
				else
				{
					//percentage of recovery made
					float percentage=(float)(curAbility.RecoveryTime - curAbility.RestRecovery)/curAbility.RecoveryTime;
					
					// The bar is inset by one pixel on each side, and its width scales with the
					// inner width of 50 pixels.
					GAPIwrap.fillRectangle( GAPIcolor.DarkGreen.Color, 
						BlendFunctions.blend, 
						new Rectangle (this.statusRectangle.X+1, this.statusRectangle.Y+1, (int)(percentage * (this.statusRectangle.Width-2)), this.statusRectangle.Height-2));	

					GAPIwrap.drawStringCentered( "ready in "+curAbility.RestRecovery, this.gFont, GAPIcolor.White, BlendFunctions.solid, this.statusRectangle ); 
				}
			}
			GAPIwrap.drawRectangle (GAPIcolor.Gray.Color, this.absoluteBounds);
		}
		
		public void repaint (Rectangle thisArea)
		{	daddy.repaint(thisArea);}
		
		/// <summary>
		/// Reports this control as static to the repaint system.
		/// </summary>
		public bool isStatic()
		{	return true;}


		public GAPIimage getBackgroundFor ( Rectangle rect )
		{	return daddy.getBackgroundFor(rect);}
		#endregion
	}
}
