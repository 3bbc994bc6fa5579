/*
 * A pause menu shown over a running game: a borderless form at a fixed rectangle, drawn through
 * the GAPIwrap layer rather than by Windows Forms. On first paint it darkens the screen and keeps
 * a snapshot of its own area, and three nested frames (log, objectives, save) reuse that snapshot
 * as their background. The buttons resume play, quick save or load, open a sub-frame, or quit.
 * Each closing button records a GameDialogResult, which the caller reads through MyDialogResult
 * after the form closes. Quick load is enabled again on each showing, by checking the quick save
 * file against the campaign and map in Saver.CampaignToSave.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using PoRoBa.gapiControls;

namespace PoRoBa.gui
{
	/// <summary>
	/// Implements IRepaintable so its GAPI child controls can ask it for the background under a
	/// screen rectangle and have that area redrawn.
	/// </summary>
	public class GameDialog : Form, IRepaintable
	{
        /// <summary>
        /// Tells the caller what to do after Close: OK means play on, QuickLoaded and QuitToMenu
        /// are set by their buttons; the dialog itself loads or quits nothing.
        /// </summary>
        public enum GameDialogResult : byte
        {OK, QuickLoaded, QuitToMenu, QuitGame};
        /// <summary>
        /// Starts as OK, so a close that sets nothing reads as resume.
        /// </summary>
        private GameDialogResult myDialogResult = GameDialogResult.OK;
        /// <summary>
        /// Snapshot of the darkened screen inside bounds; null means OnPaint must darken and grab
        /// again, which is why the closing handlers clear it before Close.
        /// </summary>
        private GAPIimage backGround;
        /// <summary>
        /// Size of the single-column buttons; the images for every button are resized to this size.
        /// </summary>
        private Size buttonSize = new Size(100, 25);
        /// <summary>
        /// Quick save and quick load share one row, so each is narrower than buttonSize.
        /// </summary>
        private Size quickButtonSize = new Size(74, 25);
        private PictureButton btnResume, btnQuickSave, btnQuickLoad, btnSave, btnLogger, btnObjectives, btnQuit;
        /// <summary>
        /// Vertical offset of each button row inside the dialog, in pixels from its top edge.
        /// </summary>
        private int resumeY = 10, quickY = 50, saveY = 80, loggerY = 120, objectivesY = 155, quitY = 200;
        /// <summary>
        /// Static so the nested frames can use it: the log and objectives frames take the same
        /// rectangle, and the save frame draws the snapshot here.
        /// </summary>
        private static Rectangle bounds = new Rectangle(30, 40, 180, 240);
        public GameDialogResult MyDialogResult
        {get {return myDialogResult;}}
        /// <summary>
        /// Set by the caller before showing; the log and objectives frames filter by this team.
        /// </summary>
        private byte activeTeam;
        public byte ActiveTeam
        {
            get {return activeTeam;}
            set {activeTeam = value;}
        }
        private Game game;
        private Map map;
        private Logger logger;

        //ctor
		public GameDialog(Game game, Map map, Logger logger)
		{
            this.game = game;
            this.map = map;
            this.logger = logger;
            // The chrome is turned off because every pixel is drawn through GAPIwrap, and a
            // Windows border or title bar would move the client area away from bounds.
            this.MaximizeBox = false;
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Activated += new EventHandler(GameDialog_Activated);
            // Mono raises no Activated for this dialog, but VisibleChanged on every showing.
            this.VisibleChanged += new EventHandler(GameDialog_Activated);
            // StartPosition Manual is what makes Windows Forms keep the given Location instead of
            // placing the form itself.
            this.Bounds = bounds;
            this.Location = new Point(bounds.X, bounds.Y);
            this.StartPosition = FormStartPosition.Manual;
            //
            // Create the buttons
            //
            int PosX = (bounds.Width - buttonSize.Width)/2;

            // Two image pairs cover all seven buttons: the move pair for resume and quit, the act1
            // pair for the rest.
            GAPIimage moveButtonUnpressedImage = SkinLoader.getPic(enmSkinImage.btnMove).getResizedImage((ushort)buttonSize.Width, (ushort)buttonSize.Height);
            GAPIimage moveButtonPressedImage = SkinLoader.getPic(enmSkinImage.btnMovePressed).getResizedImage((ushort)buttonSize.Width, (ushort)buttonSize.Height);
            GAPIimage act1ButtonUnpressedImage = SkinLoader.getPic(enmSkinImage.btnAct1).getResizedImage((ushort)buttonSize.Width, (ushort)buttonSize.Height);
            GAPIimage act1ButtonPressedImage = SkinLoader.getPic(enmSkinImage.btnAct1Pressed).getResizedImage((ushort)buttonSize.Width, (ushort)buttonSize.Height);

            // Each PictureButton gets its rectangle twice, relative to the dialog and on the
            // screen; the second is the first shifted by bounds, e.g. resume (40, 10) becomes (70,
            // 50). Moving bounds moves both.
            btnResume = new PictureButton(moveButtonUnpressedImage, moveButtonPressedImage, new Rectangle(PosX, resumeY, buttonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + PosX, bounds.Y + resumeY, buttonSize.Width, buttonSize.Height));
            this.btnResume.setText("resume");
            btnResume.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            btnResume.UnpressedBlendFunction = BlendFunctions.solid;
            btnResume.PressedBlendFunction = BlendFunctions.blend;
            btnResume.TextBlendFunction = BlendFunctions.solid;
            btnResume.Click += new EventHandler(this.btnResume_Click);
            // Two 74 pixel buttons with a 2 pixel gap are 150 wide, so (180 - 150) / 2 = 15
            // centres the pair; quick load then starts at 15 + 74 + 2 = 91.
            int quickButtonGroupLeft = (bounds.Width - (quickButtonSize.Width* 2 + 2))/ 2;
            btnQuickSave = new PictureButton(act1ButtonUnpressedImage, act1ButtonPressedImage, new Rectangle(quickButtonGroupLeft, quickY, quickButtonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + quickButtonGroupLeft, bounds.Y + quickY, quickButtonSize.Width, buttonSize.Height));
            // The label shows the quick saves left, e.g. "qu.save (3)", and btnQuickSave_Click
            // rewrites it after each save.
            this.btnQuickSave.setText("qu.save (" + game.QuickSafesLeft + ")");
            btnQuickSave.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            btnQuickSave.UnpressedBlendFunction = BlendFunctions.solid;
            btnQuickSave.PressedBlendFunction = BlendFunctions.blend;
            btnQuickSave.TextBlendFunction = BlendFunctions.solid;
            btnQuickSave.Click += new EventHandler(this.btnQuickSave_Click);
            btnQuickLoad = new PictureButton(act1ButtonUnpressedImage, act1ButtonPressedImage, new Rectangle(quickButtonGroupLeft + quickButtonSize.Width + 2, quickY, quickButtonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + quickButtonGroupLeft + quickButtonSize.Width + 2, bounds.Y + quickY, quickButtonSize.Width, buttonSize.Height));
            this.btnQuickLoad.setText("quickload");
            btnQuickLoad.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            btnQuickLoad.UnpressedBlendFunction = BlendFunctions.solid;
            btnQuickLoad.PressedBlendFunction = BlendFunctions.blend;
            btnQuickLoad.TextBlendFunction = BlendFunctions.solid;
            btnQuickLoad.Click += new EventHandler(this.btnQuickLoad_Click);
            btnSave = new PictureButton(act1ButtonUnpressedImage, act1ButtonPressedImage, new Rectangle(PosX, saveY, buttonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + PosX, bounds.Y + saveY, buttonSize.Width, buttonSize.Height));
            this.btnSave.setText("save");
            btnSave.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            // With no quick saves left the button is disabled from the start; a value below zero
            // is treated like zero.
            if (game.QuickSafesLeft <= 0) btnQuickSave.Enabled = false;
            btnSave.UnpressedBlendFunction = BlendFunctions.solid;
            btnSave.PressedBlendFunction = BlendFunctions.blend;
            btnSave.TextBlendFunction = BlendFunctions.solid;
            btnSave.Click += new EventHandler(this.btnSave_Click);
            btnLogger = new PictureButton(act1ButtonUnpressedImage, act1ButtonPressedImage, new Rectangle(PosX, loggerY, buttonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + PosX, bounds.Y + loggerY, buttonSize.Width, buttonSize.Height));
            this.btnLogger.setText("show log");
            btnLogger.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            btnLogger.UnpressedBlendFunction = BlendFunctions.solid;
            btnLogger.PressedBlendFunction = BlendFunctions.blend;
            btnLogger.TextBlendFunction = BlendFunctions.solid;
            btnLogger.Click += new EventHandler(this.btnLogger_Click);
            btnObjectives = new PictureButton(act1ButtonUnpressedImage, act1ButtonPressedImage, new Rectangle(PosX, objectivesY, buttonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + PosX, bounds.Y + objectivesY, buttonSize.Width, buttonSize.Height));
            this.btnObjectives.setText("objectives");
            btnObjectives.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            btnObjectives.UnpressedBlendFunction = BlendFunctions.solid;
            btnObjectives.PressedBlendFunction = BlendFunctions.blend;
            btnObjectives.TextBlendFunction = BlendFunctions.solid;
            btnObjectives.Click += new EventHandler(this.btnObjectives_Click);
            btnQuit = new PictureButton(moveButtonUnpressedImage, moveButtonPressedImage, new Rectangle(PosX, quitY, buttonSize.Width, buttonSize.Height), this, new Rectangle(bounds.X + PosX, bounds.Y + quitY, buttonSize.Width, buttonSize.Height));
            this.btnQuit.setText("quit");
            btnQuit.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            btnQuit.UnpressedBlendFunction = BlendFunctions.solid;
            btnQuit.PressedBlendFunction = BlendFunctions.blend;
            btnQuit.TextBlendFunction = BlendFunctions.solid;
            btnQuit.Click += new EventHandler(this.btnQuit_Click);
		}

        #region event handlers
 
        /// <summary>
        /// Runs on every activation or showing, not only on the first show, so that a quick save
        /// made since the last show can enable quick load.
        /// </summary>
        private void GameDialog_Activated(object sender, EventArgs e)
        {
            // Enabled first so each showing decides afresh; any of the three checks below may then
            // disable it.
            btnQuickLoad.Enabled = true;
            // The quick save sits under saves in the game root; without that file there is nothing
            // to load.
            if (File.Exists(Loader.getGameRootDirectory() + "\\saves\\" + Constants.QUICK_SAVE_NAME) == false)
            {
                btnQuickLoad.Enabled = false;
            }
            else
            {
                // A file with another header or version, or too short for them, is no quick save.
                SaveTeaser teaser = Loader.loadSaveGameTeaser(Loader.getGameRootDirectory() + "\\saves\\" + Constants.QUICK_SAVE_NAME);
                if (teaser == null)
                {
                    btnQuickLoad.Enabled = false;
                }
                else
                {
                    // A quick save from another campaign, or from another map of this campaign, is
                    // not offered for loading.
                    if (teaser.campaignFileName != Saver.CampaignToSave.FileName || teaser.mapNumber != Saver.CampaignToSave.ActiveMapNumber)
                    {
                        btnQuickLoad.Enabled = false;
                    }
                }
            }
        }

        private void btnQuickLoad_Click(object sender, EventArgs e)
        {
            // Only the result is recorded; the caller acts on QuickLoaded after the form has
            // closed.
            this.myDialogResult = GameDialogResult.QuickLoaded;
            this.backGround = null;
            this.Close();
        }

        private void btnQuickSave_Click(object sender, EventArgs e)
        {
            // Saves under the quick save name, then lets the game count down the remaining quick
            // saves before the label is rebuilt from the new count.
            Saver.saveGame(Constants.QUICK_SAVE_NAME);
            game.quickSafed();
            this.btnQuickSave.setText("qu.save (" + game.QuickSafesLeft + ")");
            // Once the count reaches zero the button stays disabled, matching the check in the
            // constructor.
            if (game.QuickSafesLeft <= 0) btnQuickSave.Enabled = false;
            this.backGround = null;
            this.myDialogResult = GameDialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Draws the whole dialog into the GAPI buffer: background, red frame, every child control,
        /// then shows only the dialog's rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.backGround == null)
            {
                // First paint after a show: darken the game screen by 16, finish that frame, then
                // grab bounds, so the snapshot holds the darkened picture and later paints reuse
                // it instead of darkening anew.
                GAPIwrap.darkenScreen(16);
                GAPIwrap.drawingDone();
                this.backGround = GAPIwrap.grabFrame(bounds);
            }
            else GAPIwrap.drawPic(backGround, (ushort)bounds.X, (ushort)bounds.Y);
            // The red frame follows this.Bounds, which the constructor set equal to bounds.
            GAPIwrap.drawRectangle(GAPIcolor.Red.Color, this.Bounds);
            // Every child must be a GapiControl, or this cast throws InvalidCastException.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                ((GapiControl)this.Controls[i]).paintToBuffer();
            }
            // Only the dialog's rectangle is pushed to the screen, leaving the darkened game
            // around it untouched.
            GAPIwrap.drawingDone(bounds);
        }

        /// <summary>
        /// Left empty so Windows Forms does not fill the form with BackColor over what GAPIwrap has
        /// drawn.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // ignore it!
        }

        #region IRepaintable-implementation
        public bool isStatic()
        {
            return true;
        }

        /// <summary>
        /// Turns a screen rectangle into snapshot coordinates: screen (70, 50, 100, 25) becomes
        /// (40, 10, 100, 25). The snapshot must exist, which holds once OnPaint has run.
        /// </summary>
        public GAPIimage getBackgroundFor(Rectangle rect)
        {
            return backGround.getPartPic(new Rectangle(rect.X - this.Bounds.X, rect.Y - this.Bounds.Y, rect.Width, rect.Height));
        }

        /// <summary>
        /// Redraws the snapshot at the dialog's screen position, handing rect on to drawPic.
        /// </summary>
        public void repaint(Rectangle rect)
        {
            GAPIwrap.drawPic(backGround, bounds.X, bounds.Y, false, rect);
        }
        #endregion

        #region buttonhandler
        /// <summary>
        /// Clearing the snapshot makes the next showing darken and grab the screen again, picking
        /// up any change to the game behind.
        /// </summary>
        private void btnResume_Click(object sender, EventArgs e)
		{
            this.backGround = null;
			this.myDialogResult = GameDialogResult.OK;
			this.Close();
		}

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The save frame receives the current snapshot, so it shows the darkened game behind
            // its own controls.
            SaveFrame frame = new SaveFrame(this.backGround, SkinLoader.getPic(enmSkinImage.btnEndTurn), SkinLoader.getPic(enmSkinImage.btnAct2Pressed));
            // Only a confirmed save closes the pause menu; back returns Cancel and leaves this
            // dialog open.
            if (frame.ShowDialog() == DialogResult.OK)
            {
                this.backGround = null;
                this.myDialogResult = GameDialogResult.OK;
                this.Close();
            }
        }

        private void btnLogger_Click(object sender, EventArgs e)
        {
            // The log frame lists entries for the active team; closing it returns here with the
            // pause menu still open.
            LoggerFrame frame = new LoggerFrame(logger, activeTeam, this.backGround, SkinLoader.getPic(enmSkinImage.btnEndTurn), SkinLoader.getPic(enmSkinImage.btnAct2Pressed));
            frame.ShowDialog();
        }

        /// <summary>
        /// Shows the objectives of the active team. The pause dialog stays open afterwards. The
        /// game's map is asked, since a quick load puts a new map in place of the one given here.
        /// </summary>
        private void btnObjectives_Click(object sender, EventArgs e)
        {
            ObjectivesFrame frame = new ObjectivesFrame(game.Map, activeTeam, this.backGround, SkinLoader.getPic(enmSkinImage.btnEndTurn), SkinLoader.getPic(enmSkinImage.btnAct2Pressed));
            frame.ShowDialog();
        }

        private void btnQuit_Click(object sender, EventArgs e)
        {
			// Returns QuitToMenu; no handler in this dialog sets QuitGame.
			this.myDialogResult = GameDialogResult.QuitToMenu;
			this.Close();
        }
        #endregion

        #endregion

        #region sub-classes
        #region LoggerFrame

        /// <summary>
        /// Shows the latest log entries of one team five rows at a time, with a scroll bar moving
        /// the window and a box below showing the full text of a clicked row.
        /// </summary>
        private class LoggerFrame : Form, IRepaintable
        {
            /// <summary>
            /// The parent dialog's snapshot, drawn as-is; this frame never grabs the screen itself.
            /// </summary>
            private GAPIimage backGround;
            private GapiPictureLabel[] affectedPix;
            private GapiTextBox[] affectedNames, summaryStrings;
            private GapiScrollBar scrollBar;
            private global::PoRoBa.gapiControls.RichTextBox logDescriptionBox;
            private PictureButton backButton;
            private LogEntry[] logEntries;

            public LoggerFrame(Logger logger, byte activeTeam, GAPIimage backGround, GAPIimage buttonImage, GAPIimage buttonPressed)
            {
                // At most Constants.LOG_FRAME_ENTRIES entries of the given team are fetched once
                // here; scrolling only moves through this array.
                logEntries = logger.getEntries(Constants.LOG_FRAME_ENTRIES, activeTeam);
                this.MaximizeBox = false;
                this.ControlBox = false;
                this.FormBorderStyle = FormBorderStyle.None;
                this.MinimizeBox = false;
                // bounds here is GameDialog.bounds, so the frame covers exactly the pause dialog.
                this.Bounds = GameDialog.bounds;
                this.Location = new Point(bounds.X, bounds.Y);
                this.StartPosition = FormStartPosition.Manual;
                this.backGround = backGround;
                //create controls
                this.scrollBar = new GapiScrollBar(new Rectangle(159, 1, 20, 105), new Rectangle(bounds.X + 159, bounds.Y + 1, 20, 105));
                this.scrollBar.MinValue = 0;
                // The highest top row is Length - 5, so the last window ends at the last entry:
                // with 12 entries the value runs 0 to 7 and row 7 shows entries 7 to 11.
                this.scrollBar.MaxValue = logEntries.Length - 5;
                this.scrollBar.CurrentValue = 0;
                this.scrollBar.Parent = this;
                this.scrollBar.switchToSkinImages();
                this.scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);
                // Five fixed rows of picture, name and summary; scrolling refills them instead of
                // creating controls.
                this.affectedPix = new GapiPictureLabel[5];
                this.affectedNames = new GapiTextBox[5];
                this.summaryStrings = new GapiTextBox[5];
                // Rows start at y 5 and step 21 (20 high plus a 1 pixel gap): 5, 26, 47, 68, 89.
                int yPos = 5;
                for (int i = 0; i < 5; i++)
                {
                    this.affectedPix[i] = new GapiPictureLabel(new Rectangle(5, yPos, 20, 20), new Rectangle(bounds.X + 5, bounds.Y + yPos, 20, 20));
                    this.affectedPix[i].DrawBorder = true;
                    this.affectedPix[i].Parent = this;
                    this.affectedNames[i] = new GapiTextBox(new Rectangle(26, yPos, 80, 20), new Rectangle(bounds.X + 26, bounds.Y + yPos, 80, 20));
                    this.affectedNames[i].TextFont = SkinLoader.getFont(enmSkinFont.smallFont);
                    this.affectedNames[i].Parent = this;
                    this.affectedNames[i].AllowScrolling = false;
                    this.affectedNames[i].Click += new EventHandler(this.LineText_Click);
                    this.summaryStrings[i] = new GapiTextBox(new Rectangle(107, yPos, 50, 20), new Rectangle(bounds.X + 107, bounds.Y + yPos, 50, 20));
                    this.summaryStrings[i].TextFont = SkinLoader.getFont(enmSkinFont.smallFont);
                    this.summaryStrings[i].Parent = this;
                    this.summaryStrings[i].Click += new EventHandler(this.LineText_Click);
                    // With fewer than five entries the remaining rows stay empty and their Tag
                    // stays null, which LineText_Click checks.
                    if (i < logEntries.Length)
                    {
                        this.affectedPix[i].Image = logEntries[i].AffectedPic;
                        this.affectedNames[i].setText(logEntries[i].AffectedName);
                        this.affectedNames[i].TextColor = Constants.TEAM_COLORS[logEntries[i].AffectedTeam];
                        // Name and summary boxes both carry the LogEntry in Tag, so a click on
                        // either finds the entry.
                        this.affectedNames[i].Tag = logEntries[i];
                        this.summaryStrings[i].setText(logEntries[i].getSummary());
                        this.summaryStrings[i].TextColor = logEntries[i].getSummaryColor();
                        this.summaryStrings[i].Tag = logEntries[i];
                    }
                    yPos += 21;
                }
                // The description box lies under the five rows (which end at y 109) and is filled
                // only when a row is clicked.
                this.logDescriptionBox = new global::PoRoBa.gapiControls.RichTextBox(new Rectangle(1, 113, 176, 94), new Rectangle(31, 153, 178, 94));
                this.logDescriptionBox.HasBorder = true;
                this.logDescriptionBox.BorderColor = GAPIcolor.Red;
                this.logDescriptionBox.Parent = this;
                // Screen rectangle (40, 255) is the local (10, 215) shifted by the dialog origin
                // (30, 40).
                this.backButton = new PictureButton(buttonImage, buttonPressed, new Rectangle(10, 215, 160, 20), this, new Rectangle(40, 255, 160, 20));
                this.backButton.setText("< back");
                this.backButton.TextBlendFunction = BlendFunctions.solid;
                this.backButton.Click += new EventHandler(backButton_Click);
            }
            /// <summary>
            /// Paints like the pause dialog but always from the given snapshot; the snapshot must
            /// not be null.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                GAPIwrap.drawPic(backGround, (ushort)bounds.X, (ushort)bounds.Y);
                GAPIwrap.drawRectangle(GAPIcolor.Red.Color, this.Bounds);
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ((GapiControl)this.Controls[i]).paintToBuffer();
                }
                GAPIwrap.drawingDone(bounds);
            }
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }

            #region IRepaintable-implementation
            public bool isStatic()
            {
                return true;
            }

            public GAPIimage getBackgroundFor(Rectangle rect)
            {
                return backGround.getPartPic(new Rectangle(rect.X - this.Bounds.X, rect.Y - this.Bounds.Y, rect.Width, rect.Height));
            }

            public void repaint(Rectangle rect)
            {
                GAPIwrap.drawPic(backGround, bounds.X, bounds.Y, false, rect);
            }
            #endregion

            #region handler

            private void backButton_Click(object sender, EventArgs e)
            {
                this.Close();
            }

            /// <summary>
            /// Refills the five rows from the entry at CurrentValue onwards and paints each row
            /// straight to the screen, since no OnPaint runs for a scroll.
            /// </summary>
            private void scrollBar_Scrolled()
            {
                for (int linenr = 0; linenr < 5; linenr++)
                {
                    // Rows whose index would pass the end are left unchanged.
                    if (linenr + scrollBar.CurrentValue < logEntries.Length)
                    {
                        this.affectedPix[linenr].Image = logEntries[linenr + scrollBar.CurrentValue].AffectedPic;
                        this.affectedNames[linenr].setText(logEntries[linenr + scrollBar.CurrentValue].AffectedName);
                        this.affectedNames[linenr].TextColor = Constants.TEAM_COLORS[logEntries[linenr + scrollBar.CurrentValue].AffectedTeam];
                        this.affectedNames[linenr].Tag = logEntries[linenr + scrollBar.CurrentValue];
                        this.summaryStrings[linenr].setText(logEntries[linenr + scrollBar.CurrentValue].getSummary());
                        this.summaryStrings[linenr].TextColor = logEntries[linenr + scrollBar.CurrentValue].getSummaryColor();
                        this.summaryStrings[linenr].Tag = logEntries[linenr + scrollBar.CurrentValue];
                        this.affectedPix[linenr].paintToScreen();
                        this.affectedNames[linenr].paintToScreen();
                        this.summaryStrings[linenr].paintToScreen();
                    }
                }
            }
            private void LineText_Click(object sender, EventArgs e)
            {
                GapiTextBox control = (GapiTextBox)sender;
                // Clicks on empty rows, whose Tag is null, do nothing.
                if (control.Tag == null) return;
                // Shows the full description of the clicked entry, passing 150 to
                // getLogDescription, and paints the box at once.
                this.logDescriptionBox.setRichText(((LogEntry)control.Tag).getLogDescription(150));
                this.logDescriptionBox.paintToScreen();
            }
            #endregion


        }
        #endregion

        #region ObjectivesFrame
        /// <summary>
        /// Shows one team's open and finished objectives in two text boxes over the parent dialog's
        /// snapshot, with a back button that simply closes it.
        /// </summary>
        private class ObjectivesFrame : Form, IRepaintable
        {
            private GAPIimage backGround;
            private GapiTextBox unfinishedLabel, unfinishedBox, finishedLabel, finishedBox;
            private PictureButton backButton;

            public ObjectivesFrame(Map map, byte team, GAPIimage backGround, GAPIimage buttonImage, GAPIimage buttonPressed)
            {
                this.MaximizeBox = false;
                this.ControlBox = false;
                this.FormBorderStyle = FormBorderStyle.None;
                this.MinimizeBox = false;
                this.Bounds = GameDialog.bounds;
                this.Location = new Point(bounds.X, bounds.Y);
                this.StartPosition = FormStartPosition.Manual;
                this.backGround = backGround;
                this.unfinishedLabel = new GapiTextBox(new Rectangle(5, 5, 170, 20), new Rectangle(bounds.X + 5, bounds.Y + 5, 170, 20));
                this.unfinishedLabel.TextFont = SkinLoader.getFont(enmSkinFont.bigFont);
                this.unfinishedLabel.Parent = this;
                this.unfinishedLabel.setText("open objectives:");
                this.unfinishedBox = new GapiTextBox(new Rectangle(5, 26, 170, 85), new Rectangle(bounds.X + 5, bounds.Y + 26, 170, 85));
                this.unfinishedBox.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
                this.unfinishedBox.Parent = this;
                // The open objectives are joined into one string, with a line holding "---" and
                // blank lines around it between two descriptions.
                string text = "";
                ArrayList objectives = map.getUnfinishedObjectives(team);
                for (int i = 0; i < objectives.Count; i++)
                {
                    // Hidden objectives are left out of the open list.
                    if (((Objective)objectives[i]).isHidden()) continue;
                    text += ((Objective)objectives[i]).getDescription();
                    if (i < objectives.Count - 1) text += "\n\n---\n\n";
                }
                this.unfinishedBox.setText(text);
                // The finished block sits 14 pixels higher than 126: label at y 112, box at y 132.
                this.finishedLabel = new GapiTextBox(new Rectangle(5, 126 - 14, 170, 20), new Rectangle(bounds.X + 5, bounds.Y + 126 - 14, 170, 20));
                this.finishedLabel.TextFont = SkinLoader.getFont(enmSkinFont.bigFont);
                this.finishedLabel.Parent = this;
                this.finishedLabel.setText("done objectives:");
                this.finishedBox = new GapiTextBox(new Rectangle(5, 146 - 14, 170, 85), new Rectangle(bounds.X + 5, bounds.Y + 146 - 14, 170, 85));
                this.finishedBox.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
                this.finishedBox.Parent = this;
                text = "";
                // Every finished objective is listed; there is no hidden check in this loop.
                objectives = map.getFinishedObjectives(team);
                for (int i = 0; i < objectives.Count; i++)
                {
                    text += ((Objective)objectives[i]).getDescription();
                    if (i < objectives.Count - 1) text += "\n\n---\n\n";
                }
                this.finishedBox.setText(text);
                this.backButton = new PictureButton(buttonImage, buttonPressed, new Rectangle(10, 215, 160, 20), this, new Rectangle(40, 255, 160, 20));
                this.backButton.setText("< back");
                this.backButton.TextBlendFunction = BlendFunctions.solid;
                this.backButton.Click += new EventHandler(backButton_Click);
            }
            protected override void OnPaint(PaintEventArgs e)
            {
                GAPIwrap.drawPic(backGround, (ushort)bounds.X, (ushort)bounds.Y);
                GAPIwrap.drawRectangle(GAPIcolor.Red.Color, this.Bounds);
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ((GapiControl)this.Controls[i]).paintToBuffer();
                }
                GAPIwrap.drawingDone(bounds);
            }
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }

            #region IRepaintable-implementation
            public bool isStatic()
            {
                return true;
            }

            public GAPIimage getBackgroundFor(Rectangle rect)
            {
                return backGround.getPartPic(new Rectangle(rect.X - this.Bounds.X, rect.Y - this.Bounds.Y, rect.Width, rect.Height));
            }

            public void repaint(Rectangle rect)
            {
                GAPIwrap.drawPic(backGround, bounds.X, bounds.Y, false, rect);
            }
            #endregion

            #region handler

            private void backButton_Click(object sender, EventArgs e)
            {
                this.Close();
            }
            #endregion
        }
        #endregion
        
        #region SaveFrame
        /// <summary>
        /// Lets the player pick or type a save name and saves the game under it; the caller reads
        /// OK or Cancel from DialogResult.
        /// </summary>
        private class SaveFrame : Form, IRepaintable
		{
            private GAPIimage backGround;
            private GapiListBox previousSavesBox;
            private GapiTextBox saveNameBox;
            private GapiKeyBoard keyBoard;
            private PictureButton saveButton, backButton;

            public SaveFrame(GAPIimage backGround, GAPIimage buttonImage, GAPIimage buttonPressed)
			{
                this.MaximizeBox = false;
                this.ControlBox = false;
                this.FormBorderStyle = FormBorderStyle.None;
                this.MinimizeBox = false;
                // The frame covers the whole screen so the on-screen keyboard and buttons fit
                // below the dialog area.
                this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
                this.Location = new Point(0, 0);
                this.StartPosition = FormStartPosition.Manual;
                this.backGround = backGround;
				// The list box gets one screen rectangle only, which here equals the local one
				// since the frame starts at (0, 0).
				this.previousSavesBox = new GapiListBox(new Rectangle(41, 51, 158, 118));
                this.previousSavesBox.BackBlendFunction = BlendFunctions.transparent;
                this.previousSavesBox.Parent = this;
                this.previousSavesBox.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
				this.previousSavesBox.IndexChanged += new IndexChangedHandler(previousSavesBox_IndexChanged);
                this.saveNameBox = new GapiTextBox(new Rectangle(40, 170, 160, 20), new Rectangle(40, 170, 160, 20));
                this.saveNameBox.HasBorder = true;
                this.saveNameBox.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
                this.saveNameBox.BorderColor = GAPIcolor.Red;
                this.saveNameBox.Parent = this;
				// The keyboard types into saveNameBox; FileNameSafe is set because the text
				// becomes a file name.
				this.keyBoard = new GapiKeyBoard(this, 190, (GAPIFont)RessourceManager.getRessource("Font:default"), 16, 15, GAPIcolor.Red, BlendFunctions.transparent);
				this.keyBoard.BoxToChange = this.saveNameBox;
                this.keyBoard.FileNameSafe = true;
                this.backButton = new PictureButton(buttonImage, buttonPressed, new Rectangle(35, 255, 85, 20), this, new Rectangle(35, 255, 85, 20));
                this.backButton.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
                this.backButton.setText("< back");
                this.backButton.TextBlendFunction = BlendFunctions.solid;
                this.backButton.Click += new EventHandler(this.backButton_Click);
                this.saveButton = new PictureButton(buttonImage, buttonPressed, new Rectangle(120, 255, 85, 20), this, new Rectangle(120, 255, 85, 20));
                this.saveButton.setText("save");
                this.saveButton.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
                this.saveButton.TextBlendFunction = BlendFunctions.solid;
                this.saveButton.Click += new EventHandler(this.saveButton_Click);
				string savesDir = Loader.getGameRootDirectory() + "\\saves\\";
				// The saves folder is created if missing so GetFiles below does not throw
				// DirectoryNotFoundException.
				if (Directory.Exists(savesDir) == false) Directory.CreateDirectory(savesDir);
				// Only files ending in .pos are read as saves.
				string[] saveFiles = Directory.GetFiles(savesDir, "*.pos");
				SaveTeaser teaser;
				for (int i = 0; i < saveFiles.Length; i++)
				{
					// Files with a foreign marker or a different version, or too short for header
					// and teaser, are skipped. The teaser keeps the bare name: picking it fills
					// the name box, and saving appends ".pos" again.
					teaser = Loader.loadSaveGameTeaser(saveFiles[i]);
					if (teaser == null) continue;
					// Saves of other campaigns are hidden from the list.
					if (teaser.campaignFileName.Equals(Saver.CampaignToSave.FileName) == false) continue;
					this.previousSavesBox.addItem(teaser);
				}
			}
            /// <summary>
            /// Draws the snapshot at GameDialog.bounds, not at this frame's full-screen Bounds,
            /// then the controls and a red frame 1 pixel around the list box.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                GAPIwrap.drawPic(backGround, (ushort)bounds.X, (ushort)bounds.Y);
                GAPIwrap.drawRectangle(GAPIcolor.Red.Color, bounds);
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ((GapiControl)this.Controls[i]).paintToBuffer();
                }
                GAPIwrap.drawRectangle(GAPIcolor.Red.Color, new Rectangle(40, 50, 160, 120));
                // Shows the whole screen instead of one rectangle, since this frame covers more
                // than the dialog area.
                GAPIwrap.drawingDone();
            }
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }
            #region IRepaintable-implementation
            public bool isStatic()
            {
                return true;
            }

            public GAPIimage getBackgroundFor(Rectangle rect)
            {
                // Subtracts GameDialog.bounds, not this frame's Bounds at (0, 0), because the
                // snapshot starts at the dialog's corner.
                return backGround.getPartPic(new Rectangle(rect.X - bounds.X, rect.Y - bounds.Y, rect.Width, rect.Height));
            }

            public void repaint(Rectangle rect)
            {
                GAPIwrap.drawPic(backGround, bounds.X, bounds.Y, false, rect);
            }
            #endregion

            #region handler

            private void backButton_Click(object sender, EventArgs e)
            {
                // Cancel tells GameDialog to stay open.
                this.DialogResult = DialogResult.Cancel;
				this.Close();
            }

			private void saveButton_Click(object sender, EventArgs e)
			{
				// An empty name saves nothing but still falls through to OK and closes.
				if (this.saveNameBox.getText().Length > 0)
				{
					ConfirmationDialog confDia = new ConfirmationDialog("go on?", "This file already exists! Do you really want to overwrite it?");
					string savesDir = Loader.getGameRootDirectory() + "\\saves\\";
					if (Directory.Exists(savesDir) == false) Directory.CreateDirectory(savesDir);
					// Existing file: the overwrite question is asked, and answering other than OK
					// returns with the frame still open. A new file is saved without asking, the
					// || skipping the dialog.
					if (File.Exists(savesDir + this.saveNameBox.getText() + ".pos") == false || confDia.ShowDialog() == DialogResult.OK)
					{
						if (Saver.saveGame(this.saveNameBox.getText()) == false)
						{
							// The same dialog object is reused to report a failed save; the frame
							// still closes with OK afterwards.
							confDia.setCaption("DAMN!");
							confDia.setText("I'm truly sorry, the saving failed! And my stupid programmer couldn't think of this case - so I have no advice for you :(");
							confDia.ShowDialog();
						}

					}
					else return;
				}
				this.DialogResult = DialogResult.OK;
				this.Close();
			}

			private void previousSavesBox_IndexChanged()
			{
                // Copies the chosen save's name into the name box and paints it at once, so saving
                // next overwrites that file after the confirmation.
                this.saveNameBox.setText(((SaveTeaser)this.previousSavesBox.SelectedItem).fileName);
                this.saveNameBox.paintToScreen();
			}
            #endregion
		}
        #endregion
        #endregion
	}
}
