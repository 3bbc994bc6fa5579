/*
 * Builds the items tab shown before a map, where the hero's four equipment slots (helmet, shield,
 * armor, weapon) are each filled from the campaign's possible items of that type. The constructor
 * sorts the campaign items into four per-type lists and preloads each slot with the item of that
 * type the hero already carries. Clicking a slot makes it the active slot and points itemsToSelect
 * at its list. The arrow buttons then move shiftIndex through that list, and scrollAvailableItems
 * redraws a five-wide strip around it, puts the centred item into the active slot and refreshes
 * the name, description and virtue rows. The plus buttons spend the campaign's remaining
 * enhancements on the shown virtues, while the tab, back and go-on buttons hand control to other
 * menus through the parent.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu 
{

	public class MenuItemSelect : BackgroundPanel 
	{

		// tab switch buttons
		protected PictureButton toMainMenu, goOnButton, backButton;
		/// <summary>
		/// Tab buttons for the sibling menus; each Click handler passes the matching menu field
		/// below to setCurrentMenu.
		/// </summary>
		protected PictureButton goToCharakterSelect;
		protected PictureButton goToActionSelect;
		/// <summary>
		/// This is the tab now on screen, so it is a highlighted text box with no Click handler
		/// rather than a button.
		/// </summary>
		protected GapiTextBox	goToItemSelect;
		protected PictureButton goToAbilitySelect;
		protected PictureButton goToTalentSelect;
		/// <summary>
		/// References to the sibling tab menus stay null until the matching write-only setter below
		/// is called; goOnButton_Click passes all of them, plus this menu, on to MenuStartMap.
		/// </summary>
		protected MenuCharakterSelect charakterMenu;
		protected MenuActionSelect actionMenu;
		protected MenuAbilitySelect abilityMenu;
		protected MenuTalentSelect talentMenu;

		public MenuCharakterSelect CharakterSelectMenu{set{charakterMenu = value;}}
		public MenuActionSelect ActionSelectMenu{set{actionMenu = value;}}
		public MenuAbilitySelect AbilitySelectMenu{set{abilityMenu = value;}}
		public MenuTalentSelect TalentSelectMenu{set{talentMenu = value;}}
		/// <summary>
		/// Collects the Tag of each slot in the fixed order helmet, shield, armor, weapon and skips
		/// empty slots. For example, with only the helmet and weapon chosen, the result has length
		/// 2 and holds {helmet, weapon}.
		/// </summary>
		public HeroItem[] SelectedItems
		{
			get
			{
				ArrayList itemList = new ArrayList(4);
				if(helmetBox.Tag != null) itemList.Add(helmetBox.Tag);
				if(shieldBox.Tag != null) itemList.Add(shieldBox.Tag);
				if(armorBox.Tag != null) itemList.Add(armorBox.Tag);
				if(weaponBox.Tag != null) itemList.Add(weaponBox.Tag);

				HeroItem[] toReturn = new HeroItem[itemList.Count];
				for(int i = 0; i < toReturn.Length;i++) toReturn[i] = (HeroItem) itemList[i];
				return toReturn;
			}
		}

		#region copied items pool

		/// <summary>
		/// Per-type lists, each filled once in the constructor; itemsToSelect refers to one of them
		/// and never holds a copy.
		/// </summary>
		private ArrayList helmets;
		private ArrayList shields;
		private ArrayList armors;
		private ArrayList weapons;

		#endregion

		#region item display

		/// <summary>
		/// Equipment slots. Tag holds the chosen HeroItem, or null when the slot is empty, and the
		/// Image shows either that item or a skin placeholder.
		/// </summary>
		GapiPictureLabel 
			helmetBox,
			shieldBox,
			armorBox,
			weaponBox;

		GapiTextBox itemTypeTextBox;

		
		/// <summary>
		/// The slot whose list is being browsed, set only by switchItemType; the scroll, virtue and
		/// plus-button code reads its Tag.
		/// </summary>
		GapiPictureLabel activeTypeBox;
		ArrayList itemsToSelect;
		PictureButton prevItem, nextItem;
		GapiPictureLabel[] availableItems;
		/// <summary>
		/// Position in itemsToSelect of the item shown in the centre of the strip and placed in the
		/// active slot.
		/// </summary>
		int shiftIndex;

		GapiTextBox itemName;
		GapiTextBox itemDescriptionBox;
		GapiTextBox restEnhancements;
		GapiScrollBar scrollBar;
		/// <summary>
		/// Four visible virtue rows, with a plus button for each, showing the active item's virtues
		/// from scrollBar.CurrentValue onward.
		/// </summary>
		GapiTextBox[] itemVirtues;
		PictureButton[] virtuePromote;

		#endregion 


		/// <summary>
		/// the following constructor displays the hero's inventory
		/// </summary>
		public MenuItemSelect(PoRoBa parent)
			:base()
		{

			
			image = SkinLoader.getPic(enmSkinImage.menuBackGround);
			Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			poroba = parent;


			// create the tab-switch buttons
			#region tab-switch buttons

			toMainMenu = new PictureButton(
				(GAPIimage) RessourceManager.getRessource("Image:squareCross"),
				(GAPIimage) RessourceManager.getRessource("Image:squareCross_pressed"),
				new Rectangle(220,0,20,20),
				this);
			toMainMenu.setText("");
			toMainMenu.setDescription("go to main-menu");
			toMainMenu.Click+=new EventHandler(toMainMenu_Click);

			goToCharakterSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabCharakters),
				SkinLoader.getPic(enmSkinImage.menuTabCharakters),
				new Rectangle(0,0,30,20),
				this);
			goToCharakterSelect.setText("");
			goToCharakterSelect.setDescription("Switch to unit tab");
			goToCharakterSelect.PressedBlendFunction = BlendFunctions.blend;
			goToCharakterSelect.Click += new EventHandler(goToCharakterSelect_Click);
						
			goToActionSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabActions),
				SkinLoader.getPic(enmSkinImage.menuTabActions),
				new Rectangle(31,0,30,20),
				this);
			goToActionSelect.setText("");
			goToActionSelect.PressedBlendFunction = BlendFunctions.blend;

			goToActionSelect.setDescription("switch to actions tab");
			goToActionSelect.Click += new EventHandler(goToActionSelect_Click);

			goToItemSelect = new GapiTextBox(new Rectangle(62,0,70,23));
			goToItemSelect.Parent = this;
			goToItemSelect.setText("items");
			goToItemSelect.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
			goToItemSelect.TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
			goToItemSelect.TextBlendFunction = BlendFunctions.solid;
			goToItemSelect.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			goToItemSelect.BackBlendFunction = BlendFunctions.blend;
			
			goToAbilitySelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabAbilities),
				SkinLoader.getPic(enmSkinImage.menuTabAbilities),
				new Rectangle(133,0,30,20),
				this);
			goToAbilitySelect.setText("");
			goToAbilitySelect.setDescription("Switch to abilities tab");
			goToAbilitySelect.PressedBlendFunction = BlendFunctions.blend;
			goToAbilitySelect.Click += new EventHandler(goToAbilitySelect_Click);

			goToTalentSelect = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuTabTalents),
				SkinLoader.getPic(enmSkinImage.menuTabTalents),
				new Rectangle(164,0,30,20),
				this);
			goToTalentSelect.setText("");
			goToTalentSelect.setDescription("Switch to talents tab");
			goToTalentSelect.PressedBlendFunction = BlendFunctions.blend;
			goToTalentSelect.Click += new EventHandler(goToTalentSelect_Click);

			#endregion

			// sort available items by type
			helmets = new ArrayList();
			shields = new ArrayList();
			armors = new ArrayList();
			weapons = new ArrayList();

			int i;

			// Items whose Type matches none of the four cases go into no list, and each list keeps
			// the campaign's order.
			for(i = 0; i < parent.getCampaign().PossibleItems.Length; i++) 
			{
				switch(parent.getCampaign().PossibleItems[i].Type) 
				{
					case HeroItemType.helmet:
						helmets.Add(parent.getCampaign().PossibleItems[i]);
					break;
					case HeroItemType.shield:
						shields.Add(parent.getCampaign().PossibleItems[i]);
					break;
					case HeroItemType.armor:
						armors.Add(parent.getCampaign().PossibleItems[i]);
					break;
					case HeroItemType.weapon:
						weapons.Add(parent.getCampaign().PossibleItems[i]);
					break;
				};
			}

			// create item display!!
			#region item display

			//define things owned yet
			HeroItem owHelmet = null;
			HeroItem owShield = null;
			HeroItem owArmor = null;
			HeroItem owWeapon = null;

			// If the hero carries two items of the same type, the later one in Items is the one
			// that ends up in the slot.
			for(i = 0; i < parent.getCampaign().SelectedHero.Items.Length; i++) 
			{
				switch(parent.getCampaign().SelectedHero.Items[i].Type) 
				{
					case HeroItemType.helmet:
						owHelmet = parent.getCampaign().SelectedHero.Items[i];
						break;
					case HeroItemType.shield:
						owShield = parent.getCampaign().SelectedHero.Items[i];
						break;
					case HeroItemType.armor:
						owArmor = parent.getCampaign().SelectedHero.Items[i];
						break;
					case HeroItemType.weapon:
						owWeapon = parent.getCampaign().SelectedHero.Items[i];
						break;
				}
			}

			helmetBox = new GapiPictureLabel(
				new Rectangle(39,25,35,35),
				new Rectangle(39,25,35,35));
			helmetBox.Parent = this;
			helmetBox.UseBackGround = true;
			helmetBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			helmetBox.Click += new EventHandler(helmetBox_Click);
			// The Tag is set only when the hero owns an item of that type; a placeholder image
			// with a null Tag marks the slot as empty for SelectedItems and allPossibilitiesUsed.
			if(owHelmet != null) 
			{
				helmetBox.Image = owHelmet.Image;
				helmetBox.Tag = owHelmet;
			} else 
			{
				helmetBox.Image = SkinLoader.getPic(enmSkinImage.menuHelmet);
			}

			shieldBox = new GapiPictureLabel(
				new Rectangle(2,42,36,35),
				new Rectangle(2,42,36,35));
			shieldBox.Parent = this;
			shieldBox.UseBackGround = true;
			shieldBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			shieldBox.Click += new EventHandler(shieldBox_Click);
			if(owShield != null) 
			{
				shieldBox.Image = owShield.Image;
				shieldBox.Tag = owShield;
			} else 
			{
				shieldBox.Image = SkinLoader.getPic(enmSkinImage.menuShield);
			}

			armorBox = new GapiPictureLabel(
				new Rectangle(39,61,35,35),
				new Rectangle(39,61,35,35));
			armorBox.Parent = this;
			armorBox.UseBackGround = true;
			armorBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			armorBox.Click += new EventHandler(armorBox_Click);
			if(owArmor != null)
			{
				armorBox.Image = owArmor.Image;
				armorBox.Tag = owArmor;
			} else 
			{
				armorBox.Image = SkinLoader.getPic(enmSkinImage.menuArmor);
			}

			weaponBox = new GapiPictureLabel(
				new Rectangle(75,42,36,35),
				new Rectangle(75,42,36,35));
			weaponBox.Parent = this;
			weaponBox.UseBackGround = true;
			weaponBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			weaponBox.Click += new EventHandler(weaponBox_Click);
			if(owWeapon != null) 
			{
				weaponBox.Image = owWeapon.Image;
				weaponBox.Tag = owWeapon;
			} else 
			{
				weaponBox.Image = SkinLoader.getPic(enmSkinImage.menuWeapon);
			}

			itemTypeTextBox = new GapiTextBox(
				new Rectangle(115,42,123,35),
				new Rectangle(115,42,123,35));
			itemTypeTextBox.Parent = this;
			itemTypeTextBox.setText("---");
			itemTypeTextBox.switchToDesign(GapiTextBox.Designs.skinStandard);

			prevItem = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuArrowLeft),
				SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed),
				new Rectangle(0,100,25,30),
				this);
			prevItem.setText("");
			prevItem.setDescription("take previous item");
			// Both arrows start disabled; scrollAvailableItems enables them once a slot has been
			// chosen and the list allows moving.
			prevItem.Enabled = false;
			prevItem.Click += new EventHandler(prevItem_Click);

			nextItem = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuArrowRight),
				SkinLoader.getPic(enmSkinImage.menuArrowRightPressed),
				new Rectangle(215,100,25,30),
				this);
			nextItem.setText("");
			nextItem.setDescription("take next item");
			nextItem.Enabled = false;
			nextItem.Click +=new EventHandler(nextItem_Click);

			// The strip labels sit at x 28, 64, 101, 146 and 182. Index 2 is created last, but it
			// is the larger, highlighted centre label that shows the item at shiftIndex.
			availableItems = new GapiPictureLabel[5];
			availableItems[0] = new GapiPictureLabel(
				new Rectangle(28,100,30,30),
				new Rectangle(28,100,30,30));

			availableItems[1] = new GapiPictureLabel(
				new Rectangle(64,100,30,30),
				new Rectangle(64,100,30,30));

			availableItems[3] = new GapiPictureLabel(
				new Rectangle(146,100,30,30),
				new Rectangle(146,100,30,30));

			availableItems[4] = new GapiPictureLabel(
				new Rectangle(182,100,30,30),
				new Rectangle(182,100,30,30));

			availableItems[2] = new GapiPictureLabel(
				new Rectangle(101,97,38,38),
				new Rectangle(101,97,38,38));
			availableItems[2].BorderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);

			// This runs after all five entries have been assigned, and starts every strip label
			// disabled until a slot is chosen.
			for(i = 0; i < availableItems.Length; i++) 
			{
				availableItems[i].Enabled = false;
				availableItems[i].UseBackGround = true;
				availableItems[i].Parent = this;
			}

			itemName = new GapiTextBox(
				new Rectangle(40,140,160,22));
			itemName.Parent = this;
			itemName.switchToDesign(GapiTextBox.Designs.skinStandard);
			itemName.setText("");

			itemDescriptionBox = new GapiTextBox(
				new Rectangle(22,162,196,46),
				new Rectangle(22,162,196,46));
			itemDescriptionBox.switchToDesign(GapiTextBox.Designs.skinStandard);
			itemDescriptionBox.Parent = this;
			itemDescriptionBox.DrawTextCentered = false;
			itemDescriptionBox.setText("");

			restEnhancements = new GapiTextBox(
				new Rectangle(218,190,20,20));
			restEnhancements.switchToDesign(GapiTextBox.Designs.skinStandard);
			restEnhancements.Parent = this;
			// Shows the campaign's count of enhancements still to spend; MenuItemSelect_Click
			// lowers it and refreshes this box.
			restEnhancements.setText("" + poroba.getCampaign().RestEnhancements);

			scrollBar = new GapiScrollBar(
				new Rectangle(2,210,20,70),	new Rectangle(2,210,20,70));
			// The range is 0 to 0 until scrollAvailableItems shows an item with more than four
			// virtues.
			scrollBar.MaxValue = 0;
			scrollBar.MinValue = 0;
			scrollBar.Parent = this;
			scrollBar.switchToSkinImages();
			scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);

			itemVirtues = new GapiTextBox[4];
			virtuePromote = new PictureButton[4];

			// Rows are 17 pixels apart, so rows 0 to 3 start at y 210, 227, 244 and 261, beside
			// the 70-pixel scroll bar.
			for(i = 0; i < 4; i++) 
			{
				itemVirtues[i] = new GapiTextBox(
					new Rectangle(22,210 + i * 17,196,16));
				itemVirtues[i].switchToDesign(GapiTextBox.Designs.skinStandard);
				itemVirtues[i].setText("");
				itemVirtues[i].Parent = this;
						
				virtuePromote[i] = new PictureButton(
					SkinLoader.getPic(enmSkinImage.menuPlus),
					SkinLoader.getPic(enmSkinImage.menuPlusPressed),
					new Rectangle(218,210 + i * 17,20,16),
					this);
				virtuePromote[i].setText("");
				virtuePromote[i].setDescription("strengthen the item");
				virtuePromote[i].Enabled = false;
				// All four plus buttons share one handler, which finds its row by comparing sender
				// with virtuePromote.
				virtuePromote[i].Click += new EventHandler(MenuItemSelect_Click);
			}
			#endregion

			#region backButton and goOnButton
			
			backButton = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuArrowLeft),
				SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed),
				new Rectangle(0,280,35,35),
				this);
			backButton.setText("");
			backButton.setDescription("Show me the briefing again!");
			backButton.Click+=new EventHandler(backButton_Click);

						
			goOnButton = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuArrowRight),
				SkinLoader.getPic(enmSkinImage.menuArrowRightPressed),
				new Rectangle(205,280,35,35),
				this);
			goOnButton.setText("");
			goOnButton.setDescription("OK, go on");
			goOnButton.Click += new EventHandler(goOnButton_Click);


			descriptor = new GapiTextBox(new Rectangle(40,280,160,35));
			
			descriptor.Parent = this;
			descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			descriptor.setText("select your hero's items for this map");
			
			#endregion

			Controls.Add(goToCharakterSelect);
			Controls.Add(goToActionSelect);
			Controls.Add(goToItemSelect);
			Controls.Add(goOnButton);

			Controls.Add(descriptor);
		}

		


		/// <summary>
		/// Scrolling changes only the virtue offset, so it is enough to redraw the four rows.
		/// </summary>
		private void scrollBar_Scrolled() 
		{
			updateVirtues();
		}

		/// <summary>
		/// If no row matches sender, the loop ends with index 4 and clicked false, and the method
		/// returns. The virtue used is the row plus the scroll offset: row 1 with CurrentValue 2
		/// enhances Virtues[3].
		/// </summary>
		private void MenuItemSelect_Click(object sender, System.EventArgs e) 
		{
			int index;
			bool clicked = false;

			for(index = 0; index < 4; index++) 
				if(sender == virtuePromote[index]) 
				{
					clicked = true;
					break;
				}
			HeroItem item = (HeroItem) activeTypeBox.Tag;
			if(!clicked || item == null || index + scrollBar.CurrentValue >= item.Virtues.Length) return;
			HeroItemVirtue virtue = item.Virtues[index + scrollBar.CurrentValue];
			virtue.enhance();
			itemVirtues[index].setText(virtue.ToString());
			// This check runs before the decrement below. With RestEnhancements at 1 the button
			// can stay enabled here, but the count then drops to 0 and the loop at the end
			// disables all four buttons.
			virtuePromote[index].Enabled = poroba.getCampaign().RestEnhancements > 0 && virtue.enhancables > 0;
			itemVirtues[index].paintToScreen();
			virtuePromote[index].paintToScreen();
			poroba.getCampaign().RestEnhancements--;
			restEnhancements.setText("" + poroba.getCampaign().RestEnhancements);
			restEnhancements.paintToScreen();
			if(poroba.getCampaign().RestEnhancements < 1) 
			{
				for(index = 0; index < 4; index++) 
				{
					virtuePromote[index].Enabled = false;
					virtuePromote[index].paintToScreen();
				}
			}
		}	


		/// <summary>
		/// Returns true when no slot is empty while items of its type exist. A campaign with no
		/// shields leaves an empty shield slot that does not count as open.
		/// </summary>
		public bool allPossibilitiesUsed() 
		{
			bool helmetOpen = helmetBox.Tag == null && helmets.Count > 0;
			bool shOpen = shieldBox.Tag == null && shields.Count > 0;
			bool armOpen = armorBox.Tag == null && armors.Count > 0;
			bool weaOpen = weaponBox.Tag == null && weapons.Count > 0;
			return !helmetOpen && !shOpen && !armOpen && !weaOpen;
		}

		/// <summary>
		/// Each row i shows virtue i + CurrentValue. A row past the end of the item's virtues, or
		/// any row when the active slot is empty, is blanked and its plus button disabled. A plus
		/// button is enabled only while enhancements remain and the virtue can still be enhanced.
		/// </summary>
		private void updateVirtues() 
		{
			HeroItem item = (HeroItem) activeTypeBox.Tag;
			// With no item in the active slot, the virtue rows are emptied.
			for(int i = 0; i < 4; i++) 
			{
				if(item == null || !(i + scrollBar.CurrentValue < item.Virtues.Length)) 
				{
					itemVirtues[i].setText("");
					virtuePromote[i].Enabled = false;
				} else 
				{
					itemVirtues[i].setText(item.Virtues[i + scrollBar.CurrentValue].ToString());
					virtuePromote[i].Enabled = poroba.getCampaign().RestEnhancements > 0 && item.Virtues[i + scrollBar.CurrentValue].enhancables > 0;
				}
				itemVirtues[i].paintToScreen();
				virtuePromote[i].paintToScreen();
			}
		}	
		
		/// <summary>
		/// These handlers keep shiftIndex within 0 to Count - 1; the arrows are also disabled at
		/// the ends by scrollAvailableItems.
		/// </summary>
		private void nextItem_Click(object sender, System.EventArgs e) {
			if(shiftIndex < itemsToSelect.Count - 1) {
				shiftIndex++;
				scrollAvailableItems();
			}
		}
		
		private void prevItem_Click(object sender, System.EventArgs e) {
			if(shiftIndex > 0) {
				shiftIndex--;
				scrollAvailableItems();
			}
		}
		
		/// <summary>
		/// Clicking the slot that is already active returns early, so the browsing position is not
		/// reset. All four slot handlers differ only in the list, box and slot name they use.
		/// </summary>
		private void weaponBox_Click(object sender, System.EventArgs e) {
			if(activeTypeBox == weaponBox) return;
			showDescription("choose your " + SkinLoader.getSlotNameWeapon() + "!");
			switchItemType(weapons, weaponBox);
			itemTypeTextBox.setText(SkinLoader.getSlotNameWeapon());
			itemTypeTextBox.paintToScreen();
		}
		
		private void armorBox_Click(object sender, System.EventArgs e) {
			if(activeTypeBox == armorBox) return;
			showDescription("choose your " + SkinLoader.getSlotNameArmor() + "!");
			switchItemType(armors, armorBox);
			itemTypeTextBox.setText(SkinLoader.getSlotNameArmor());
			itemTypeTextBox.paintToScreen();
		}
		
		private void shieldBox_Click(object sender, System.EventArgs e) {
			if(activeTypeBox == shieldBox) return;
			showDescription("choose your " + SkinLoader.getSlotNameShield() + "!");
			switchItemType(shields, shieldBox);
			itemTypeTextBox.setText(SkinLoader.getSlotNameShield());
			itemTypeTextBox.paintToScreen();
		}
		
		private void helmetBox_Click(object sender, System.EventArgs e) {
			if(activeTypeBox == helmetBox) return;
			showDescription("choose your " + SkinLoader.getSlotNameHelmet() + "!");
			switchItemType(helmets, helmetBox);
			itemTypeTextBox.setText(SkinLoader.getSlotNameHelmet());
			itemTypeTextBox.paintToScreen();
		}
		
		/// <summary>
		/// Browsing starts at the slot's current item, found by reference; if none is found it
		/// starts at 0. scrollAvailableItems then writes that item into the slot, so choosing an
		/// empty slot with a non-empty list fills it with the list's first item.
		/// </summary>
		private void switchItemType(ArrayList items, GapiPictureLabel clickedBox) {
			itemsToSelect = items;					
			shiftIndex = 0;
			for(int i = 0; i < items.Count; i++) {
				if(items[i] == clickedBox.Tag) {
					shiftIndex = i;
					break;
				}
			}
			activeTypeBox = clickedBox;
			// Every slot border is reset and then only the active one is highlighted, so exactly
			// one slot is marked after each switch.
			helmetBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			shieldBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			armorBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			weaponBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
			activeTypeBox.BorderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
			scrollAvailableItems();
			helmetBox.paintToScreen();
			shieldBox.paintToScreen();
			armorBox.paintToScreen();
			weaponBox.paintToScreen();
		}
		
		
		/// <summary>
		/// Strip label i shows list entry shiftIndex - 2 + i. For example, with shiftIndex 0 and 3
		/// items, labels 0 and 1 are blank and labels 2 to 4 show items 0 to 2.
		/// </summary>
		private void scrollAvailableItems() 
		{
			for(int i = 0; i < availableItems.Length; i++) 
			{
				int index = -2 + i + shiftIndex;

				if(index < 0 || index >= itemsToSelect.Count) 
				{
					availableItems[i].Enabled = false;
					availableItems[i].Image = null;
				} 
				else 
				{
					availableItems[i].Enabled = true;
					availableItems[i].Image = ((HeroItem) itemsToSelect[index]).Image;
				}
				availableItems[i].paintToScreen();
			}

			// Each arrow is repainted only when its enabled state actually changes.
			if(shiftIndex > 0 && !prevItem.Enabled) {
				prevItem.Enabled = true;
				prevItem.paintToScreen();
			} else if(shiftIndex <= 0 && prevItem.Enabled) {
				prevItem.Enabled = false;
				prevItem.paintToScreen();
			}

			if(shiftIndex < itemsToSelect.Count - 1 && !nextItem.Enabled) {
				nextItem.Enabled = true;
				nextItem.paintToScreen();
			} else if(shiftIndex >= itemsToSelect.Count - 1 && nextItem.Enabled) {
				nextItem.Enabled = false;
				nextItem.paintToScreen();
			}

			// With an empty list, Count is 0 and this is skipped, so the slot keeps its null Tag
			// and the name and description boxes below are cleared.
			if(shiftIndex >= 0 && shiftIndex < itemsToSelect.Count) 
			{
				activeTypeBox.Tag = itemsToSelect[shiftIndex];
				activeTypeBox.Image = ((HeroItem) itemsToSelect[shiftIndex]).Image;
				activeTypeBox.paintToScreen();
			}
			if(activeTypeBox.Tag != null)
			{
				itemName.setText(((HeroItem) activeTypeBox.Tag).Name);
				itemDescriptionBox.setText(((HeroItem) activeTypeBox.Tag).Description);
			} 
			else 
			{
				itemName.setText("");
				itemDescriptionBox.setText("");
			}
			itemName.paintToScreen();
			itemDescriptionBox.paintToScreen();
			// Virtue rows follow the item now in the active slot; the bar scrolls past the first four.
			if(activeTypeBox.Tag != null)
			{
				// The bar's range is the number of virtues beyond the four rows: 6 virtues give a
				// maximum of 2, and 3 virtues give 0.
				scrollBar.MaxValue = Math.Max(((HeroItem) activeTypeBox.Tag).Virtues.Length - 4, 0);
				scrollBar.paintToScreen();
			}
			updateVirtues();
		}
		
		
		private void backButton_Click(object sender, System.EventArgs e) 
		{
			poroba.showLoadingIcon();
			// Opens the map briefing, passing this menu to MenuBriefing along with it.
			poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getBriefing(), null, this, true));
		}
		
		private void goOnButton_Click(object sender, System.EventArgs e) 
		{
			poroba.showLoadingIcon();

			// All five tab menus, this one included, go to MenuStartMap; the sibling menus are
			// whatever the setters last stored.
			poroba.setCurrentMenu(new MenuStartMap(poroba, charakterMenu, actionMenu, this, abilityMenu, talentMenu));

		}

		private void goToCharakterSelect_Click(object sender, System.EventArgs e) 
		{
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(charakterMenu);
		}

		private void goToActionSelect_Click(object sender, System.EventArgs e)
		{
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(actionMenu);
		}

		private void goToAbilitySelect_Click(object sender, System.EventArgs e) 
		{
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(abilityMenu);
		}
		private void goToTalentSelect_Click(object sender, System.EventArgs e) 
		{
			poroba.showLoadingIcon();
			poroba.setCurrentMenu(talentMenu);
		}

		private void toMainMenu_Click(object sender, EventArgs e)
		{
			poroba.showLoadingIcon();
			// Passes this menu to MenuRunningMain together with the parent.
			poroba.setCurrentMenu(new MenuRunningMain(poroba, this));
		}
	}
}
