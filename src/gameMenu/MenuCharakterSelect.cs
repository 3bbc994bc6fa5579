/*
 * Lets the player browse the campaign's companions one at a time, inspect their stats and two
 * actions, promote them, and place them into a fixed number of companion slots for the active map.
 * The constructor sizes the slot array from the map's optional-character count and builds every
 * widget from the first companion, index 0. Afterwards `currentlyAvailable` (the companion being
 * viewed) and `currentlySelected` (the focused slot) drive every click handler, and each handler
 * repaints only the widgets it changed. The four tab menus are injected through setters after
 * construction, and the forward, back and tab buttons hand control to other menus via
 * `setCurrentMenu`.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu {
	/// <summary>
	/// Allows players to select roles and charakters
	/// </summary>
	public class MenuCharakterSelect : BackgroundPanel {
		
		/// <summary>
		/// Forward button: opens MenuStartMap, passing this menu together with the four injected
		/// tab menus.
		/// </summary>
		protected PictureButton goOnButton;


		/// <summary>
		/// Back-Button: goes back to Briefing
		/// </summary>
		protected PictureButton backButton;

		/// <summary>
		/// Button: goes to main-menu
		/// </summary>
		protected PictureButton toMainMenu;

		/// <summary>
		/// Button: charbox for the charakters
		/// </summary>
		protected GapiTextBox goToCharakterSelect;

		/// <summary>
		/// Button: switches to action select
		/// </summary>
		protected PictureButton goToActionSelect;

		/// <summary>
		/// Button: switches to item select
		/// </summary>
		protected PictureButton goToItemSelect;
		
		/// <summary>
		/// Button: switches to ability select
		/// </summary>
		protected PictureButton goToAbilitySelect;

		/// <summary>
		/// Button: switches to talent select
		/// </summary>
		protected PictureButton goToTalentSelect;


		/// <summary>
		/// Box which displays the name of the current character
		/// </summary>
		private GapiTextBox charName;

		/// <summary>
		/// Label to display the character's portrait
		/// </summary>
		private GapiPictureLabel charPortrait;

		/// <summary>
		/// Button to switch to another character
		/// </summary>
		private PictureButton previousPossible;

		/// <summary>
		/// Button to switch to another character
		/// </summary>
		private PictureButton nextPossible;

		/// <summary>
		/// StatsBox to show character's stats
		/// </summary>
		private StatsBox statsBox;


		/// <summary>
		/// BOx to display first action
		/// </summary>
		private GapiTextBox action1;

		/// <summary>
		/// Box to display second action
		/// </summary>
		private GapiTextBox action2;


		/// <summary>
		/// Label to viualize first action
		/// </summary>
		private GapiPictureLabel act1Pic;

		/// <summary>
		/// Label to visualize second action
		/// </summary>
		private GapiPictureLabel act2Pic;


		/// <summary>
		/// Button to take this character with you
		/// </summary>
		private PictureButton takeThis;

		/// <summary>
		/// Button to promote this character
		/// </summary>
		private PictureButton promote;


		/// <summary>
		/// Button to switch to another selected character
		/// </summary>
		private PictureButton previousSelected;

		/// <summary>
		/// Button to switch to other selectd character
		/// </summary>
		private PictureButton nextSelected;

		/// <summary>
		/// Labels to show smallpictures of all selected charakters
		/// </summary>
		private GapiPictureLabel[] selectedChars;



		/// <summary>
		/// Menu to select actions
		/// </summary>
		protected MenuActionSelect actionMenu;

		/// <summary>
		/// Items tab target, set through ItemSelectMenu; `goToItemSelect_Click` and
		/// `goOnButton_Click` pass on whatever is stored here.
		/// </summary>
		protected MenuItemSelect itemMenu;

		/// <summary>
		/// Abilities tab target, set through AbilitySelectMenu; used the same way as itemMenu.
		/// </summary>
		protected MenuAbilitySelect abilityMenu;

		/// <summary>
		/// Talents tab target, set through TalentSelectMenu; used the same way as itemMenu.
		/// </summary>
		protected MenuTalentSelect talentMenu;




		/// <summary>
		/// Charakters which can be chosen
		/// 
		/// </summary>
		private Charakter[] availableCharakters;

		/// <summary>
		/// Characters which have been chosen already
		/// </summary>
		private Charakter[] selectedCharakters;

		/// <summary>
		/// Sets the actionSelectMenu to activate this menu, prevents reference-errors because of references reaching in two directions
		/// </summary>
		public MenuActionSelect ActionSelectMenu {
			set {actionMenu = value;}
		}

		/// <summary>
		/// Same late injection as ActionSelectMenu, for the items tab.
		/// </summary>
		public MenuItemSelect ItemSelectMenu {
			set {itemMenu = value;}
		}

		/// <summary>
		/// Same late injection as ActionSelectMenu, for the abilities tab.
		/// </summary>
		public MenuAbilitySelect AbilitySelectMenu {
			set {abilityMenu = value;}
		}

		/// <summary>
		/// Same late injection as ActionSelectMenu, for the talents tab.
		/// </summary>
		public MenuTalentSelect TalentSelectMenu {
			set {talentMenu = value;}
		}


		/// <summary>
		/// Gives the resulting Roles back to other Menus which call this method
		/// </summary>
		public Charakter[] SelectedCharakters {
			// Compacts the slot array into a new array without the empty (null) slots, in two
			// passes: one to count, one to copy. For example, the slots [A, null, B] give [A, B],
			// and all-empty slots give a zero-length array. Callers receive a fresh array, so
			// changing it does not touch the slots.
			get {
				int ret = 0;
				for (int i = 0; i < selectedCharakters.Length; i++)
					if (selectedCharakters[i] != null)
							ret++;
				Charakter[] newSel = new Charakter[ret];
				ret = 0;
				for (int i = 0; i < selectedCharakters.Length; i++) {
					if (selectedCharakters[i] != null) {
						newSel[ret] = selectedCharakters[i];
						ret++;
					}
				}
				return newSel;
			}
		}

		/// <summary>
		/// When true, both action pictures show hit-zone images instead of projectiles. The flag
		/// persists while browsing, so previousPossible_Click and nextPossible_Click honour it for
		/// the next companion.
		/// </summary>
		private bool showHitZone = false;

		/// <summary>
		/// Index into availableCharakters of the companion currently shown. It starts at 0 and is
		/// kept within 0..Length-1 by enabling and disabling the arrow buttons.
		/// </summary>
		private int currentlyAvailable = 0;

		/// <summary>
		/// Index into selectedCharakters of the focused slot, which is drawn in the large centre
		/// picture selectedChars[2].
		/// </summary>
		private int currentlySelected = 0;



		/// <summary>
		/// Constructor
		/// </summary>
		public MenuCharakterSelect(PoRoBa parent) {

			 
			// Background image drawn by the BackgroundPanel base.
			image = SkinLoader.getPic(enmSkinImage.menuBackGround);

			// Covers the whole screen.
			Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			
			poroba =  parent;
			// All later widget setup reads index 0 of this array, so each use is guarded by a
			// Length > 0 check.
			availableCharakters = poroba.getCampaign().AllCompanions;


			// The slot count is one less than the map's optional-character count, clamped to zero.
			// For example, a count of 4 gives 3 slots, and a count of 0 or less gives no slots.
			// allPossibilitiesUsed adds the 1 back.
			if(poroba.getCampaign().ActiveMap.getOptionalCharsCount(poroba.getCampaign().PlayerTeam) <= 0)
				selectedCharakters = new Charakter[0];
			else
				selectedCharakters = new Charakter[poroba.getCampaign().ActiveMap.getOptionalCharsCount(poroba.getCampaign().PlayerTeam) - 1];


			// Close button at the top right; it opens the running main menu.
			toMainMenu = new PictureButton(
				(GAPIimage)RessourceManager.getRessource("Image:squareCross"),
				(GAPIimage)RessourceManager.getRessource("Image:squareCross_pressed"), 
				new Rectangle(220, 0, 20, 20), 
				this
				);
			toMainMenu.setText("");
			toMainMenu.setDescription("go to main-menu");
			toMainMenu.Click += new EventHandler(toMainMenu_Click);


			
			// Tab header for this page. It is a text box with no click handler and is painted in
			// the selected colour, so it marks the current tab among the picture tabs next to it.
			goToCharakterSelect = new GapiTextBox(new Rectangle(0, 0, 70, 23));
			goToCharakterSelect.Parent = this;

			goToCharakterSelect.setText("companions");
			goToCharakterSelect.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
			goToCharakterSelect.TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
			goToCharakterSelect.TextBlendFunction = BlendFunctions.solid;
			goToCharakterSelect.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			goToCharakterSelect.BackBlendFunction = BlendFunctions.blend;


			// Tab buttons are 30 pixels wide at x = 71, 102, 133 and 164, which leaves 1-pixel
			// gaps. Each uses the same image for its normal and pressed states, and a blend
			// function distinguishes the pressed state.
			goToActionSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabActions), SkinLoader.getPic(enmSkinImage.menuTabActions), 
				new Rectangle(71, 0, 30, 20),
				this
				);
			goToActionSelect.setText("");
			goToActionSelect.PressedBlendFunction = BlendFunctions.blend;
			goToActionSelect.setDescription("switch to actions tab");
			goToActionSelect.Click += new EventHandler(goToActionSelect_Click);
			

			goToItemSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabItems), SkinLoader.getPic(enmSkinImage.menuTabItems),
				new Rectangle(102, 0, 30, 20),
				this
			);
			goToItemSelect.setText("");
			goToItemSelect.setDescription("Switch to items tab");
			goToItemSelect.PressedBlendFunction = BlendFunctions.blend;
			goToItemSelect.Click += new EventHandler(goToItemSelect_Click);


			goToAbilitySelect= new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabAbilities), SkinLoader.getPic(enmSkinImage.menuTabAbilities),
				new Rectangle(133, 0, 30, 20),
				this
				);
			goToAbilitySelect.setText("");
			goToAbilitySelect.setDescription("Switch to abilities tab");
			goToAbilitySelect.PressedBlendFunction = BlendFunctions.blend;
			goToAbilitySelect.Click += new EventHandler(goToAbilitySelect_Click);


			goToTalentSelect= new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabTalents), SkinLoader.getPic(enmSkinImage.menuTabTalents),
				new Rectangle(164, 0, 30, 20),
				this
				);
			goToTalentSelect.setText("");
			goToTalentSelect.setDescription("Switch to talents tab");
			goToTalentSelect.PressedBlendFunction = BlendFunctions.blend;
			goToTalentSelect.Click += new EventHandler(goToTalentSelect_Click);

			// Name box. When companions exist it starts highlighted, because the stats box
			// initially shows the character's stats rather than an action description.
			charName = new GapiTextBox(new Rectangle(55, 30, 160, 30));
			charName.Parent = this;
			charName.switchToDesign(GapiTextBox.Designs.skinStandard);
			if (availableCharakters.Length > 0) {
				charName.switchToDesign(GapiTextBox.Designs.skinSelected);
				charName.setText(availableCharakters[0].Name);
				charName.Click += new EventHandler(charName_Click);
			}
			else
				charName.setText(" -- ");

			// Clicking the portrait uses the same handler as clicking the name, so either one
			// switches the stats box back to character stats.
			charPortrait = new GapiPictureLabel(new Rectangle(25, 30, 30, 30), new Rectangle(25, 30, 30, 30));
			charPortrait.Parent = this;
			charPortrait.UseBackGround = true;
			if (availableCharakters.Length > 0) {
				charPortrait.Click += new EventHandler(charName_Click);
				charPortrait.Image = availableCharakters[0].getDetailPic();
			}

			previousPossible = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 30, 25, 30), this);
			previousPossible.setText("");
			previousPossible.setDescription("go to previous possible companion");
			previousPossible.Click += new EventHandler(previousPossible_Click);
			// Starts disabled because browsing begins at index 0.
			previousPossible.Enabled = false;

			nextPossible = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(215, 30, 25, 30), this);
			nextPossible.setText("");
			nextPossible.setDescription("go to next possible companion");
			nextPossible.Click += new EventHandler(nextPossible_Click);

			// With fewer than 2 companions there is nowhere to move forward to.
			if (availableCharakters.Length < 2) {
				nextPossible.Enabled = false;
			}

			if (availableCharakters.Length > 0) {
				// The stats box exists only when there is at least one companion. Handlers that
				// call `statsBox` rely on being reachable only when companions exist.
				statsBox = new StatsBox(this, new Rectangle(5, 65, 230, 120), new Rectangle(5, 65, 230, 120), SkinLoader.getFont(enmSkinFont.menuFont), availableCharakters[0].getCommentedStats());
				statsBox.TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
				statsBox.BackgroundColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			}

			action1 = new GapiTextBox(new Rectangle(25, 186, 90, 20));
			action1.switchToDesign(GapiTextBox.Designs.skinSelectable);
			action1.Parent = this;
			action2 = new GapiTextBox(new Rectangle(125, 186, 90, 20));
			action2.switchToDesign(GapiTextBox.Designs.skinSelectable);
			action2.Parent = this;

			if (availableCharakters.Length > 0) {
				// Every companion is read as having exactly two actions, at indices 0 and 1.
				action1.setText(availableCharakters[0].getAction(0).getName());
				action2.setText(availableCharakters[0].getAction(1).getName());
				action1.Click += new EventHandler(action1_Click);
				action2.Click += new EventHandler(action2_Click);
			}
			else {
				action1.setText("--");
				action2.setText("--");
			}

			act1Pic = new GapiPictureLabel(new Rectangle(5, 186, 20, 20), new Rectangle(5, 186, 20, 20));
			act1Pic.Parent = this;

			if (availableCharakters.Length > 0) {
				act1Pic.Image = availableCharakters[0].getAction(0).getProjectile();
				act1Pic.Click += new EventHandler(act1Pic_Click);

			}

			act2Pic = new GapiPictureLabel(new Rectangle(215, 186, 20, 20), new Rectangle(215, 186, 20, 20));
			act2Pic.Parent = this;

			if (availableCharakters.Length > 0) {
				act2Pic.Image = availableCharakters[0].getAction(1).getProjectile();
				// Both action pictures share one handler, so clicking either one toggles hit-zone
				// mode for both.
				act2Pic.Click += new EventHandler(act1Pic_Click);
			}


			promote = new PictureButton(SkinLoader.getPic(enmSkinImage.menuPromote), SkinLoader.getPic(enmSkinImage.menuPromote), new Rectangle(195, 210, 40, 25), this);
			// The button label is the campaign-wide pool of remaining promotions, not the
			// character's own count.
			promote.setText(""+poroba.getCampaign().RestPromotions);
			promote.setDescription("press this button to promote this charakter");
			promote.Click += new EventHandler(promote_Click);
			// Promotion needs a companion, a positive campaign pool, and remaining promotions on
			// this character. promote_Click and the browse handlers recompute the same condition.
			if (availableCharakters.Length <= 0 || poroba.getCampaign().RestPromotions <= 0 || availableCharakters[0].RestPromotions <= 0)
				promote.Enabled =  false;


			takeThis = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowDown), SkinLoader.getPic(enmSkinImage.menuArrowDownPressed), new Rectangle(105, 210, 30, 25), this);
			takeThis.setText("");
			takeThis.setDescription("take this companion with you");
			takeThis.Click += new EventHandler(takeThis_Click);
			// Disabled when there is nothing to take or no slot to put it in.
			if (availableCharakters.Length <= 0 || selectedCharakters.Length < 1)
				takeThis.Enabled = false;


			previousSelected = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 245, 25, 30), this);
			previousSelected.setText("");
			previousSelected.setDescription("go to previous selected companion");
			previousSelected.Click += new EventHandler(previousSelected_Click);
			// Starts disabled because `currentlySelected` begins at slot 0.
			previousSelected.Enabled = false;

			nextSelected = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(215, 245, 25, 30), this);
			nextSelected.setText("");
			nextSelected.setDescription("go to next selected companion");
			nextSelected.Click += new EventHandler(nextSelected_Click);
			// With one slot or none, there is no next slot.
			if (selectedCharakters.Length < 2) {
				nextSelected.Enabled = false;
			}
			
			// A five-picture strip centred on the focused slot. Slots 0–1 show the two slots
			// before it, slot 2 (larger) shows the focused slot, and slots 3–4 show the two after
			// it. Slot 2 is created last but stored at index 2.
			selectedChars = new GapiPictureLabel[5];
			selectedChars[0] = new GapiPictureLabel(new Rectangle(28, 245, 30, 30), new Rectangle(28, 245, 30, 30));
			selectedChars[0].Enabled = false;
			selectedChars[1] = new GapiPictureLabel(new Rectangle(64, 245, 30, 30), new Rectangle(64, 245, 30, 30));
			selectedChars[1].Enabled = false;
			selectedChars[3] = new GapiPictureLabel(new Rectangle(146, 245, 30, 30), new Rectangle(146, 245, 30, 30));
			if (selectedCharakters.Length < 2)
				selectedChars[3].Enabled = false;
			selectedChars[4] = new GapiPictureLabel(new Rectangle(182, 245, 30, 30), new Rectangle(182, 245, 30, 30));
			if (selectedCharakters.Length < 3)
				selectedChars[4].Enabled = false;
			
			// The centre picture is 38 pixels instead of 30, sits 4 pixels higher, and gets a
			// selected-colour border to mark the focused slot.
			selectedChars[2] = new GapiPictureLabel(new Rectangle(101, 241, 38, 38), new Rectangle(101, 241, 38, 38));
			selectedChars[2].BorderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			
			if (selectedCharakters.Length < 1)
				selectedChars[2].Enabled = false;
			
			// Recomputes the Enabled state and image of all five pictures, superseding the
			// individual Enabled settings above.
			updateSelectedImages();

			backButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 280, 35, 35), this);
			backButton.setText("");
			backButton.setDescription("Show me the briefing again!");
			backButton.Click += new EventHandler(backButton_Click);

			goOnButton= new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(205, 280, 35, 35), this);
			goOnButton.setText("");
			goOnButton.setDescription("OK, let's FIGHT!");
			goOnButton.Click += new EventHandler(goOnButton_Click);
			
			// The shared description line inherited from BackgroundPanel, between the back and
			// forward buttons.
			descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
			descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			descriptor.Parent = this;
			if (availableCharakters.Length > 0)
				descriptor.setText("select your companions for this map");
			else
				descriptor.setText("you don't have companions yet!");

			// Added only when it was created, that is, when companions exist.
			if (availableCharakters.Length > 0) 
				Controls.Add(statsBox);
			
			for (int i = 0; i < 5; i++)
				Controls.Add(selectedChars[i]);
		}

		/// <summary>
		/// Spends one point from the campaign's promotion pool on the shown companion, then redraws
		/// its name and stats from the promoted character. The button stays enabled only while both
		/// the campaign pool and the companion's own remaining promotions are positive.
		/// </summary>
		private void promote_Click(object sender, System.EventArgs e) {
			availableCharakters[currentlyAvailable].promote();
			poroba.getCampaign().RestPromotions = poroba.getCampaign().RestPromotions - 1;
			charName.setText(availableCharakters[currentlyAvailable].Name);
			statsBox.setStats(availableCharakters[currentlyAvailable].getCommentedStats());
			statsBox.paintToScreen();
			charName.paintToScreen();
			promote.setText(""+poroba.getCampaign().RestPromotions);
			promote.Enabled = poroba.getCampaign().RestPromotions > 0 && availableCharakters[currentlyAvailable].RestPromotions > 0;
			promote.paintToScreen();
		}

		/// <summary>
		/// tests if there are still possibilities for characters to fight on a map
		/// </summary>
		/// <returns>true if no more charakters can be chosen</returns>
		public Boolean allPossibilitiesUsed() {

			// Example: with an optional count of 4, the array has 3 slots. With 3 of them filled,
			// selectedCount is 4, so 4 - 4 = 0 gives true. With 2 filled it is 4 - 3 = 1, which
			// gives false.
			int availablesCount = poroba.getCampaign().ActiveMap.getOptionalCharsCount(poroba.getCampaign().PlayerTeam); 
			int selectedCount = SelectedCharakters.Length + 1;

			return (availablesCount - selectedCount) <= 0;
		}

		private void goOnButton_Click(object sender, System.EventArgs e) {
			// Each navigation handler shows the loading icon before switching menus.
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(new MenuStartMap(poroba, this, actionMenu, itemMenu, abilityMenu, talentMenu));
		}

		private void backButton_Click(object sender, System.EventArgs e) {
			poroba.showLoadingIcon();
			// Opens the briefing again for the active map and passes this menu in, so the
			// selection made here is handed along.
			poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getBriefing(), null, this, true));
			}

		private void goToActionSelect_Click(object sender, System.EventArgs e) {
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(actionMenu);
		}

		private void goToAbilitySelect_Click(object sender, System.EventArgs e) {
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(abilityMenu);

		}

		private void goToItemSelect_Click(object sender, System.EventArgs e) {
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(itemMenu);
			}

		private void goToTalentSelect_Click(object sender, System.EventArgs e) {
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(talentMenu);
			}

		/// <summary>
		/// All widgets are filled from index `currentlyAvailable - 1` first, and only then is the
		/// index decremented. The name highlight and both action colours are reset so the stats box
		/// matches the character stats again. When the index reaches 0, the previous button is
		/// disabled, and the next button is re-enabled because a move back always leaves a
		/// successor.
		/// </summary>
		private void previousPossible_Click(object sender, System.EventArgs e) {
			if(!nextPossible.Enabled) {
				nextPossible.Enabled = true;
				nextPossible.paintToScreen();
			}
			
			charName.setText(availableCharakters[currentlyAvailable - 1].Name);
			charName.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			charPortrait.Image = availableCharakters[currentlyAvailable -1].getDetailPic();
			action1.setText(availableCharakters[currentlyAvailable -1].getAction(0).getName());
			action1.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			action2.setText(availableCharakters[currentlyAvailable -1].getAction(1).getName());
			action2.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			if (showHitZone) {
				act1Pic.Image = availableCharakters[currentlyAvailable -1].getAction(0).getHitZoneImage();
				act2Pic.Image = availableCharakters[currentlyAvailable -1].getAction(1).getHitZoneImage();
			}
			else {
				act1Pic.Image = availableCharakters[currentlyAvailable -1].getAction(0).getProjectile();
				act2Pic.Image = availableCharakters[currentlyAvailable -1].getAction(1).getProjectile();
			}
			statsBox.setStats(availableCharakters[currentlyAvailable -1].getCommentedStats());

			charName.paintToScreen();
			charPortrait.paintToScreen();
			action1.paintToScreen();
			action2.paintToScreen();
			act1Pic.paintToScreen();
			act2Pic.paintToScreen();
			statsBox.paintToScreen();

			currentlyAvailable--;
			if(!(currentlyAvailable > 0)) {
				previousPossible.Enabled = false;
				previousPossible.paintToScreen();
			}

			promote.Enabled = poroba.getCampaign().RestPromotions > 0 && availableCharakters[currentlyAvailable].RestPromotions > 0;
			promote.paintToScreen();
		}

		
		
		
		/// <summary>
		/// Mirror of previousPossible_Click: it reads index `currentlyAvailable + 1` and then
		/// increments. For example, with 3 companions, moving from 1 to 2 makes `2 &lt; 2` false,
		/// so the next button is disabled at the last companion.
		/// </summary>
		private void nextPossible_Click(object sender, System.EventArgs e) {
			if(!previousPossible.Enabled) {
				previousPossible.Enabled =  true;
				previousPossible.paintToScreen();
			}

			charName.setText(availableCharakters[currentlyAvailable +1].Name);
			charName.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			charPortrait.Image = availableCharakters[currentlyAvailable +1].getDetailPic();
			action1.setText(availableCharakters[currentlyAvailable +1].getAction(0).getName());
			action1.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			action2.setText(availableCharakters[currentlyAvailable +1].getAction(1).getName());
			action2.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			if (showHitZone) {
				act1Pic.Image = availableCharakters[currentlyAvailable +1].getAction(0).getHitZoneImage();
				act2Pic.Image = availableCharakters[currentlyAvailable +1].getAction(1).getHitZoneImage();
			}
			else {
				act1Pic.Image = availableCharakters[currentlyAvailable +1].getAction(0).getProjectile();
				act2Pic.Image = availableCharakters[currentlyAvailable +1].getAction(1).getProjectile();
			}
			statsBox.setStats(availableCharakters[currentlyAvailable +1].getCommentedStats());

			charName.paintToScreen();
			charPortrait.paintToScreen();
			action1.paintToScreen();
			action2.paintToScreen();
			act1Pic.paintToScreen();
			act2Pic.paintToScreen();
			statsBox.paintToScreen();

			currentlyAvailable++;
			if(!(currentlyAvailable < availableCharakters.Length - 1)) {
				nextPossible.Enabled = false;
				nextPossible.paintToScreen();
			}

			promote.Enabled = poroba.getCampaign().RestPromotions > 0 && availableCharakters[currentlyAvailable].RestPromotions > 0;
			promote.paintToScreen();
		}

		/// <summary>
		/// Moves the focused slot back by one and disables the previous button at slot 0. The whole
		/// five-picture strip is recomputed and repainted, because every picture shifts by one
		/// slot.
		/// </summary>
		private void previousSelected_Click(object sender, System.EventArgs e) {
			if(!nextSelected.Enabled) {
				nextSelected.Enabled =  true;
				nextSelected.paintToScreen();
			}

			currentlySelected--;
			if(!(currentlySelected > 0)) {
				previousSelected.Enabled = false;
				previousSelected.paintToScreen();
				}
			updateSelectedImages();
			for (int i = 0; i < 5; i++)
				selectedChars[i].paintToScreen();
		}

		private void nextSelected_Click(object sender, System.EventArgs e) {
			if(!previousSelected.Enabled) {
				previousSelected.Enabled =  true;
				previousSelected.paintToScreen();
			}

			currentlySelected++;
			// Example: with 3 slots, moving to slot 2 makes `2 < 2` false, so the next button is
			// disabled at the last slot.
			if(!(currentlySelected < selectedCharakters.Length - 1)) {
				nextSelected.Enabled = false;
				nextSelected.paintToScreen();
			}
			
			updateSelectedImages();
			for (int i = 0; i < 5; i++)
				selectedChars[i].paintToScreen();
		}

		/// <summary>
		/// Changes the selected chars in the control-panel
		/// </summary>
		private void updateSelectedImages() {
			int temp = 0;
			for(int i = 0; i < 5; i++) {
				// The picture index i maps to slot `currentlySelected + i - 2`. For example, at
				// slot 0, pictures 0 and 1 map to -1 and -2 and are disabled, and picture 2 maps
				// to slot 0. Positions outside 0..Length-1 are disabled and blanked.
				temp = -2 + i + currentlySelected;
				if(temp < 0 || temp >= selectedCharakters.Length) {
					selectedChars[i].Image = null;
					selectedChars[i].Enabled = false;
				}
				else {
					// A slot inside the range stays enabled even when it is empty; it just shows
					// no picture.
					selectedChars[i].Enabled = true;
					if(selectedCharakters[temp] != null)
						selectedChars[i].Image = selectedCharakters[temp].getDetailPic();

					else
						selectedChars[i].Image = null;
				}
			}
		}

		private void takeThis_Click(object sender, System.EventArgs e) {
			if(selectedCharakters.Length < 1) {
				takeThis.Enabled = false;
				takeThis.paintToScreen();
			}
			else {
				// A companion may occupy only one slot. If the shown companion already sits in
				// another slot, that slot is cleared first. For example, with slots [A, B, null],
				// taking B into slot 2 gives [A, null, B]. Whatever was in the focused slot is
				// overwritten.
				int replace = -1;
				for(int i = 0; i < selectedCharakters.Length; i++) {
					if(selectedCharakters[i] == null)
						continue;
					if(availableCharakters[currentlyAvailable].Equals(selectedCharakters[i])) {
						replace = i;
						break;
					}
				}
				if(replace >= 0) {
					selectedCharakters[replace] = null;
				}

				selectedCharakters[currentlySelected] = availableCharakters[currentlyAvailable];
				updateSelectedImages();
				for (int i = 0; i < 5; i++)
					selectedChars[i].paintToScreen();
			}
		}

		private void toMainMenu_Click(object sender, System.EventArgs e) {
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(new MenuRunningMain(poroba, this));
		}

		private void act1Pic_Click(object sender, System.EventArgs e) {
			// One flag drives both pictures, so they always show the same mode.
			showHitZone = !showHitZone;
			if (showHitZone) {
				act1Pic.Image = availableCharakters[currentlyAvailable].getAction(0).getHitZoneImage();
				act2Pic.Image = availableCharakters[currentlyAvailable].getAction(1).getHitZoneImage();
			}
			else {
				act1Pic.Image = availableCharakters[currentlyAvailable].getAction(0).getProjectile();
				act2Pic.Image = availableCharakters[currentlyAvailable].getAction(1).getProjectile();
			}
			act1Pic.paintToScreen();
			act2Pic.paintToScreen();
		}

		private void action1_Click(object sender, System.EventArgs e) {
			// The clicked action is highlighted while the name and the other action are dimmed,
			// and the stats box switches to that action's full description. charName_Click
			// switches it back.
			action1.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			action2.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			charName.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			statsBox.setStats(availableCharakters[currentlyAvailable].getAction(0).getFullDescription());

			action1.paintToScreen();
			action2.paintToScreen();
			charName.paintToScreen();
			statsBox.paintToScreen();
		}

		private void action2_Click(object sender, System.EventArgs e) {
			action1.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			action2.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			charName.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			statsBox.setStats(availableCharakters[currentlyAvailable].getAction(1).getFullDescription());

			action1.paintToScreen();
			action2.paintToScreen();
			charName.paintToScreen();
			statsBox.paintToScreen();
		}

		private void charName_Click(object sender, System.EventArgs e) {
			// The name and portrait handlers are attached only when companions exist, so this
			// check only guards direct calls.
			if(!(availableCharakters.Length > 0))
				return;

			action1.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			action2.BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			charName.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			statsBox.setStats(availableCharakters[currentlyAvailable].getCommentedStats());

			action1.paintToScreen();
			action2.paintToScreen();
			charName.paintToScreen();
			statsBox.paintToScreen();
		}
	}
}
