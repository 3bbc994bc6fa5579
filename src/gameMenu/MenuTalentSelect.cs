/*
 * Lets the player spend the campaign's remaining talent points on four talents of the selected
 * hero: robustness, dexterity, concentration and power. Each talent has a label and a StarsBox
 * sized to the hero's maximum level for it. One shared pool of points is counted in
 * talentPointsBox.Tag and mirrored into every StarsBox's AddableStars limit. starAdded and
 * starRemoved, wired to all four boxes, move that pool by one and repaint. Tab buttons switch to
 * sibling selection menus, which must be supplied through the write-only properties before they
 * are used. goOnButton_Click hands everything to MenuStartMap.
 */
namespace PoRoBa.gameMenu
{
	using System;
	using System.Windows.Forms;
	using global::PoRoBa.gapiControls;
	using System.Drawing;
	
	public class MenuTalentSelect : BackgroundPanel
	{
		protected PictureButton goOnButton;
		protected PictureButton backButton;
		
		protected PictureButton toMainMenu;
		protected PictureButton goToCharakterSelect;
		protected PictureButton goToActionSelect;
		protected PictureButton goToItemSelect;
		protected PictureButton goToAbilitySelect;
		/// <summary>
		/// A text box, not a button: it marks the current tab with the selected-tab colour and has
		/// no click handler.
		/// </summary>
		protected GapiTextBox goToTalentSelect;
		
		private GapiTextBox titleBox;
		private GapiTextBox youHaveLeftBox;
		private GapiTextBox talentPointsBox;
		private GapiTextBox robustnessBox;
		private StarsBox robustnessStars;
		private GapiTextBox dexterityBox;
		private StarsBox dexterityStars;
		private GapiTextBox concentrateBox;
		private StarsBox concentrateStars;
		private GapiTextBox powerBox;
		private StarsBox powerStars;
		
		private GapiTextBox bigDescriptor;
		
		#region members
		/// <summary>
		/// Sibling tab menus, assigned only through the write-only properties below. Until they are
		/// set, the tab handlers and goOnButton_Click pass null along.
		/// </summary>
		protected MenuCharakterSelect charMenu;
		protected MenuActionSelect actionMenu;
		protected MenuItemSelect itemMenu;
		protected MenuAbilitySelect abilityMenu;
		#endregion
		
		#region properties
		public MenuCharakterSelect CharakterSelectMenu
		{
			set { charMenu = value; }
		}
		
		public MenuActionSelect ActionSelectMenu
		{
			set { actionMenu = value; }
		}
		
		public MenuItemSelect ItemSelectMenu
		{
			set { itemMenu = value; }
		}
		
		public MenuAbilitySelect AbilitySelectMenu
		{
			set { abilityMenu = value; }
		}
		
		/// <summary>
		/// Stars added per talent, in the fixed order robustness, dexterity, concentration, power,
		/// as each StarsBox reports through getAddedStars.
		/// </summary>
		public short[] ChosenTalents
		{
			get 
			{
				short[] ret = new short[4];
				
				ret[0] = this.robustnessStars.getAddedStars();
				ret[1] = this.dexterityStars.getAddedStars();
				ret[2] = this.concentrateStars.getAddedStars();
				ret[3] = this.powerStars.getAddedStars();
				
				return ret;
			}
		}
		#endregion
		
		public MenuTalentSelect(PoRoBa parent)
		{
			this.image = SkinLoader.getPic(enmSkinImage.menuBackGround);			
			this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);	

			this.poroba = parent;
			
			this.ParentChanged += new EventHandler(MenuTalentSelect_ParentChanged);
			
