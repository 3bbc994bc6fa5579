using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;
namespace PoRoBa.gameMenu {
/// <summary>first menu when playing the game</summary>
public class MenuMain: BackgroundPanel {
	
	private PictureButton continueButton;
	private PictureButton loadButton;
	private PictureButton nuGameButton;
	private PictureButton optionsButton;
	private PictureButton creditsButton;
	private PictureButton quitButton;
	
	private SaveTeaser     gameToContinue;
	
	
	
	/// <summary>constructor</summary>
    /// <param name="parent">the mother form of the game (to be referrenced for drawing, etc.)</param>
    public MenuMain(PoRoBa parent) {
        this.image = (GAPIimage)RessourceManager.getRessource("Image:menuBackground");
        this.poroba = parent;
	    this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V); 
	    
	    // Continue stays disabled unless a save with an existing campaign file was found.
	    this.continueButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"), new Rectangle(45,20,150,30), this, new Rectangle(45,20,150,30));
        this.continueButton.setText("continue");
        
        // look for last saved game
        if (findLastSavedGame()) {
            this.continueButton.setDescription("Continue game \""+this.gameToContinue.fileName+"\" from "+this.gameToContinue.getDateString()+" with hero \""+this.gameToContinue.heroName+"\"?"); 
            this.continueButton.Click += this.continueButton_Click;
        } else {
            this.continueButton.setDescription("no game to continue found!"); 
            this.continueButton.Enabled = false;
        }
	    
	    this.loadButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"), new Rectangle(45,60,150,30), this, new Rectangle(45,60,150,30));
	    this.loadButton.setText("load game");
        this.loadButton.setDescription("Load a saved game");
        this.loadButton.Click += this.loadButton_Click; 
        // Loading is disabled under the same condition as Continue: no usable save was found.
        if (this.gameToContinue == null) this.loadButton.Enabled = false;
	    
	    this.nuGameButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"), new Rectangle(45,100,150,30), this);
	    this.nuGameButton.setText("new game");
        this.nuGameButton.setDescription("Start a new Campaign");
        this.nuGameButton.Click += this.nuGameButton_Click; 
	    
	    this.optionsButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"), new Rectangle(45,140,150,30), this);
	    this.optionsButton.setText("options");
        this.optionsButton.setDescription("fiddle with stuff");
        this.optionsButton.Click += this.optionsButton_Click; 
	    
	    this.creditsButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"), new Rectangle(45,180,150,30), this);
	    this.creditsButton.setText("credits");
        this.creditsButton.setDescription("Who the hell created this GREAT game?");
        this.creditsButton.Click += this.creditsButton_Click; 
	    
	    this.quitButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"), new Rectangle(45,225,150,30), this);
	    this.quitButton.setText("quit");
        this.quitButton.setDescription("I'm a chicken and go now play with my cuddly toys!");
        this.quitButton.Click += this.quitButton_Click; 
	    
	    this.descriptor = new GapiTextBox(new Rectangle(20,270,200,35));
        this.descriptor.Parent = this;
        this.descriptor.setText("Whatcha gonna do?");
	}
    
    /// <summary>searches through the saves-directory of this game and remembers the 
    ///          last saved game (if there is any saved game at all)</summary>
    /// <returns>true, if a saved game was found</returns>
    private bool findLastSavedGame() {
	    // open the saves-directory
	    string saveDir = Loader.getGameRootDirectory()+Constants.DIRECTORY_SAVES+'\\';
	    // Creates the saves directory if needed, so GetFiles does not fail on a first run.
	    if (!Directory.Exists(saveDir)) Directory.CreateDirectory(saveDir);
	    string[] files = Directory.GetFiles(saveDir, "*.pos");
	    // find all files that are pos and read their SaveTeaser
	    SaveTeaser newT;
	    for (int i=0; i<files.Length; i++) {
            newT = Loader.loadSaveGameTeaser(files[i]);
            if (newT == null) {
                continue; // this is not a saved game!
            }
 	        // Saves whose campaign file is missing are skipped, so Continue never offers a save
 	        // that cannot be loaded.
 	        if (File.Exists(Loader.getGameRootDirectory()+Constants.DIRECTORY_CAMPAIGN+"\\"+newT.campaignFileName+".cam")) { // game exists and the campaign !
    	        if (this.gameToContinue == null || this.gameToContinue.dateTicks < newT.dateTicks) this.gameToContinue = newT;
            }
        }
        return (this.gameToContinue != null);
    }
    
    
    
    /*
     * method to handle the click event of the continueButton.
     * this method creates a campaign-object with the last state of a game and load/ have loaded the state of the hero
     * as well as the current skin
     */	
    private void continueButton_Click(Object sender, EventArgs e) {
        // The button holds the mouse capture while its click runs, and a map started from here
        // runs inside the click: the capture is given up, so the taps reach the map.
        this.continueButton.Capture = false;
        continueGame(this.poroba, this.gameToContinue);
    }
    
