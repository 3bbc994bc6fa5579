/*
 * Shows the ability tab of the pre-map setup menu, which has tabs for companions, actions, items,
 * abilities and talents. The upper area browses the campaign's possible abilities one at a time by
 * name, image and description, using currentlyAvailable as the index. The lower strip shows the
 * hero's ability slots, five boxes centred on the slot at currentlySelected. The down arrow copies
 * the browsed ability into the current slot. SelectedAbilities returns the filled slots with the
 * gaps removed. The sibling tab menus arrive only through the write-only properties, so they must
 * be set before the tab or go-on buttons are used.
 */
using System;
using PoRoBa.gapiControls;
using System.Drawing;
using PoRoBa;

namespace PoRoBa.gameMenu
{
    public class MenuAbilitySelect : BackgroundPanel
    {
        /// <summary>
        /// Tab and navigation controls; the ability tab itself is a plain text box, not a button,
        /// marking it as the active tab.
        /// </summary>
        protected PictureButton goOnButton, backButton, toMainMenu, goToCharakterSelect, goToActionSelect, goToItemSelect;
        protected GapiTextBox goToAbilitySelect;
        protected PictureButton goToTalentSelect;
        private GapiTextBox abName;
        private GapiPictureLabel abImage;
        private PictureButton previousPossible;
        private PictureButton nextPossible;
        private GapiTextBox abDescriptionBox;
        private PictureButton takeThis;
        private PictureButton previousSelected;
        private PictureButton nextSelected;
        /// <summary>
        /// Five boxes forming a sliding window over selectedAbs; box 2 shows the current slot and
        /// boxes 0, 1, 3 and 4 show the two slots before it and the two after it.
        /// </summary>
        private GapiPictureLabel[] selectedAbsBoxes;
        protected MenuCharakterSelect charMenu;
        protected MenuActionSelect actionMenu;
        protected MenuItemSelect itemMenu;

        protected MenuTalentSelect talentMenu;

        public MenuCharakterSelect CharakterSelectMenu { set { charMenu = value; } }
        public MenuActionSelect ActionSelectMenu { set { actionMenu = value; } }
        public MenuItemSelect ItemSelectMenu { set { itemMenu = value; } }
        public MenuTalentSelect TalentSelectMenu { set { talentMenu = value; } }

        /// <summary>
        /// availableAbs is what can be chosen, while selectedAbs has one entry per hero slot and
        /// null marks an empty slot.
        /// </summary>
        private HeroAbility[] availableAbs;
        private HeroAbility[] selectedAbs;
        /// <summary>
        /// currentlyAvailable indexes availableAbs and currentlySelected indexes selectedAbs; the
        /// arrow handlers move them and enable or disable the arrows at each end.
        /// </summary>
        private int currentlyAvailable = 0;
        private int currentlySelected = 0;

        public MenuAbilitySelect(PoRoBa parent)
        {
            this.image = SkinLoader.getPic(enmSkinImage.menuBackGround);
            this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
            this.poroba = parent;
            availableAbs = poroba.getCampaign().PossibleAbilities;
            // Slot count comes from the selected hero's MaxAbilityNumber; all slots start null
            // until filled from the hero's current abilities below.
            selectedAbs = new HeroAbility[poroba.getCampaign().SelectedHero.MaxAbilityNumber];

            #region Menu Tabs Control
            //return to main - menu            
            toMainMenu = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:squareCross"), (GAPIimage)RessourceManager.getRessource("Image:squareCross_pressed"), new Rectangle(220, 0, 20, 20), this);
            toMainMenu.setText("");
            toMainMenu.setDescription("go to main-menu");
            toMainMenu.Click += new EventHandler(toMainMenu_Click);

            //go to charakterselect
            goToCharakterSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabCharakters), SkinLoader.getPic(enmSkinImage.menuTabCharakters), new Rectangle(0, 0, 30, 20), this);
            goToCharakterSelect.setText("");
            goToCharakterSelect.setDescription("Switch to companions tab");
            goToCharakterSelect.PressedBlendFunction = BlendFunctions.blend;
            goToCharakterSelect.Click += new EventHandler(goToCharakterSelect_Click);

