/*
 * Shows the statistics of one Action as a scrollable list on a darkened part of the menu
 * background, with a description line below it. The constructor wraps each stat's name and amount
 * to fixed widths and records where each entry starts vertically, so the scroll bar range follows
 * from the total height. drawStats repaints that list shifted by the scroll value, both on paint
 * and on every scroll. Touching or dragging over the list looks up the entry under the point
 * through the same offsets and shows its description. The back button returns to the menu that
 * opened this one.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;
namespace PoRoBa.gameMenu {
public class MenuShowStats: BackgroundPanel {
    
	
	protected PictureButton backButton;            
	protected BackgroundPanel caller;              
	protected GapiTextBox statsFor;
	protected GapiScrollBar scrollBar;
	protected GAPIFont gFont;
	protected Action action;
	protected Charakter charakter;
	protected string[] statNames;
	protected string[] amounts;
	protected string[] descriptions;
	protected int[] offsets;
	protected Rectangle statsRectangle;
	protected GAPIimage statsBackGround;
	protected BlendFunction solidBlend;
	
	
    #region MenuShowStats - create a new ShowStats-menu for an action
    /// <summary>constructor</summary>
    /// <param name="parent">the mother form of the game (to be referrenced for drawing, etc.)</param>
    /// <param name="returnToThisMenu">the menu that called this one</param>
    /// <param name="statProvider">teh action to show all statistics to</param>
    public MenuShowStats(PoRoBa parent, BackgroundPanel returnToThisMenu, Action statProvider) {
        this.image = (GAPIimage)RessourceManager.getRessource("Image:menuBackground");
        this.gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
        this.poroba = parent;
	    this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
	    this.caller = returnToThisMenu;
	    this.action = statProvider;
	    
	    // Both press and drag go to showDescription, so sliding a finger over the list keeps the
	    // description line in step with the entry under it.
	    MouseDown += MenuShowStats_MouseDown;
	    MouseMove += MenuShowStats_MouseMove;
	    
	    this.statsRectangle = new Rectangle(10,40,210,230);
	    this.solidBlend = BlendFunctions.solid;
	    
	    
	    // The background under the stats area is taken and every pixel is passed through the
	    // darker blend; drawStats draws this backdrop first each time, which wipes the text of the
	    // previous scroll position.
	    this.statsBackGround = image.getPartPic(this.statsRectangle);
	    BlendFunction blackIt = BlendFunctions.darker;
	    for (int i=0; i<this.statsBackGround.Image.Length; i++) {
	        this.statsBackGround.Image[i] = blackIt(this.statsBackGround.Image[i], 0);
	    }
	    
	    // fetch all stats and their desciptions
	    ArrayList stats = statProvider.getCommentedStats();
	    // One pixel is added to the font's inter-line spacing as the gap between two entries.
	    int lineSpace = gFont.InterLineSpace +1;
	    this.statNames = new string[stats.Count];
	    this.amounts = new string[stats.Count];
	    this.descriptions = new string[stats.Count];
	    this.offsets = new int[stats.Count];
	    
	    int y = 0;
	    for (int i=0; i<this.statNames.Length; i++) {
	        // Each stat arrives as a string array of name, amount and description; without an
	        // amount the name may use the full 210 pixels, otherwise it is wrapped to 170 so it
	        // ends at x 180 (10 + 170), where the amount column is drawn.
	        if (((string[])stats[i])[1].Equals("")) {
	            this.statNames[i] = gFont.restructText(((string[])stats[i])[0], 210, false);
            } else {
                this.statNames[i] = gFont.restructText(((string[])stats[i])[0], 170, false);
            }
	        this.amounts[i]   = gFont.restructText(((string[])stats[i])[1],  40, false);
	        this.descriptions[i] = ((string[])stats[i])[2];
	        // An entry starts where the previous one ended: if the first name is 12 pixels high
	        // and lineSpace is 3, the offsets run 0, 15, and so on, and y ends as the height of
	        // the whole list.
	        this.offsets[i] = y;
	        y += Math.Max(gFont.measureString(this.statNames[i]).Height, gFont.measureString(this.amounts[i]).Height) + lineSpace;
        }
	    
	    this.statsFor = new GapiTextBox(new Rectangle(20,5,200,30));
        this.statsFor.Parent = this;
        this.statsFor.setText(statProvider.getName());
        this.Controls.Add(statsFor);
        
        this.scrollBar = new GapiScrollBar(new Rectangle(220,40,20,230), new Rectangle(220,40,20,230));
        this.scrollBar.MinValue = 0;
	    // The scroll range is the part of the list that does not fit the 230-pixel-high area, so
	    // scrolling to the end brings the bottom of the last entry to the bottom of the area.
	    this.scrollBar.MaxValue = y-statsRectangle.Height;
	    this.scrollBar.CurrentValue = 0;
        this.scrollBar.Scrolled += this.scrollBar_Scrolled;
	    
	    this.backButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowLeft"),(GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed"), new Rectangle(0,280,35,35), this);
	    this.backButton.setText("");
	    this.backButton.setDescription("OK, I've seen enough!");
        this.backButton.Click += this.backButton_Click; // this method is invoked, when the backButton raises a Click event
        
        this.descriptor = new GapiTextBox(new Rectangle(40,280,195,35));
        this.descriptor.Parent = this;
        this.descriptor.setText("");
        
        Controls.Add(this.scrollBar);
        Controls.Add(this.backButton);
        Controls.Add(this.descriptor);
	}
    #endregion
    
    /// <summary>
    /// Entries are drawn at 40 plus their offset minus the scroll value, and the stats rectangle is
    /// handed to each draw call and to drawingDone so that only the list area is drawn and flushed.
    /// </summary>
    private void drawStats() {
        // redraw all stats
        GAPIwrap.drawPic(this.statsBackGround, 10, 40);
    	for (int i=0; i<this.statNames.Length; i++) {
            GAPIwrap.drawString(this.statNames[i], this.gFont, GAPIcolor.White.Color, this.solidBlend, 10, 40+this.offsets[i]-this.scrollBar.CurrentValue, this.statsRectangle);
            GAPIwrap.drawString(this.amounts[i], this.gFont, GAPIcolor.White.Color, this.solidBlend, 180, 40+this.offsets[i]-this.scrollBar.CurrentValue, this.statsRectangle);
        }
        GAPIwrap.drawingDone(this.statsRectangle);
    }
    
    /// <summary>
    /// The base paints the background and controls first, then the list is drawn over them.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);
        drawStats();
    }
    
    
    private void backButton_Click(Object sender, EventArgs e) {
	    this.poroba.showLoadingIcon();
        // The caller instance is reused, so that menu comes back in the state it was left in.
        this.poroba.setCurrentMenu(this.caller);
    }
    
    /// <summary>
    /// A scroll redraws only the list area, not the whole panel.
    /// </summary>
    private void scrollBar_Scrolled() {
        drawStats();
    }
    
    /// <summary>
    /// The touch point is turned into list coordinates and the entry is the last one starting at or
    /// above it: with offsets 0, 15, 30 and no scroll, a touch at y 60 gives 20, the loop stops at
    /// index 2, and description 1 is shown; below the last entry the loop runs to the end and the
    /// last description is shown.
    /// </summary>
    private void showDescription(int x, int y) {
    	if (!this.statsRectangle.Contains(x, y)) return; // not in drawing area
    	int yOffset = y-40+this.scrollBar.CurrentValue;
    	int desIndex = 0;
    	for (; desIndex<this.offsets.Length; desIndex++) {
	    	if (yOffset < this.offsets[desIndex]) {
	    	    break;
            }
        }
    	if (desIndex == 0) return; // no entry under the touch point
    	this.descriptor.setText(this.descriptions[desIndex-1]);
    }
    
    private void MenuShowStats_MouseDown(Object sender, MouseEventArgs e) {
        showDescription(e.X, e.Y);
    }
    
    private void MenuShowStats_MouseMove(Object sender, MouseEventArgs e) {
    	showDescription(e.X, e.Y);
    }
        
}
}
