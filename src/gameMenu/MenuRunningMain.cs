/*
 * Shows the in-game menu over a running game, with buttons that resume, save, load, open options,
 * stop the game or quit, each switching poroba to another menu or ending the game. The panel
 * passed as resumeTo is kept and made current again on resume, while the options, save and load
 * menus receive this panel itself. The load button starts enabled only when saveGamesExist finds a
 * save game whose campaign file is present, and the save button enables it.
 */
using System;
using System.Drawing;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu
{

	public class MenuRunningMain : BackgroundPanel
	{
		PictureButton resumeButton, saveButton, loadButton, optionsButton, toMainButton, quitButton;
		/// <summary>
		/// The panel that was showing when this menu opened; resume switches back to this same
		/// instance instead of building a new one.
		/// </summary>
		BackgroundPanel resumeTo;
		public MenuRunningMain (PoRoBa parent, BackgroundPanel resumeTo) : base()
		{
			image = SkinLoader.getPic (enmSkinImage.menuBackGround);
			poroba = parent;

			// some look & feel stuff first
			Bounds = new Rectangle (0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			this.resumeTo = resumeTo;

			// Buttons are stacked 40 pixels apart from y = 20 at x = 45, except that quit sits 45
			// pixels below the stop button.
			resumeButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuBigButton), SkinLoader.getPic (enmSkinImage.menuBigButtonPressed), new Rectangle (45, 20, 150, 30), this, new Rectangle (45, 20, 150, 30));
			resumeButton.setText ("resume");
			resumeButton.TextFont = SkinLoader.getFont (enmSkinFont.menuFont);
			resumeButton.setDescription ("resume running game");
			resumeButton.Click += new EventHandler (resumeButton_Click);

			saveButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuBigButton), SkinLoader.getPic (enmSkinImage.menuBigButtonPressed), new Rectangle (45, 60, 150, 30), this, new Rectangle (45, 60, 150, 30));
			saveButton.setText ("save");
			saveButton.TextFont = SkinLoader.getFont (enmSkinFont.menuFont);
			saveButton.setDescription ("save the running game");
			saveButton.Click += new EventHandler (saveButton_Click);

			loadButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuBigButton), SkinLoader.getPic (enmSkinImage.menuBigButtonPressed), new Rectangle (45, 100, 150, 30), this);
			loadButton.setText ("load");
			loadButton.TextFont = SkinLoader.getFont (enmSkinFont.menuFont);
			loadButton.setDescription ("load a saved game");
			loadButton.Click += new EventHandler (loadButton_Click);
			// disable this button if there is no previously saved game
			if (!saveGamesExist ()) loadButton.Enabled = false;

			optionsButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuBigButton), SkinLoader.getPic (enmSkinImage.menuBigButtonPressed), new Rectangle (45, 140, 150, 30), this);
			optionsButton.setText ("options");
			optionsButton.TextFont = SkinLoader.getFont (enmSkinFont.menuFont);
			optionsButton.setDescription ("... just guess ...");
			optionsButton.Click += new EventHandler (optionsButton_Click);

			toMainButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuBigButton), SkinLoader.getPic (enmSkinImage.menuBigButtonPressed), new Rectangle (45, 180, 150, 30), this);
			toMainButton.setText ("stop game");
			toMainButton.TextFont = SkinLoader.getFont (enmSkinFont.menuFont);
			toMainButton.setDescription ("stop the running game and return to main-menu");
			toMainButton.Click += new EventHandler (toMainButton_Click);

			quitButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuBigButton), SkinLoader.getPic (enmSkinImage.menuBigButtonPressed), new Rectangle (45, 225, 150, 30), this);
			quitButton.setText ("quit");
			quitButton.TextFont = SkinLoader.getFont (enmSkinFont.menuFont);
			quitButton.setDescription ("I'm a chicken and go now play with my cuddly toys!");
			quitButton.Click += new EventHandler (quitButton_Click);

			descriptor = new GapiTextBox (new System.Drawing.Rectangle (20, 270, 200, 35));
			descriptor.Parent = this;
			descriptor.setText ("Whatcha gonna do?");

			// add well conceived controls
			Controls.Add (resumeButton);
			Controls.Add (saveButton);
			Controls.Add (loadButton);
			Controls.Add (optionsButton);
			Controls.Add (toMainButton);
			Controls.Add (quitButton);
			Controls.Add (descriptor);
		}

		private void optionsButton_Click (object sender, System.EventArgs e)
		{
			poroba.setCurrentMenu (new MenuOptions (poroba, this));
		}

		/**
		 * This rather inefficient function loops over all savegames and tries to find one
		 * that would be loadable.
		 * An alternative May be to generate a listing file that is created each time a game 
		 * is saved that contains a list of all save games and whether they seem loadable.
		 * If it is created every time a game is saved, it will be up to date as well.
		 */
		private bool saveGamesExist ()
		{
			// Builds the save directory path under the game root and creates the directory when it
			// is missing, so Directory.GetFiles below does not throw on a first run.
			string saveGameDirectory = Loader.getGameRootDirectory () + Constants.DIRECTORY_SAVES + @"\";
			if (!System.IO.Directory.Exists (saveGameDirectory)) System.IO.Directory.CreateDirectory (saveGameDirectory);
			string[] fileNames = System.IO.Directory.GetFiles (saveGameDirectory, "*.pos");
			SaveTeaser teaser;
			for (int i = 0; i < fileNames.Length; i++)
			{
				// A file whose teaser comes back null is skipped and the search goes on with the
				// next file.
				teaser = Loader.loadSaveGameTeaser (fileNames [i]);
				if (teaser == null)
				{
					continue;
				}
				// Note that this abort all tests right when one savegame is loadable, not loading all the teasers!
				if (System.IO.File.Exists (Loader.getCampaignsDirectory () + teaser.campaignFileName + ".cam"))
				{
					return true;
				}
			}
			return false;
		}

		private void quitButton_Click (object sender, System.EventArgs e)
		{
			poroba.endGame ();
		}

		private void resumeButton_Click (object sender, System.EventArgs e)
		{
			poroba.setCurrentMenu (resumeTo);
		}

		private void toMainButton_Click (object sender, System.EventArgs e)
		{
			poroba.showLoadingIcon ();
			// Stopping opens a newly built main menu; resumeTo is not used on this path.
			poroba.setCurrentMenu (new MenuMain (poroba));
		}

		private void saveButton_Click (object sender, System.EventArgs e)
		{
			poroba.showLoadingIcon ();
			// Enables the load button as soon as the save menu is opened, so it is available when
			// this panel is shown again.
			loadButton.Enabled = true;
			poroba.setCurrentMenu (new MenuSave (poroba, this));
		}

		private void loadButton_Click (object sender, System.EventArgs e)
		{
			poroba.showLoadingIcon ();
			poroba.setCurrentMenu (new MenuLoad (poroba, this));
		}
	}
}