            //go to actionselect
            goToActionSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabActions), SkinLoader.getPic(enmSkinImage.menuTabActions), new Rectangle(31, 0, 30, 20), this);
            goToActionSelect.setText("");
            goToActionSelect.PressedBlendFunction = BlendFunctions.blend;
                goToActionSelect.setDescription("switch to actions tab");
            goToActionSelect.Click += new EventHandler(goToActionSelect_Click);

            //go to item - select
            goToItemSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabItems), SkinLoader.getPic(enmSkinImage.menuTabItems), new Rectangle(62, 0, 30, 20), this);
            goToItemSelect.setText("");
            goToItemSelect.setDescription("switch to items tab");
            goToItemSelect.PressedBlendFunction = BlendFunctions.blend;
            goToItemSelect.Click += new EventHandler(goToItemSelect_Click);

            //go to ability-select
            goToAbilitySelect = new GapiTextBox(new Rectangle(93, 0, 70, 23));
            goToAbilitySelect.Parent = this;
            goToAbilitySelect.setText("abilities");
            goToAbilitySelect.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            goToAbilitySelect.TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
            goToAbilitySelect.BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
            goToAbilitySelect.TextBlendFunction = BlendFunctions.solid;
            goToAbilitySelect.BackBlendFunction = BlendFunctions.blend;

            //go to talent-select
            goToTalentSelect = new PictureButton(SkinLoader.getPic(enmSkinImage.menuTabTalents), SkinLoader.getPic(enmSkinImage.menuTabTalents), new Rectangle(164, 0, 30, 20), this);
            goToTalentSelect.setText("");
            goToTalentSelect.setDescription("Switch to talents tab");
            goToTalentSelect.PressedBlendFunction = BlendFunctions.blend;
            goToTalentSelect.Click += new EventHandler(goToTalentSelect_Click);
            #endregion Menu Tabs Control


            abName = new GapiTextBox(new Rectangle(55, 30, 160, 30));
            abName.switchToDesign(GapiTextBox.Designs.skinStandard);
            abName.Parent = this;
            // With an empty ability list the name box shows " -- " without the yellow border, and
            // the image and description stay blank.
            if (availableAbs.Length > 0)
            {
                abName.BorderColor = GAPIcolor.Yellow;
                abName.HasBorder = true;
                abName.setText(availableAbs[0].Name);
            }
            else
                abName.setText(" -- ");

            abImage = new GapiPictureLabel(new Rectangle(25, 30, 30, 30), new Rectangle(25, 30, 30, 30));
            abImage.Parent = this;
            if (availableAbs.Length > 0)
            {
                abImage.Image = availableAbs[0].InitiatorEffect.FirstImage;
            }

            previousPossible = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 30, 25, 30), this);
            previousPossible.setText("");
            previousPossible.setDescription("go to previous available ability");
            previousPossible.Click += new EventHandler(previousPossible_Click);
            // Browsing starts at index 0, so there is nothing before it yet.
            previousPossible.Enabled = false;

            nextPossible = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(215, 30, 25, 30), this);
            nextPossible.setText("");
            nextPossible.setDescription("go to next available ability");
            nextPossible.Click += new EventHandler(nextPossible_Click);

            // With fewer than two abilities there is nothing to move forward to.
            if (availableAbs.Length < 2)
            {
                nextPossible.Enabled = false;
            }

            abDescriptionBox = new GapiTextBox(new Rectangle(5, 62, 230, 145));
            abDescriptionBox.Parent = this;
            abDescriptionBox.DrawTextCentered = false;
            abDescriptionBox.switchToDesign(GapiTextBox.Designs.skinStandard);
            if (availableAbs.Length > 0)
                abDescriptionBox.setText(availableAbs[0].getDescription());
            else
                abDescriptionBox.setText("");

            takeThis = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowDown), SkinLoader.getPic(enmSkinImage.menuArrowDownPressed), new Rectangle(105, 210, 30, 25), this);
            takeThis.setText("");
            takeThis.setDescription("use this ability in the next map");
            takeThis.Click += new EventHandler(takeThis_Click);
            // Taking an ability needs both something to take and at least one slot to put it in.
            if ((availableAbs.Length <= 0) || poroba.getCampaign().SelectedHero.MaxAbilityNumber < 1)
            {
                takeThis.Enabled = false;
            }

            previousSelected = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 245, 25, 30), this);
            previousSelected.setText("");
            previousSelected.setDescription("go to previous taken ability");
            previousSelected.Click += new EventHandler(previousSelected_Click);
            previousSelected.Enabled = false;

            nextSelected = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(215, 245, 25, 30), this);
            nextSelected.setText("");
            nextSelected.setDescription("go to next taken ability");
            nextSelected.Click += new EventHandler(nextSelected_Click);

            // With fewer than two slots the current slot cannot move forward.
            if (selectedAbs.Length < 2)
            {
                nextSelected.Enabled = false;
            }

            // The boxes are created out of order, with the larger centre box 2 made last. The
            // Enabled flags set here are only initial; updateSelectedImages recomputes them from
            // currentlySelected.
            selectedAbsBoxes = new GapiPictureLabel[5];

            selectedAbsBoxes[0] = new GapiPictureLabel(new Rectangle(28, 245, 30, 30), new Rectangle(28, 245, 30, 30));
            selectedAbsBoxes[0].Enabled = false;
            selectedAbsBoxes[1] = new GapiPictureLabel(new Rectangle(64, 245, 30, 30), new Rectangle(64, 245, 30, 30));
            selectedAbsBoxes[1].Enabled = false;
            selectedAbsBoxes[3] = new GapiPictureLabel(new Rectangle(146, 245, 30, 30), new Rectangle(146, 245, 30, 30));
            if (selectedAbs.Length < 2)
                selectedAbsBoxes[3].Enabled = false;
            selectedAbsBoxes[4] = new GapiPictureLabel(new Rectangle(182, 245, 30, 30), new Rectangle(182, 245, 30, 30));
            if (selectedAbs.Length < 3)
                selectedAbsBoxes[4].Enabled = false;

            // The centre box is larger (38 by 38 against 30 by 30) and has the selected-color
            // border to mark the current slot.
            selectedAbsBoxes[2] = new GapiPictureLabel(new Rectangle(101, 241, 38, 38), new Rectangle(101, 241, 38, 38));
            selectedAbsBoxes[2].BorderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
            if (selectedAbs.Length < 1)
                selectedAbsBoxes[2].Enabled = false;

            // This loop needs all five boxes to exist, which is why box 2 is created before it,
            // after boxes 3 and 4.
            for (int i = 0; i < 5; i++)
            {
                selectedAbsBoxes[i].UseBackGround = true;
                selectedAbsBoxes[i].BackGroundColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
                Controls.Add(selectedAbsBoxes[i]);
            }

            //already take-able abilities
            for (int i = 0; i < Math.Min(selectedAbs.Length, poroba.getCampaign().SelectedHero.Abilities.Length); i++)
            {
                selectedAbs[i] = poroba.getCampaign().SelectedHero.Abilities[i];
            }

            // Sets each box's Enabled and Image from the slots now filled, replacing the per-box
            // flags set above.
            updateSelectedImages();



            backButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 280, 35, 35), this);
            backButton.setText("");
            backButton.setDescription("Show me the briefing again!");
            backButton.Click += new EventHandler(backButton_Click);

            goOnButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(205, 280, 35, 35), this);
            goOnButton.setText("");
            goOnButton.setDescription("OK, let's FIGHT!");
            goOnButton.Click += new EventHandler(goOnButton_Click);

            // The help line states whether any abilities exist to choose from.
            descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
            descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
            descriptor.Parent = this;
            if(availableAbs.Length > 0)
                descriptor.setText("select your abilities for this map");
            else
                descriptor.setText("You don't have any abilities yet!");
        }

        public HeroAbility[] SelectedAbilities
        {
            // Two passes over the slots: first count the non-null entries, then copy them in
            // order. For slots [a, null, b] the first pass gives 2 and the result is [a, b].
            get
            {
                int filledCount = 0;
                for (int i = 0; i < selectedAbs.Length; i++)
                    if (selectedAbs[i] != null)
                        filledCount++;
                HeroAbility[] toReturn = new HeroAbility[filledCount];
                filledCount = 0;
                for (int i = 0; i < selectedAbs.Length; i++)
                {
                    if (selectedAbs[i] != null)
                    {
                        toReturn[filledCount] = selectedAbs[i];
                        filledCount++;
                    }
                }
                return toReturn;
            }
        }
        
        /// <summary>
        /// True when the filled slots reach the slot count or the number of available abilities.
        /// With 3 slots and 2 available abilities, filling 2 slots is enough.
        /// </summary>
        public bool allPossibilitiesUsed()
        {
            int given = SelectedAbilities.Length;
            return (given >= selectedAbs.Length) || !(given < availableAbs.Length);
        }

        private void toMainMenu_Click(object sender, EventArgs e)
        {
            this.poroba.setCurrentMenu(new MenuRunningMain(poroba, this));
        }

        private void takeThis_Click(object sender, EventArgs e)
        {
            // Any slot already holding the same ability (compared with ==) is cleared first, so an
            // ability occupies at most one slot. It then overwrites whatever the current slot
            // held, even if that slot was the one just cleared.
            HeroAbility toSelect = availableAbs[currentlyAvailable];
            //search for same ability in selected ones
            for (int i = 0; i < selectedAbs.Length; i++)
            {
                if (toSelect == selectedAbs[i])
                    selectedAbs[i] = null;
            }
            selectedAbs[currentlySelected] = toSelect;
            // After the slots change, the images are refreshed and every strip box is repainted,
            // because the cleared duplicate may be visible in any box.
            updateSelectedImages();
            for (int i = 0; i < selectedAbsBoxes.Length; i++)
            {
                selectedAbsBoxes[i].paintToScreen();
            }
        }
        
        private void nextPossible_Click(object sender, EventArgs e)
        {
            currentlyAvailable++;
            // The arrow is disabled when the last index is reached. With 3 abilities, moving from
            // 1 to 2 gives 2 >= 2 and disables it.
            if(currentlyAvailable >= (availableAbs.Length-1))
            {
                nextPossible.Enabled = false;
                nextPossible.paintToScreen();
            }
            
            // After any forward step there is a previous entry, so the back arrow is re-enabled if
            // needed.
            if (!previousPossible.Enabled)
            {
                previousPossible.Enabled = true;
                previousPossible.paintToScreen();
            }

            // Name, image and description are refreshed and repainted so the upper area matches
            // the new index.
            abDescriptionBox.setText(availableAbs[currentlyAvailable].getDescription());
            abImage.Image = availableAbs[currentlyAvailable].InitiatorEffect.FirstImage;
            abName.setText(availableAbs[currentlyAvailable].Name);

            abImage.paintToScreen();
            abName.paintToScreen();
            abDescriptionBox.paintToScreen();
        }
        
        private void previousPossible_Click(object sender, EventArgs e)
        {
            currentlyAvailable--;
            // Mirrors nextPossible_Click: reaching index 0 disables the back arrow, and the
            // forward arrow is re-enabled.
            if (currentlyAvailable <= 0)
            {
                previousPossible.Enabled = false;
                previousPossible.paintToScreen();
            }

            if (!nextPossible.Enabled)
            {
                nextPossible.Enabled = true;
                nextPossible.paintToScreen();
            }
            
            abDescriptionBox.setText(availableAbs[currentlyAvailable].getDescription());
            abImage.Image = availableAbs[currentlyAvailable].InitiatorEffect.FirstImage;
            abName.setText(availableAbs[currentlyAvailable].Name);

            abImage.paintToScreen();
            abName.paintToScreen();
            abDescriptionBox.paintToScreen();
        }

        private void nextSelected_Click(object sender, EventArgs e)
        {
            currentlySelected++;
            // Same end-of-range rule as the ability browser, applied to the slot index. With 3
            // slots, the step to slot 2 disables the arrow.
            if (currentlySelected >= (selectedAbs.Length - 1))
            {
                nextSelected.Enabled = false;
                nextSelected.paintToScreen();
            }

            if (!previousSelected.Enabled)
            {
                previousSelected.Enabled = true;
                previousSelected.paintToScreen();
            }

            // Moving the current slot shifts the whole five-box window, so every box is recomputed
            // and repainted.
            updateSelectedImages();
            for (int i = 0; i < selectedAbsBoxes.Length; i++)
            {
                selectedAbsBoxes[i].paintToScreen();
            }
        }

        private void previousSelected_Click(object sender, EventArgs e)
        {
            currentlySelected--;
            // Reaching slot 0 disables the back arrow; the strip then shifts left by one slot.
            if (currentlySelected <= 0)
            {
                previousSelected.Enabled = false;
                previousSelected.paintToScreen();
            }

            if (!nextSelected.Enabled)
            {
                nextSelected.Enabled = true;
                nextSelected.paintToScreen();
            }
            
            updateSelectedImages();
            for (int i = 0; i < selectedAbsBoxes.Length; i++)
            {
                selectedAbsBoxes[i].paintToScreen();
            }
        }

        private void updateSelectedImages()
        {
            for (int i = 0; i < selectedAbsBoxes.Length; i++)
            {
                // Maps box i to slot currentlySelected + i - 2. With currentlySelected = 1 and 3
                // slots, boxes 0 to 4 map to slots -1, 0, 1, 2 and 3, so boxes 0 and 4 fall
                // outside and are disabled and blanked.
                int indexToPaint = i - 2 + currentlySelected;
                if ((indexToPaint<0) || (indexToPaint > (selectedAbs.Length - 1)))
                {
                    selectedAbsBoxes[i].Enabled = false;
                    selectedAbsBoxes[i].Image = null;
                    continue;
                }
                else
                {
                    selectedAbsBoxes[i].Enabled = true;
                }
                // A slot in range but still empty keeps its box enabled, with no image.
                if (selectedAbs[indexToPaint] != null)
                {
                    selectedAbsBoxes[i].Image = selectedAbs[indexToPaint].InitiatorEffect.FirstImage;
                }
                else
                {
                    selectedAbsBoxes[i].Image = null;
                }
            }                 
        }

        private void goOnButton_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            // Hands this menu and the four sibling menus to the map start menu.
            this.poroba.setCurrentMenu(new MenuStartMap(poroba, charMenu, actionMenu, itemMenu, this, talentMenu));
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            // Rebuilds the briefing for the campaign's active map and passes this menu along with
            // it.
            this.poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getBriefing(), null, this, true));
        }

        private void goToCharakterSelect_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            // Tab switches reuse the sibling menu instances set through the properties rather than
            // building new ones, so choices made in those tabs stay in place.
            poroba.setCurrentMenu(charMenu);
        }

        private void goToActionSelect_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            poroba.setCurrentMenu(actionMenu);
        }

        private void goToItemSelect_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            poroba.setCurrentMenu(itemMenu);
        }

        private void goToTalentSelect_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            poroba.setCurrentMenu(talentMenu);
        }
        
    }
}
