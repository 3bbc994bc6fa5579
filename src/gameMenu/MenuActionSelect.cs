/*
 * Shows a tabbed menu panel where the player browses the campaign's PossibleActions one at a time
 * and puts the shown action into one of two slots, act1 and act2, which start from the selected
 * hero's actions 0 and 1 and are exposed through Action1 and Action2. The field currentAction is
 * the index of the shown action; the arrow handlers move it one step, and the slot text boxes jump
 * it to the slot's action, all keeping the arrows' Enabled states in line with the index. Each
 * time the shown action changes, the take buttons are enabled only when that action is in neither
 * slot, so one action cannot fill both slots. The four sibling menus must be handed in through
 * their setter properties before their tabs are clicked, because the tab handlers switch to
 * exactly those instances, and the go-on button passes them, with this panel, on to MenuStartMap.
 */
using System;

namespace PoRoBa.gameMenu
{
	using System.Windows.Forms;
	using System.Drawing;
	using global::PoRoBa.gapiControls;

	public class MenuActionSelect : BackgroundPanel
	{
		protected PictureButton goOnButton;
		protected PictureButton backButton;
		protected PictureButton toMainMenu;
		protected PictureButton goToCharakterSelect;
		/// <summary>
		/// The tab for this menu is a plain text box with no click handler, drawn in the skin's
		/// selected colour so it reads as the active tab among the four picture-button tabs.
		/// </summary>
		protected GapiTextBox goToActionSelect;
		protected PictureButton goToItemSelect;
		protected PictureButton goToAbilitySelect;
		protected PictureButton goToTalentSelect;

		private GapiTextBox actionName;
		private GapiPictureLabel actionPic;
		private GapiPictureLabel hitZone;
		private PictureButton previousPossible;
		private PictureButton nextPossible;
		private StatsBox statsBox;
		protected PictureButton takeAsAction1;
		protected PictureButton takeAsAction2;
		private GapiTextBox action1;
		private GapiTextBox action2;
		private GapiPictureLabel act1Pic;
		private GapiPictureLabel act2Pic;

		/// <summary>
		/// Sibling menus are not created here; they come only through the setter properties, so
		/// clicking a tab shows whatever instance was last assigned.
		/// </summary>
		protected MenuCharakterSelect charakterMenu;
		protected MenuItemSelect itemMenu;
		protected MenuAbilitySelect abilityMenu;
		protected MenuTalentSelect talentMenu;

		/// <summary>
		/// Only this panel's two fields are changed by the take buttons; nothing in this class
		/// writes them back to the hero.
		/// </summary>
		protected Action act1;
		protected Action act2;

		/// <summary>the action selected by the user for the first action</summary>
		public Action Action1 {get{return act1;}}
		/// <summary>the action selected by the user for the second action</summary>
		public Action Action2 {get{return act2;}}
		/// <summary>the charakter-menu, which is visited by pressing the "charakter"-tab</summary>
		public MenuCharakterSelect CharakterSelectMenu {set{charakterMenu = value;}}
		/// <summary>the item-menu, which is visited by pressing the "item"-tab</summary>
		public MenuItemSelect ItemSelectMenu {set{itemMenu = value;}}
		/// <summary>the ability-menu, which is visited by pressing the "ability"-tab</summary>
		public MenuAbilitySelect AbilitySelectMenu {set{abilityMenu = value;}}
		/// <summary>the talent-menu, which is visited by pressing the "talent"-tab</summary>
		public MenuTalentSelect TalentSelectMenu {set{talentMenu = value;}}

		/// <summary>
		/// Index into PossibleActions of the action now shown, starting at 0 to match the
		/// constructor showing PossibleActions[0]; the arrow handlers keep it between 0 and Length
		/// - 1.
		/// </summary>
		int currentAction = 0;

		/// <summary>initial setup for the menu</summary>
		/// <param name="parent">reference to the calling PoRoBa-instance</param>
		public MenuActionSelect(PoRoBa parent) : base()
		{
			// The fields image, poroba and descriptor are not declared in this class and come from
			// BackgroundPanel.
			image = SkinLoader.getPic(enmSkinImage.menuBackGround);
			Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

			poroba = parent;
			// The slots are read from the hero before any control is built, because the
			// take-button check further down compares against the hero's actions.
			act1 = poroba.getCampaign().SelectedHero.getAction(0);
			act2 = poroba.getCampaign().SelectedHero.getAction(1);

			toMainMenu = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:squareCross"), (GAPIimage)RessourceManager.getRessource("Image:squareCross_pressed"), new Rectangle(220, 0, 20, 20), this); 
			toMainMenu.setText("");
			toMainMenu.setDescription("go to main-menu");
			toMainMenu.Click += new EventHandler(toMainMenu_Click);

			goToCharakterSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabCharakters), SkinLoader.getPic(enmSkinImage.menuTabCharakters), new Rectangle(0, 0, 30, 20), this);
			goToCharakterSelect.setText("");
			goToCharakterSelect.setDescription("Switch to companions tab");
			goToCharakterSelect.PressedBlendFunction = BlendFunctions.blend;
			goToCharakterSelect.Click += new EventHandler(goToCharakterSelect_Click);

