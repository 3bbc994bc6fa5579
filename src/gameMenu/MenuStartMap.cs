/*
 * Sums up the choices made in the selection menus before a map is played: the chosen units, two
 * actions, items and abilities appear as boxes, and tapping one frames it in the skin's highlight
 * color and shows its name and picture in the detail row. Going on applies the chosen talents,
 * actions, items and abilities to the campaign's hero, builds the active map with copies of the
 * units and runs the game inside the click. When the map ends, its play time is added to the
 * campaign and the debriefing or the after-map menu follows, depending on the winning team. The
 * back button returns to the unit selection and the cross opens the running main menu.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;
namespace PoRoBa.gameMenu {
public class MenuStartMap: BackgroundPanel {
    
	
	protected PictureButton backButton;   // back to charakter-selection
    protected PictureButton goOnButton;  // run this map
    protected PictureButton toMainMenu; // hasta la vista...
	
	protected MenuCharakterSelect  charMenu;   // => charakter-selection
    protected MenuActionSelect     actMenu;
    protected MenuItemSelect       itemMenu;
    protected MenuAbilitySelect    abilityMenu;
    protected MenuTalentSelect     talentMenu;
        
    /// <summary>
    /// Static and reset by every constructor to the skin's selected-menu color, so the highlight
    /// follows the skin that is loaded when this menu is built.
    /// </summary>
    private static GAPIcolor ACTIVE_BORDER_COLOR = GAPIcolor.Yellow;
    
    private GapiTextBox          labCompanions;
    private GapiPictureLabel[]   companionBoxes;
    
    private GapiTextBox          labActions;
    private GapiTextBox          action1;
    private GapiTextBox          action2;
    
    private GapiTextBox          labItems;
    private GapiPictureLabel[]   itemBoxes;
    
    private GapiTextBox          labAbilities;
    private GapiPictureLabel[]   abilityBoxes;
    
    private GapiTextBox          activeNameBox;
    private GapiPictureLabel     activeImage;
    /// <summary>
    /// The box that currently carries the highlight border; it starts as action1 to match the
    /// detail row.
    /// </summary>
    private GapiControl          activeBox;
    
	
	
    #region MenuStartMap - create a new main menu
    /// <summary>constructor</summary>
    /// <param name="parent">the mother form of the game (to be referrenced for drawing, etc.)</param>
    public MenuStartMap(PoRoBa parent, MenuCharakterSelect charakMenu,  MenuActionSelect actionMenu, MenuItemSelect itemMenu, MenuAbilitySelect abilityMenu, MenuTalentSelect talentMenu) {
        ACTIVE_BORDER_COLOR = SkinLoader.getColor(enmSkinColor.menuSelectedColor); 
        
        this.image = SkinLoader.getPic(enmSkinImage.menuBackGround);
        this.poroba = parent;
	    this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V); 
	    
	    charMenu = charakMenu;
        actMenu = actionMenu;
        this.itemMenu = itemMenu;
        this.abilityMenu = abilityMenu;
        this.talentMenu = talentMenu;
	    
	    this.labCompanions = new GapiTextBox(new Rectangle(30,0,180,18));
        labCompanions.setText("UNITS");
        labCompanions.switchToDesign(GapiTextBox.Designs.skinHeading);
        labCompanions.Parent = this;
	    
        Charakter[] chars = charMenu.SelectedCharakters;
        // Only the first 14 units get a box; any later entries of companionBoxes stay null.
        if (chars != null && chars.Length > 0) {
            companionBoxes = new GapiPictureLabel[charMenu.SelectedCharakters.Length];
            int x = 15;
            int y = 20;
            // Boxes step 35 pixels to the right and wrap once x passes 195: x takes 15, 50, 85,
            // 120, 155, 190, the next step gives 225, so the seventh unit starts a new row 30
            // pixels lower, six units per row.
            for (int i=0; i<Math.Min(companionBoxes.Length,14); i++) { // not more than 14 units shall be displayed
    	        if (x > 195) {
    	            x = 15;
    	            y += 30;
                }
	            companionBoxes[i] = new GapiPictureLabel(new Rectangle(x, y, 30,30), new Rectangle(x, y, 30,30));
    	        companionBoxes[i].Parent = this;
                companionBoxes[i].UseBackGround = true;
                // The Tag carries the object behind the box, and MenuStartMap_Click chooses the
                // name and picture to show by its type.
                companionBoxes[i].Tag = charMenu.SelectedCharakters[i];
                companionBoxes[i].Image = charMenu.SelectedCharakters[i].getDetailPic().FirstImage;
                companionBoxes[i].Click += MenuStartMap_Click;
                x += 35;
            }
        }
        
        this.labActions = new GapiTextBox(new Rectangle(30,85,180,18));
        labActions.setText("ACTIONS");
        labActions.switchToDesign(GapiTextBox.Designs.skinHeading);
        labActions.Parent = this;
        
        this.action1 = new GapiTextBox(new Rectangle(15,106,102,18));
        this.action1.Tag = actionMenu.Action1;
        this.action1.setText(actionMenu.Action1.getName());
        this.action1.switchToDesign(GapiTextBox.Designs.skinStandard);
        this.action1.Parent = this;
        this.action1.Click += MenuStartMap_Click;
        this.action2 = new GapiTextBox(new Rectangle(123,106,102,18));
        this.action2.Tag = actionMenu.Action2;
        this.action2.setText(actionMenu.Action2.getName());
        this.action2.switchToDesign(GapiTextBox.Designs.skinStandard);
        this.action2.Parent = this;
        this.action2.Click += MenuStartMap_Click;
        
        this.labItems = new GapiTextBox(new Rectangle(30,130,180,18));
        labItems.setText("ITEMS");
        labItems.switchToDesign(GapiTextBox.Designs.skinHeading);
        labItems.Parent = this;
        
        HeroItem[] items = itemMenu.SelectedItems;
        itemBoxes = new GapiPictureLabel[items.Length];
        for (int i=0; i<items.Length; i++) {
	        // Items sit 40 pixels apart in one row at y 150; abilities below sit 32 pixels apart,
	        // so neither row wraps.
	        itemBoxes[i] = new GapiPictureLabel(new Rectangle(15+i*40, 150, 35,35), new Rectangle(15+i*40, 150, 35,35));
    	    itemBoxes[i].Parent = this;
            itemBoxes[i].UseBackGround = true;
            itemBoxes[i].Tag = items[i];
            itemBoxes[i].Image = items[i].Image.FirstImage;
            itemBoxes[i].Click += MenuStartMap_Click;
        }
        
        this.labAbilities = new GapiTextBox(new Rectangle(30,190,180,18));
        labAbilities.setText("ABILITIES");
        this.labAbilities.switchToDesign(GapiTextBox.Designs.skinHeading);
        labAbilities.Parent = this;
        
        HeroAbility[] abs = abilityMenu.SelectedAbilities;
        abilityBoxes = new GapiPictureLabel[abs.Length];
        for (int i=0; i<abs.Length; i++) {
	        abilityBoxes[i] = new GapiPictureLabel(new Rectangle(15+i*32, 210, 30,30), new Rectangle(15+i*32, 210, 30,30));
    	    abilityBoxes[i].Parent = this;
            abilityBoxes[i].UseBackGround = true;
            abilityBoxes[i].Tag = abs[i];
            abilityBoxes[i].Image = abs[i].InitiatorEffect.FirstImage;
            abilityBoxes[i].Click += MenuStartMap_Click;
        }
        
        // The detail row starts with Action1, the same entry that activeBox highlights.
        activeImage = new GapiPictureLabel(new Rectangle(5,246,30,30), new Rectangle(5,246,30,30));
        activeImage.UseBackGround = true;
        activeImage.BorderColor = GAPIcolor.BlackGray;
        activeImage.Image = actionMenu.Action1.getProjectile().FirstImage;
        activeImage.Parent = this;
        
        activeNameBox = new GapiTextBox(new Rectangle(35, 246, 200, 30));
        activeNameBox.setText(actionMenu.Action1.getName());
        activeNameBox.HasBorder = true;
        activeNameBox.BorderColor = GAPIcolor.BlackGray;
        activeNameBox.switchToDesign(GapiTextBox.Designs.skinStandard);
        activeNameBox.Parent = this;
        
        activeBox = action1;
        action1.BorderColor = ACTIVE_BORDER_COLOR;
	    
	    
        
        this.toMainMenu = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:squareCross"),(GAPIimage)RessourceManager.getRessource("Image:squareCross_pressed"), new Rectangle(220,0,20,20), this);
        this.toMainMenu.setText("");
        this.toMainMenu.setDescription("go to main-menu");
        this.toMainMenu.Click += this.toMainMenu_Click; 
		
        this.backButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0,280,35,35), this);
	    this.backButton.Click += this.backButton_Click; 
	    this.backButton.setText("");
	    this.backButton.setDescription("Nope, I need to change something");
	    
	    this.goOnButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(205,280,35,35), this);
	    this.goOnButton.Click += this.goOnButton_Click; 
	    this.goOnButton.setText("");
	    this.goOnButton.setDescription("OK, start this map");
        
        this.descriptor = new GapiTextBox(new Rectangle(40,280,160,35));
        descriptor.Parent = this;
        this.descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
        this.descriptor.setText("Satisfied? Then go on and play the map");
	}
    #endregion
    
    
    /// <summary>
    /// Shared by every selectable box: the old box's border goes back to black and is repainted,
    /// the sender becomes the active box with the highlight border, and its Tag decides what the
    /// detail row shows.
    /// </summary>
    private void MenuStartMap_Click(Object sender, EventArgs e) {
        if (this.activeBox is GapiTextBox) {
            ((GapiTextBox)this.activeBox).BorderColor = GAPIcolor.Black;
        } else if (this.activeBox is GapiPictureLabel) {
            ((GapiPictureLabel)this.activeBox).BorderColor = GAPIcolor.Black;
        }
        activeBox.invokePaintToScreen();
        this.activeBox = ((GapiControl)sender);
        if (this.activeBox is GapiTextBox) {
            ((GapiTextBox)this.activeBox).BorderColor = ACTIVE_BORDER_COLOR;
        } else if (this.activeBox is GapiPictureLabel) {
            ((GapiPictureLabel)this.activeBox).BorderColor = ACTIVE_BORDER_COLOR;
        }
        activeBox.invokePaintToScreen();
	    
	    if (this.activeBox.Tag is Charakter) {
	        this.activeNameBox.setText(((Charakter)this.activeBox.Tag).Name);
	        this.activeImage.Image = ((Charakter)this.activeBox.Tag).getDetailPic();
        } else if (this.activeBox.Tag is Action) {
	        this.activeNameBox.setText(((Action)this.activeBox.Tag).getName());
	        this.activeImage.Image = ((Action)this.activeBox.Tag).getProjectile().FirstImage;
        } else if (this.activeBox.Tag is HeroItem) {
	        this.activeNameBox.setText(((HeroItem)this.activeBox.Tag).Name);
	        this.activeImage.Image = ((HeroItem)this.activeBox.Tag).Image;
        } else if (this.activeBox.Tag is HeroAbility) {
	        this.activeNameBox.setText(((HeroAbility)this.activeBox.Tag).Name);
	        this.activeImage.Image = ((HeroAbility)this.activeBox.Tag).InitiatorEffect.FirstImage;
        } else {
            // With an unknown Tag the highlight has already moved but the detail row keeps its old
            // content.
            Console.WriteLine("ERROR: unexpected tag type!");
            return;
        }
        activeNameBox.invokePaintToScreen();
        activeImage.invokePaintToScreen();
    }
    
    
    private void goOnButton_Click(Object sender, EventArgs e) {
	    // the map runs inside this click: the button gives up the mouse capture first
	    this.goOnButton.Capture = false;
	    this.poroba.showLoadingIcon();
	    // if not all possible upgrades of the camapign might be used, ask the user 
	    string notUsed = "";
	    if (!this.charMenu.allPossibilitiesUsed()) notUsed += " - take more units\n";
	    if (!this.itemMenu.allPossibilitiesUsed()) notUsed += " - equip more items\n";
	    if (!this.abilityMenu.allPossibilitiesUsed()) notUsed += " - prepare more abilities\n";
	    if (!this.talentMenu.allPossibilitiesUsed()) notUsed += " - spend more talent points\n";
	    if (!String.IsNullOrEmpty(notUsed)) {
	        ConfirmationDialog cf = new ConfirmationDialog("proceed?", "Careful, you could\n"+notUsed+"\nAre you sure, you want to play this map now?");
	        if (cf.ShowDialog() != DialogResult.OK) {
	            // After a cancel the panel is repainted to clear the dialog, and the player stays
	            // on this menu.
	            Invalidate();
	            return;
	        }
	    }
	    this.poroba.showLoadingIcon();
	    
	    Animator.stopAllAnimations();
	    
	        // upgrade talents
	        short[] talents = talentMenu.ChosenTalents;
	        // The four talent counts are applied by index: each point calls upgradeTalent once and
	        // is taken from RestTalentPoints, so counts 2, 0, 1, 0 give three upgrades and reduce
	        // the rest points by 3.
	        for (int i=0; i<4; i++) { // all talents
	            for (int j=0; j<talents[i]; j++) {
	                this.poroba.getCampaign().SelectedHero.upgradeTalent((Hero.HeroTalent)i);
                }
	            this.poroba.getCampaign().RestTalentPoints -= talents[i];
            }
            
            // equip selected actions
            poroba.getCampaign().SelectedHero.setAction(actMenu.Action1, 0);
            poroba.getCampaign().SelectedHero.setAction(actMenu.Action2, 1);
            
            // equip selected items
            poroba.getCampaign().SelectedHero.Items = itemMenu.SelectedItems;
            
            // equip selected abilities
            poroba.getCampaign().SelectedHero.Abilities = abilityMenu.SelectedAbilities;
            
            // copy all selected charakters to use them in a new game
	        Charakter[] companions = new Charakter[charMenu.SelectedCharakters.Length];
	        for (int i=0; i<companions.Length; i++) {
	            companions[i] = charMenu.SelectedCharakters[i].clone();
	        }
             
            // load selected map
	        Map map = this.poroba.getCampaign().ActiveMap;
	        map.buildUp(this.poroba.getCampaign().SelectedHero, companions, null, null, null);
	        
	        // play map 
	        bool[] joinablePlayers  = new bool[] {false,false,false,false};
	        joinablePlayers[this.poroba.getCampaign().PlayerTeam] = true;
	        Game g = new Game(map, joinablePlayers);
            // The running game is stored in the campaign while it is played; continueGame in
            // MenuMain starts such a game again when a loaded campaign still holds one.
            this.poroba.getCampaign().RunningGame = g;
            this.charMenu = null;
            this.actMenu = null;
            this.itemMenu = null;
            this.abilityMenu = null;
	        // With no current menu the map has the screen; start returns only when the map is
	        // over, with its report.
	        poroba.setCurrentMenu(null);
	        
	        // end map !
	        MapReporter rep = g.start(this.poroba);
	        // The game is cleared from the campaign once it has ended, so a later save holds no
	        // running game.
	        this.poroba.getCampaign().RunningGame = null;
	        Animator.stopAllAnimations();
	        Animator.animateMe(this.poroba, 2, true);
	        this.poroba.getCampaign().PlayTime += rep.playedTime; // add played time of this map to campaigns pool
	    	
	        // A win shows the map's debriefing, which leads on to the after-map menu; a loss goes
	        // straight to the after-map menu.
	        if (rep.winnerTeam == this.poroba.getCampaign().PlayerTeam) {
	            this.poroba.setCurrentMenu(new MenuBriefing(this.poroba, map.getDeBriefing(), null, new MenuAfterMap(this.poroba, rep), false));
	        } else {
	            this.poroba.setCurrentMenu(new MenuAfterMap(this.poroba, rep));
	        }
	}
	
    
	
    
    /*
     * method to handle the click event of the backButton.
     * this method switches back to the charakter selection menu
     */	
    private void backButton_Click(Object sender, EventArgs e) {
	    // The kept selection menu is shown again, with its choices intact.
	    this.poroba.showLoadingIcon();    
		this.poroba.setCurrentMenu(this.charMenu);
	}
	
	
	
	/*
     * method to handle the click event of the main menu button.
     * this method the switches main menu shows bach to the user
     */	
    private void toMainMenu_Click(Object sender, EventArgs e) {
	    this.poroba.showLoadingIcon();
        // Passes this menu to the running-main menu, whose resume button comes back here.
        this.poroba.setCurrentMenu(new MenuRunningMain(poroba, this));
    }
}
}