			toMainMenu = new PictureButton(
				(GAPIimage) RessourceManager.getRessource("Image:squareCross"),
				(GAPIimage) RessourceManager.getRessource("Image:squareCross_pressed"),
				new Rectangle(220, 0, 20, 20),this);
			toMainMenu.setText("");
			toMainMenu.setDescription("go to main-menu");
			toMainMenu.Click += new EventHandler(toMainMenu_Click);
			
			
			goToCharakterSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabCharakters),
				SkinLoader.getPic(enmSkinImage.menuTabCharakters),
				new Rectangle(0, 0, 30, 20),this);
			goToCharakterSelect.setText("");
			goToCharakterSelect.setDescription("Switch to units tab");
			goToCharakterSelect.PressedBlendFunction = BlendFunctions.blend;
			goToCharakterSelect.Click +=new EventHandler(goToCharakterSelect_Click);
			
			goToActionSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabActions),
				SkinLoader.getPic(enmSkinImage.menuTabActions),
				new Rectangle(31, 0, 30, 20),this);
			goToActionSelect.setText("");
			goToActionSelect.PressedBlendFunction = BlendFunctions.blend;
			goToActionSelect.setDescription("switch to actions tab");
			goToActionSelect.Click +=new EventHandler(goToActionSelect_Click);
			
			goToItemSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabItems),
				SkinLoader.getPic(enmSkinImage.menuTabItems),
				new Rectangle(62, 0, 30, 20),this);
			goToItemSelect.setText("");
			goToItemSelect.setDescription("Switch to items tab");
			goToItemSelect.PressedBlendFunction = BlendFunctions.blend;
			goToItemSelect.Click +=new EventHandler(goToItemSelect_Click);
			
			goToAbilitySelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabAbilities),
				SkinLoader.getPic(enmSkinImage.menuTabAbilities),
				new Rectangle(93, 0, 30, 20),this);
			goToAbilitySelect.setText("");
			goToAbilitySelect.setDescription("Switch to abilities tab");
			goToAbilitySelect.PressedBlendFunction = BlendFunctions.blend;
			goToAbilitySelect.Click +=new EventHandler(goToAbilitySelect_Click);
			
			
			goToTalentSelect = new GapiTextBox(new Rectangle(124, 0, 70, 23));
			goToTalentSelect.Parent = this;
			goToTalentSelect.setText("talents");
			goToTalentSelect.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
			goToTalentSelect.TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
			goToTalentSelect.TextBlendFunction = BlendFunctions.solid;
			goToTalentSelect.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			goToTalentSelect.BackBlendFunction = BlendFunctions.blend;

			
			
			titleBox = new GapiTextBox(new Rectangle(20, 30, 200, 20));
			titleBox.setText("Choose your talents!");
			titleBox.switchToDesign(GapiTextBox.Designs.skinHeading);
			titleBox.Parent = this;
			
			youHaveLeftBox = new GapiTextBox(new Rectangle(2, 50, 180, 20));
			youHaveLeftBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			youHaveLeftBox.Parent = this;
			youHaveLeftBox.setText("Talentpoints left:");
			
			talentPointsBox = new GapiTextBox(new Rectangle(185, 50, 20, 20));
			talentPointsBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			talentPointsBox.Parent = this;
			// The pool starts at the campaign's RestTalentPoints. The Tag holds it as the number
			// that starAdded and starRemoved unbox and change; the text only displays it.
			talentPointsBox.setText("" + poroba.getCampaign().RestTalentPoints);
			
			talentPointsBox.Tag = poroba.getCampaign().RestTalentPoints;
			
			
			// One pair of handlers serves all four StarsBox controls, so a change on any row
			// updates the shared pool.
			StarsChangedHandler handleDelegateAdd = new StarsChangedHandler(starAdded);
			StarsChangedHandler handleDelegateRemove = new StarsChangedHandler(starRemoved);

			
			robustnessBox = new GapiTextBox(new Rectangle(5, 80, 130, 20));
			robustnessBox.Parent = this;
			robustnessBox.setText("robustness");
			robustnessBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			robustnessBox.MouseDown +=new MouseEventHandler(robustnessBox_MouseDown);
			
			byte maxTalent = (byte) poroba.getCampaign().SelectedHero.getMaxTalentLevels(Hero.HeroTalent.robustness);
			byte currentTalent = (byte) poroba.getCampaign().SelectedHero.getTalentLevels(Hero.HeroTalent.robustness);
			// The width allows 20 pixels per level plus 1 pixel between neighbours. For example, a
			// maximum of 5 gives 5*20 + 4 = 104 pixels. The box starts at the hero's current
			// level.
			robustnessStars = new StarsBox(new Rectangle(136, 80, (maxTalent * 20) + (maxTalent -1), 20), maxTalent, currentTalent);
			robustnessStars.Parent = this;
			// Each row may add up to the whole remaining pool. The four limits start equal, and
			// starAdded and starRemoved change all of them by the same step.
			robustnessStars.AddableStars = (sbyte) poroba.getCampaign().RestTalentPoints;
			robustnessStars.StarAdded += handleDelegateAdd;
			robustnessStars.StarRemoved += handleDelegateRemove;
			
			
			
			dexterityBox = new GapiTextBox(new Rectangle(5, 102, 130, 20));
			dexterityBox.Parent = this;
			dexterityBox.setText("dexterity");
			dexterityBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			dexterityBox.MouseDown +=new MouseEventHandler(dexterityBox_MouseDown);
			
			// maxTalent and currentTalent are reused for each remaining row, read again for that
			// row's talent.
			maxTalent = (byte) poroba.getCampaign().SelectedHero.getMaxTalentLevels(Hero.HeroTalent.dexterity);
			currentTalent = (byte) poroba.getCampaign().SelectedHero.getTalentLevels(Hero.HeroTalent.dexterity);
			dexterityStars = new StarsBox(new Rectangle(136, 102, (maxTalent * 20) + (maxTalent -1), 20), maxTalent, currentTalent);
			dexterityStars.Parent = this;
			dexterityStars.AddableStars = (sbyte) poroba.getCampaign().RestTalentPoints;
			dexterityStars.StarAdded += handleDelegateAdd;
			dexterityStars.StarRemoved += handleDelegateRemove;
			
			
			concentrateBox = new GapiTextBox(new Rectangle(5, 124, 130, 20));
			concentrateBox.Parent = this;
			concentrateBox.setText("concentration");
			concentrateBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			concentrateBox.MouseDown +=new MouseEventHandler(concentrateBox_MouseDown);
			
			maxTalent = (byte) poroba.getCampaign().SelectedHero.getMaxTalentLevels(Hero.HeroTalent.concentrate);
			currentTalent = (byte) poroba.getCampaign().SelectedHero.getTalentLevels(Hero.HeroTalent.concentrate);
			concentrateStars = new StarsBox(new Rectangle(136, 124, (maxTalent * 20) + (maxTalent -1), 20), maxTalent, currentTalent);
			concentrateStars.Parent = this;
			concentrateStars.AddableStars = (sbyte) poroba.getCampaign().RestTalentPoints;
			concentrateStars.StarAdded += handleDelegateAdd;
			concentrateStars.StarRemoved += handleDelegateRemove;
			
			
			powerBox = new GapiTextBox(new Rectangle(5, 146, 130, 20));
			powerBox.Parent = this;
			powerBox.setText("power");
			powerBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			powerBox.MouseDown +=new MouseEventHandler(powerBox_MouseDown);
			
			maxTalent = (byte) poroba.getCampaign().SelectedHero.getMaxTalentLevels(Hero.HeroTalent.power);
			currentTalent = (byte) poroba.getCampaign().SelectedHero.getTalentLevels(Hero.HeroTalent.power);
			powerStars = new StarsBox(new Rectangle(136, 146, (maxTalent * 20) + (maxTalent -1), 20), maxTalent, currentTalent);
			powerStars.Parent = this;
			powerStars.AddableStars = (sbyte) poroba.getCampaign().RestTalentPoints;
			powerStars.StarAdded += handleDelegateAdd;
			powerStars.StarRemoved += handleDelegateRemove;
			
			this.bigDescriptor = new GapiTextBox(new Rectangle(10, 170, 220, 100));
			this.bigDescriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			this.bigDescriptor.Parent = this;
			this.bigDescriptor.setText("");
			
			
			// ... and now the rest ...
			
			this.backButton = 
				new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft),
			                  SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed),
			                  new Rectangle(0, 280, 35, 35),this);
			this.backButton.setText("");
			
			this.backButton.setDescription("Show me the briefing again!");
			this.backButton.Click += new EventHandler(this.backButton_Click);
			
			
			//// NEXT BUTTON 
			this.goOnButton = 
				new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight),
				                  SkinLoader.getPic(enmSkinImage.menuArrowRightPressed),
				                  new Rectangle(205, 280, 35, 35),this);
			
			this.goOnButton.setText("");
			this.goOnButton.setDescription("OK, let's FIGHT!");
			this.goOnButton.Click += new EventHandler(this.goOnButton_Click);				
			
			// The descriptor ...
			this.descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
			this.descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			this.descriptor.Parent = this;
		}

		private void MenuTalentSelect_ParentChanged(object sender, EventArgs e)
		{
			// Star animation runs only while this menu is attached directly to the main PoRoBa
			// form. It is switched off when the menu is moved elsewhere or detached.
			if(this.Parent == poroba)
			{
				robustnessStars.AnimationActive = true;
				dexterityStars.AnimationActive = true;		
				concentrateStars.AnimationActive = true;		
				powerStars.AnimationActive = true;		
			}
			else
			{
				robustnessStars.AnimationActive = false;
				dexterityStars.AnimationActive = false;		
				concentrateStars.AnimationActive = false;		
				powerStars.AnimationActive = false;				
			}
		}
		
		public bool allPossibilitiesUsed()
		{
			// True once no row may add another star. The power test !(x > 0) is the same check as
			// x <= 0.
			return (robustnessStars.AddableStars <= 0) && (dexterityStars.AddableStars <= 0) && (concentrateStars.AddableStars <= 0) && (!(powerStars.AddableStars > 0));
		}
		

		/// <summary>
		/// Each talent label, when pressed, writes its explanation into bigDescriptor and repaints
		/// it at once. Several of these texts include the selected hero's name.
		/// </summary>
		private void powerBox_MouseDown(object sender, MouseEventArgs e)
		{
			this.bigDescriptor.setText("Influences, how much damage " + this.poroba.getCampaign().SelectedHero.Name + "'s actions cause and how fast the hero can regenerate health points");
	    	this.bigDescriptor.paintToScreen();
		}

		private void concentrateBox_MouseDown(object sender, MouseEventArgs e)
		{
	    	this.bigDescriptor.setText("Influences the maximum amount of special points, your hero can have the regeneration speed of special points, the likelihood of critical hits and the effect of heal-actions");
	    	this.bigDescriptor.paintToScreen();
		}
		void dexterityBox_MouseDown(object sender, MouseEventArgs e)
		{
	    	this.bigDescriptor.setText("Influences the maximum amount of action points, your hero can spend, the hit-probability of the " + this.poroba.getCampaign().SelectedHero.Name + "'s actions, and the amount of evasion points");
	    	this.bigDescriptor.paintToScreen();
		}

		void robustnessBox_MouseDown(object sender, MouseEventArgs e)
		{
		    	this.bigDescriptor.setText("Influences your heros maximum amount of health points and " + this.poroba.getCampaign().SelectedHero.Name + "'s basic armor");
		    	this.bigDescriptor.paintToScreen();
		}
			
		#region event handlers
		private void starAdded()
		{
			// Every row loses one addable star, not only the row that changed, because all rows
			// draw from one pool. For example, with 3 points left, adding a star sets all four
			// limits and the counter to 2.
			this.robustnessStars.AddableStars -= 1;
			this.dexterityStars.AddableStars -= 1;
			this.concentrateStars.AddableStars -= 1;
			this.powerStars.AddableStars -= 1;
			
			talentPointsBox.Tag = (int) talentPointsBox.Tag - 1;
			talentPointsBox.setText("" + (int) talentPointsBox.Tag);
			
			// All four rows are repainted, since every row's limit changed, along with the
			// counter.
			this.robustnessStars.paintToScreen();
			this.dexterityStars.paintToScreen();
			this.concentrateStars.paintToScreen();
			this.powerStars.paintToScreen();
			this.talentPointsBox.paintToScreen();
		}
		
		private void starRemoved()
		{
			// Inverse of starAdded: the point returns to the pool, so each limit and the counter
			// rise by one. For example, 2 becomes 3 again after the star just added is removed.
			this.robustnessStars.AddableStars += 1;
			this.dexterityStars.AddableStars += 1;
			this.concentrateStars.AddableStars += 1;
			this.powerStars.AddableStars += 1;
			
			talentPointsBox.Tag = (int) talentPointsBox.Tag + 1;
			talentPointsBox.setText("" + (int) talentPointsBox.Tag);
			
			this.robustnessStars.paintToScreen();
			this.dexterityStars.paintToScreen();
			this.concentrateStars.paintToScreen();
			this.powerStars.paintToScreen();
			this.talentPointsBox.paintToScreen();
		}

		private void toMainMenu_Click(object sender, EventArgs e)
		{
			// The in-game main menu is given this instance as an argument.
			this.poroba.setCurrentMenu(new MenuRunningMain(this.poroba,this));
		}

		private void goOnButton_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
					
			// All four sibling menus and this one are handed to MenuStartMap together.
			this.poroba.setCurrentMenu(new MenuStartMap(this.poroba,this.charMenu, this.actionMenu, this.itemMenu, this.abilityMenu, this));
		}
		
		private void backButton_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
			
			// Shows the briefing of the campaign's active map, not the campaign briefing that
			// MenuNewGame opens. This instance is passed as an argument.
			this.poroba.setCurrentMenu(new MenuBriefing(this.poroba, this.poroba.getCampaign().ActiveMap.getBriefing(), null, this,true));			
		}

		private void goToCharakterSelect_Click(object sender, EventArgs e)
		{
			// The tab handlers switch to the stored menu instances instead of building new ones.
			this.poroba.showLoadingIcon();
			
			this.poroba.setCurrentMenu(charMenu);
		}
		
		private void goToActionSelect_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
			
			this.poroba.setCurrentMenu(actionMenu);
		}
		
		private void goToItemSelect_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
			
			this.poroba.setCurrentMenu(itemMenu);
		}
		
		private void goToAbilitySelect_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
			
			this.poroba.setCurrentMenu(abilityMenu);
		}
		#endregion	
	}
}