			goToActionSelect = new GapiTextBox(new Rectangle(31, 0, 70, 23));
			goToActionSelect.Parent = this;
			goToActionSelect.setText("actions");
			goToActionSelect.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
			goToActionSelect.TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
			goToActionSelect.TextBlendFunction = BlendFunctions.solid;
			goToActionSelect.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			goToActionSelect.BackBlendFunction = BlendFunctions.blend;

			goToItemSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabItems), SkinLoader.getPic(enmSkinImage.menuTabItems), new Rectangle(102, 0, 30, 20), this);
			goToItemSelect.setText("");
			goToItemSelect.setDescription("Switch to items tab");
			goToItemSelect.PressedBlendFunction = BlendFunctions.blend;
			goToItemSelect.Click += new EventHandler(goToItemSelect_Click);

			goToAbilitySelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabAbilities), SkinLoader.getPic(enmSkinImage.menuTabAbilities), new Rectangle(133, 0, 30, 20), this);
			goToAbilitySelect.setText("");
			goToAbilitySelect.setDescription("Switch to abilities tab");
			goToAbilitySelect.PressedBlendFunction = BlendFunctions.blend;
			goToAbilitySelect.Click += new EventHandler(goToAbilitySelect_Click);

			goToTalentSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabTalents), SkinLoader.getPic(enmSkinImage.menuTabTalents), new Rectangle(164, 0, 30, 20), this);
			goToTalentSelect.setText("");
			goToTalentSelect.setDescription("Switch to talents tab");
			goToTalentSelect.PressedBlendFunction = BlendFunctions.blend;
			goToTalentSelect.Click += new EventHandler(goToTalentSelect_Click);

            actionName = new GapiTextBox(new Rectangle(55, 30, 130, 30));
			actionName.switchToDesign(GapiTextBox.Designs.skinStandard);
			actionName.Parent = this;
			// The constructor reads PossibleActions[0] for the name, picture, hit zone and stats,
			// so the campaign needs at least one possible action when this panel is built.
			actionName.setText(poroba.getCampaign().PossibleActions[0].getName());

			actionPic = new GapiPictureLabel(new Rectangle(25, 30, 30, 30), new Rectangle(25, 30, 30, 30));
			actionPic.Parent = this;
			actionPic.Image = poroba.getCampaign().PossibleActions[0].getProjectile();

			hitZone = new GapiPictureLabel(new Rectangle(185, 30, 30, 30), new Rectangle(185, 30, 30, 30));
			hitZone.Parent = this;
			hitZone.Image = poroba.getCampaign().PossibleActions[0].getHitZoneImage();

			previousPossible = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 30, 25, 30), this);
			previousPossible.setText("");
			previousPossible.setDescription("go to previous possible action");
			previousPossible.Click += new EventHandler(previousPossible_Click);
			// Browsing starts at index 0, so there is no previous action yet.
			previousPossible.Enabled = false;
			
			nextPossible = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(215, 30, 25, 30), this);
			nextPossible.setText("");
			nextPossible.setDescription("go to next possible action");
			nextPossible.Click += new EventHandler(nextPossible_Click);
			// With a single possible action there is nothing after it either.
			nextPossible.Enabled = poroba.getCampaign().PossibleActions.Length > 1;

			// The stats box gets this panel as its parent through its constructor instead of
			// through the Parent property used by the other controls.
			statsBox = new StatsBox(this, new Rectangle(5, 65, 230, 160), new Rectangle(5, 65, 230, 160), SkinLoader.getFont(enmSkinFont.menuFont), poroba.getCampaign().PossibleActions[0].getFullDescription());
			statsBox.switchToSkinDesign();

			action1 = new GapiTextBox(new Rectangle(25, 250, 90, 20));
			action1.Parent = this;
			action1.setText(poroba.getCampaign().SelectedHero.getAction(0).getName());
			action1.switchToDesign(GapiTextBox.Designs.skinSelectable);
			action1.Click += new EventHandler(action1_Click);

			action2 = new GapiTextBox(new Rectangle(125, 250, 90, 20));
			action2.Parent = this;
			action2.setText(poroba.getCampaign().SelectedHero.getAction(1).getName());
			action2.switchToDesign(GapiTextBox.Designs.skinSelectable);
			action2.Click += new EventHandler(action2_Click);

			act1Pic = new GapiPictureLabel(new Rectangle(5, 250, 20, 20), new Rectangle(5, 250, 20, 20));
			act1Pic.Parent = this;
			act1Pic.Image = poroba.getCampaign().SelectedHero.getAction(0).getProjectile();
			act2Pic = new GapiPictureLabel(new Rectangle(215, 250, 20, 20), new Rectangle(215, 250, 20, 20));
			act2Pic.Parent = this;
			act2Pic.Image = poroba.getCampaign().SelectedHero.getAction(1).getProjectile();

			takeAsAction1 = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowDown), SkinLoader.getPic(enmSkinImage.menuArrowDownPressed), new Rectangle(45, 225, 30, 25), this);
			takeAsAction1.setText("");
			takeAsAction1.setDescription("take this action as action1");
			takeAsAction1.Click += new EventHandler(takeAsAction1_Click);

			takeAsAction2 = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowDown), SkinLoader.getPic(enmSkinImage.menuArrowDownPressed), new Rectangle(165, 225, 30, 25), this);
			takeAsAction2.setText("");
			takeAsAction2.setDescription("take this action as action2");
			takeAsAction2.Click += new EventHandler(takeAsAction2_Click);

			// Same rule as in the arrow handlers, applied to the first shown action: if
			// PossibleActions[0] already fills slot 1 or slot 2, both take buttons start disabled
			// so it cannot be put into the other slot as well.
			if(poroba.getCampaign().PossibleActions[0].Equals(poroba.getCampaign().SelectedHero.getAction(0)) || poroba.getCampaign().PossibleActions[0].Equals(poroba.getCampaign().SelectedHero.getAction(1)))
			{
				takeAsAction1.Enabled = false;
				takeAsAction2.Enabled = false;
			}

			backButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 280, 35, 35), this);
			backButton.setText("");
			backButton.setDescription("Show me the briefing again!");
			backButton.Click += new EventHandler(backButton_Click);

			goOnButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(205, 280, 35, 35), this);
			goOnButton.setText("");
			goOnButton.setDescription("OK, let's FIGHT!");
			goOnButton.Click += new EventHandler(goOnButton_Click);

			// The text box sits between the back and go-on arrows at the bottom row of the panel.
			descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
			descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			descriptor.Parent = this;
		}

		/// <summary>action for button for continuing: let's go with this action-selection</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void goOnButton_Click(object sender, EventArgs e)
		{
			// A new MenuStartMap is built on each click, receiving this panel and the four sibling
			// menus.
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(new MenuStartMap(poroba, charakterMenu, this, itemMenu, abilityMenu, talentMenu));
		}

		/// <summary>action for button for charakter-select: go to charakter-select-menu</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void goToCharakterSelect_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// Switches to the instance set through CharakterSelectMenu, so that property must be
			// set before this tab is used.
			poroba.setCurrentMenu(charakterMenu);
		}

		/// <summary>action for button for item-select: go to item-select-menu</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void goToItemSelect_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// Switches to the instance set through ItemSelectMenu.
			poroba.setCurrentMenu(itemMenu);
		}

		/// <summary>action for button for ability-select: go to ability-select-menu</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void goToAbilitySelect_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// Switches to the instance set through AbilitySelectMenu.
			poroba.setCurrentMenu(abilityMenu);
		}

		/// <summary>action for button for talent-select: go to talent-select-menu</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void goToTalentSelect_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// Switches to the instance set through TalentSelectMenu.
			poroba.setCurrentMenu(talentMenu);
		}
		
		/// <summary>updates the action to be shown to the previous possible action</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void previousPossible_Click(object sender, EventArgs e)
		{
			// The button is only enabled while currentAction is above 0, so the index does not go
			// below 0 here; reaching 0 disables it. Example with three actions: from 2 the index
			// becomes 1 and the button stays enabled, and a second click gives 0 and disables it.
			currentAction--;
			if(currentAction <= 0)
			{
				previousPossible.Enabled = false;
				previousPossible.paintToScreen();
			}
			// Moving back always leaves an action after the shown one, so the next arrow is
			// re-enabled if it was off; the button is repainted at once so its new state shows.
			if(!nextPossible.Enabled)
			{
				nextPossible.Enabled = true;
				nextPossible.paintToScreen();
			}
			// The take buttons change their Enabled state here without their own repaint; the
			// Invalidate at the end redraws the whole panel, them included.
			if(act1.Equals(poroba.getCampaign().PossibleActions[currentAction]) || act2.Equals(poroba.getCampaign().PossibleActions[currentAction]))
			{
				takeAsAction1.Enabled = false;
				takeAsAction2.Enabled = false;
			}
			else
			{
				takeAsAction1.Enabled = true;
				takeAsAction2.Enabled = true;
			}

			actionName.setText(poroba.getCampaign().PossibleActions[currentAction].getName());
			actionPic.Image = poroba.getCampaign().PossibleActions[currentAction].getProjectile();
			hitZone.Image = poroba.getCampaign().PossibleActions[currentAction].getHitZoneImage();
			statsBox.setStats(poroba.getCampaign().PossibleActions[currentAction].getFullDescription());
			// Redraws the whole panel, unlike the take and slot handlers, which repaint only the
			// controls they change.
			Invalidate();
		}
		
		/// <summary>updates the action to be shown to the next possible action</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void nextPossible_Click(object sender, EventArgs e)
		{
			// Mirror of previousPossible_Click: the button is only enabled below the last index.
			// Example with three actions (Length 3): from 1 the index becomes 2, and 2 >= 3 - 1
			// disables the button.
			currentAction++;
			if(currentAction >= poroba.getCampaign().PossibleActions.Length - 1)
			{
				nextPossible.Enabled = false;
				nextPossible.paintToScreen();
			}
			if(!previousPossible.Enabled)
			{
				previousPossible.Enabled = true;
				previousPossible.paintToScreen();
			}
			// Disables both take buttons when the newly shown action already fills either slot.
			if(act1.Equals(poroba.getCampaign().PossibleActions[currentAction]) || act2.Equals(poroba.getCampaign().PossibleActions[currentAction]))
			{
				takeAsAction1.Enabled = false;
				takeAsAction2.Enabled = false;
			}
			else
			{
				takeAsAction1.Enabled = true;
				takeAsAction2.Enabled = true;
			}

			actionName.setText(poroba.getCampaign().PossibleActions[currentAction].getName());
			actionPic.Image = poroba.getCampaign().PossibleActions[currentAction].getProjectile();
			hitZone.Image = poroba.getCampaign().PossibleActions[currentAction].getHitZoneImage();
			statsBox.setStats(poroba.getCampaign().PossibleActions[currentAction].getFullDescription());
			Invalidate();
		}

		/// <summary>takes the selected action as action1</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void takeAsAction1_Click(object sender, EventArgs e)
		{
			// The shown action replaces slot 1; the earlier slot-1 action is simply dropped from
			// this panel.
			act1 = poroba.getCampaign().PossibleActions[currentAction];
			action1.setText(act1.getName());
			act1Pic.Image = act1.getProjectile();

			// The shown action now fills a slot, so by the one-action-per-slot rule both take
			// buttons are disabled.
			takeAsAction1.Enabled = false;
			takeAsAction2.Enabled = false;

			// Only the changed controls are repainted, not the whole panel.
			action1.paintToScreen();
			act1Pic.paintToScreen();
			takeAsAction1.paintToScreen();
			takeAsAction2.paintToScreen();
		}

		/// <summary>takes the selected action as action2</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void takeAsAction2_Click(object sender, EventArgs e)
		{
			// The shown action replaces slot 2; the earlier slot-2 action is dropped from this
			// panel.
			act2 = poroba.getCampaign().PossibleActions[currentAction];
			action2.setText(act2.getName());
			act2Pic.Image = act2.getProjectile();

			// Both take buttons are disabled because the shown action now fills slot 2.
			takeAsAction1.Enabled = false;
			takeAsAction2.Enabled = false;

			action2.paintToScreen();
			act2Pic.paintToScreen();
			takeAsAction1.paintToScreen();
			takeAsAction2.paintToScreen();
		}

		/// <summary>shows the action1</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void action1_Click(object sender, EventArgs e)
		{
			// Searches PossibleActions with Equals for the slot-1 action to learn its index; the
			// first match wins.
			int toShowAction = -1;
			for(int i = 0; i < poroba.getCampaign().PossibleActions.Length; i++)
				if(act1.Equals(poroba.getCampaign().PossibleActions[i]))
				{
					toShowAction = i;
					break;
				}
			// If slot 1 holds no action from PossibleActions, the click changes nothing.
			if(toShowAction < 0)
				return;

			// Jumping can land anywhere in the list, so both arrows are checked in both directions
			// rather than only re-enabled as in the step handlers. Example with four actions and
			// act1 at index 3: previous is enabled if off, and next is disabled because 3 >= 4 -
			// 1.
			currentAction = toShowAction;
			if(toShowAction > 0 && !previousPossible.Enabled)
			{
				previousPossible.Enabled = true;
				previousPossible.paintToScreen();
			}
			else if(toShowAction <= 0 && previousPossible.Enabled)
			{
				previousPossible.Enabled = false;
				previousPossible.paintToScreen();
			}
			if(toShowAction < poroba.getCampaign().PossibleActions.Length - 1 && !nextPossible.Enabled)
			{
				nextPossible.Enabled = true;
				nextPossible.paintToScreen();
			}
			else if(toShowAction >= poroba.getCampaign().PossibleActions.Length - 1 && nextPossible.Enabled)
			{
				nextPossible.Enabled = false;
				nextPossible.paintToScreen();
			}

			actionName.setText(act1.getName());
			actionPic.Image = act1.getProjectile();
			hitZone.Image = act1.getHitZoneImage();
			statsBox.setStats(act1.getFullDescription());
			// The shown action is the slot-1 action itself, so neither take button may assign it
			// again.
			takeAsAction1.Enabled = false;
			takeAsAction2.Enabled = false;

			// Each changed control is repainted one by one; the panel itself is not invalidated.
			actionName.paintToScreen();
			actionPic.paintToScreen();
			hitZone.paintToScreen();
			statsBox.paintToScreen();
			takeAsAction1.paintToScreen();
			takeAsAction2.paintToScreen();
		}

		/// <summary>shows the action2</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void action2_Click(object sender, EventArgs e)
		{
			// Same search as in action1_Click, for the slot-2 action; the first Equals match in
			// PossibleActions gives the index.
			int toShowAction = -1;
			for(int i = 0; i < poroba.getCampaign().PossibleActions.Length; i++)
				if(act2.Equals(poroba.getCampaign().PossibleActions[i]))
				{
					toShowAction = i;
					break;
				}
			// A slot-2 action not found in PossibleActions leaves the panel unchanged.
			if(toShowAction < 0)
				return;

			// Arrow states are set for the jumped-to index in both directions, as in
			// action1_Click.
			currentAction = toShowAction;
			if(toShowAction > 0 && !previousPossible.Enabled)
			{
				previousPossible.Enabled = true;
				previousPossible.paintToScreen();
			}
			else if(toShowAction <= 0 && previousPossible.Enabled)
			{
				previousPossible.Enabled = false;
				previousPossible.paintToScreen();
			}
			if(toShowAction < poroba.getCampaign().PossibleActions.Length - 1 && !nextPossible.Enabled)
			{
				nextPossible.Enabled = true;
				nextPossible.paintToScreen();
			}
			else if(toShowAction >= poroba.getCampaign().PossibleActions.Length - 1 && nextPossible.Enabled)
			{
				nextPossible.Enabled = false;
				nextPossible.paintToScreen();
			}

			actionName.setText(act2.getName());
			actionPic.Image = act2.getProjectile();
			hitZone.Image = act2.getHitZoneImage();
			statsBox.setStats(act2.getFullDescription());
			// Both take buttons are disabled because the shown action is the slot-2 action.
			takeAsAction1.Enabled = false;
			takeAsAction2.Enabled = false;

			actionName.paintToScreen();
			actionPic.paintToScreen();
			hitZone.paintToScreen();
			statsBox.paintToScreen();
			takeAsAction1.paintToScreen();
			takeAsAction2.paintToScreen();
		}

		/// <summary>action for button for main-menu: goes to the main-menu</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void toMainMenu_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// A new MenuRunningMain is built on each click and gets this panel passed in.
			poroba.setCurrentMenu(new MenuRunningMain(poroba, this));
		}

		/// <summary>action for button for going back to the briefing</summary>
		/// <param name="sender">calling object</param>
		/// <param name="e">additional event parameters</param>
		private void backButton_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// The briefing is rebuilt from the campaign's active map on each click; this panel is
			// passed to it, and the trailing arguments are null and true.
			poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getBriefing(), null, this, true));
		}
	}
}