    /// <summary>loads the given save-game and goes on with it: to the briefing and the selection
    ///          menus, or back into the map it was saved in (also used by MenuLoad)</summary>
    internal static void continueGame(PoRoBa poroba, SaveTeaser save) {
        poroba.showLoadingIcon();
        
        // this load the campaign
        if (poroba.getCampaign() == null || !poroba.getCampaign().FileName.Equals(save.campaignFileName)) {
            DataExtractor.setNewByPath(Loader.getCampaignsDirectory()+save.campaignFileName+".dat");
        }
        
	        // now that a campaign was chosen from outside, we overwrite it's state with the new state that was just read from the disk
	        
            string path = Loader.getGameRootDirectory()+Constants.DIRECTORY_SAVES+"\\"+save.fileName+".pos";
            BinaryReader posReader = new BinaryReader(File.OpenRead(path));
            // The campaign object is replaced by the one read from the save. The skin, the save
            // target and FileName are then taken from this new object.
            poroba.setCampaign(Loader.loadSaveGame(posReader));
    	    
    	    SkinLoader.loadSkin(Loader.getGameRootDirectory()+'\\'+Constants.DIRECTORY_CAMPAIGN+'\\'+poroba.getCampaign().SkinName+".skn");
    	    Saver.CampaignToSave = poroba.getCampaign();
            // FileName is set after loading, so the comparison above can recognise this campaign
            // next time.
            poroba.getCampaign().FileName = save.campaignFileName;
        	
    	    posReader.Close();
	            
        // A save with no running game goes to the briefing and then the selection menus. A save
        // made during a map resumes that map straight away.
        if (poroba.getCampaign().RunningGame == null) {
            // war keine preschlacht, also gehe zu briefing und dann zum auswahlschon
            MenuCharakterSelect charMenu = new MenuCharakterSelect(poroba);
            MenuActionSelect actMenu     = new MenuActionSelect(poroba);
            MenuItemSelect itemMenu      = new MenuItemSelect(poroba);
            MenuAbilitySelect abilMenu   = new MenuAbilitySelect(poroba);
            MenuTalentSelect talMenu     = new MenuTalentSelect(poroba);
            // Each of the five selection menus is given a reference to the other four, so any menu
            // can switch to any other.
            charMenu.ActionSelectMenu   = actMenu;
            charMenu.ItemSelectMenu     = itemMenu;
            charMenu.AbilitySelectMenu  = abilMenu;
            charMenu.TalentSelectMenu   = talMenu;
            actMenu.CharakterSelectMenu = charMenu;
            actMenu.ItemSelectMenu      = itemMenu;
            actMenu.AbilitySelectMenu   = abilMenu;
            actMenu.TalentSelectMenu    = talMenu;
            itemMenu.CharakterSelectMenu = charMenu;
            itemMenu.ActionSelectMenu    = actMenu;
            itemMenu.AbilitySelectMenu   = abilMenu;
            itemMenu.TalentSelectMenu    = talMenu;
            abilMenu.CharakterSelectMenu = charMenu;
            abilMenu.ActionSelectMenu    = actMenu;
            abilMenu.ItemSelectMenu      = itemMenu;
            abilMenu.TalentSelectMenu    = talMenu;
            talMenu.CharakterSelectMenu  = charMenu;
            talMenu.ActionSelectMenu    = actMenu;
            talMenu.ItemSelectMenu      = itemMenu;
            talMenu.AbilitySelectMenu   = abilMenu;
            poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getBriefing(), null, charMenu, true));
        } else {
            Animator.stopAllAnimations();
            poroba.setCurrentMenu(null);
            MapReporter rep = poroba.getCampaign().RunningGame.start(poroba);
            poroba.getCampaign().RunningGame = null;
            Animator.stopAllAnimations();
            Animator.animateMe(poroba, 2, true);
    	    poroba.getCampaign().PlayTime += rep.playedTime; // add played time of this map to campaigns pool
        	
            if (rep.winnerTeam == poroba.getCampaign().PlayerTeam) {
                poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getDeBriefing(), null, new MenuAfterMap(poroba, rep), false));
            } else {
                poroba.setCurrentMenu(new MenuAfterMap(poroba, rep));
            }
        }
	}
	
	
	
    /*
     * method to handle the click event of the loadButton.
     * this method switches the menu to the loadMenu
     */	
    private void loadButton_Click(Object sender, EventArgs e) {
	    this.poroba.showLoadingIcon();
	    this.poroba.setCurrentMenu(new MenuLoad(this.poroba, this));
	}
	
	
	/*
     * method to handle the click event of the nuGameButton.
     * this method switches to the campaignMenu to let the players choose a campaign els start
     * where there are
     */	
    private void nuGameButton_Click(Object sender, EventArgs e) {
	    this.poroba.showLoadingIcon();
	    this.poroba.setCurrentMenu(new MenuNewGame(this.poroba));
	}
	
	
	/*
     * method to handle the click event of the optionsButton.
     * this method switches to the options menu
     */	
    private void optionsButton_Click(Object sender, EventArgs e) {
	    this.poroba.showLoadingIcon();
	    this.poroba.setCurrentMenu(new MenuOptions(this.poroba, this));
	}
	
	
	/*
     * method to handle the click event of the creditsButton.
     * this method switches to the credit menu
     */	
    private void creditsButton_Click(Object sender, EventArgs e) {
	    this.poroba.showLoadingIcon();
	    this.poroba.setCurrentMenu(new MenuCredits(this.poroba));
	}
	
	
	
	/*
     * method to handle the click event of the quitButton.
     * this method quits the whole game, if you make it real quick, you might not even see the messed up drive-menu
     */	
    private void quitButton_Click(Object sender, EventArgs e) {
        this.poroba.endGame();
    }
}
}
