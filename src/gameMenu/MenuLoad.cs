using System;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;
using System.IO;
using System.Threading;

namespace PoRoBa.gameMenu
{
    /// <summary>
    /// Menu for loading a saved game. It lists the save-games in the saves directory whose
    /// campaign file still exists, and goes on with the chosen one the way "continue" does.
    /// </summary>
    public class MenuLoad : BackgroundPanel
    {
        protected PictureButton backButton;
        protected GapiListBox availableSaves;
        protected GapiTextBox saveDescription;
        protected PictureButton loadButton;
        protected BackgroundPanel resumeTo;
        public MenuLoad(PoRoBa parent, BackgroundPanel resumeTo)
        {
            image = SkinLoader.getPic(enmSkinImage.menuBackGround);
            poroba = parent;
            this.resumeTo = resumeTo;
            this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

            availableSaves = new GapiListBox(new Rectangle(5, 5, 230, 130));
            availableSaves.Parent = this;
            availableSaves.IndexChanged += new IndexChangedHandler(availableSaves_IndexChanged);

            saveDescription = new GapiTextBox(new Rectangle(5, 140, 230, 135));
            saveDescription.Parent = this;
            saveDescription.setText("select a save-game to see a description here");

            loadButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowRight"), (GAPIimage)RessourceManager.getRessource("Image:arrowRight_pressed"), new Rectangle(205, 280, 35, 35), this);
            loadButton.setText("LOAD");
            loadButton.setDescription("load the selected save-game");
            loadButton.Click += new EventHandler(loadButton_Click);
            loadButton.Enabled = false;

            this.backButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowLeft"), (GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed"), new Rectangle(0, 280, 35, 35), this);
            this.backButton.setText("");
            this.backButton.setDescription("back to the menu");
            this.backButton.Click += new EventHandler(backButton_Click);

            this.descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
            this.descriptor.Parent = this;
            this.descriptor.setText("choose a game to load");

            // The file list is filled on a separate thread so that the constructor returns before
            // the saves directory has been read.
            Thread fileListThread = new Thread(new ThreadStart(updateFileList));
            fileListThread.Start();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            this.poroba.setCurrentMenu(resumeTo);
        }

        /// <summary>loads the selected save-game and goes on like MenuMain's "continue": to the
        /// briefing and the selection menus, or into the running map</summary>
        private void loadButton_Click(object sender, EventArgs e)
        {
            SaveTeaser gameToLoad = availableSaves.SelectedItem as SaveTeaser;
            if (gameToLoad == null) return;
            // the map may start inside this click: the button gives up the mouse capture first
            loadButton.Capture = false;
            MenuMain.continueGame(this.poroba, gameToLoad);
        }

        /// <summary>reads the teasers of all loadable save-games into the list</summary>
        private void updateFileList()
        {
            // Short delay before reading the directory, as in MenuSave.
            Thread.Sleep(300);
            availableSaves.Items = new object[] { };
            string savesDirName = Loader.getGameRootDirectory() + Constants.DIRECTORY_SAVES + "\\";
            if (!Directory.Exists(savesDirName)) Directory.CreateDirectory(savesDirName);

            string[] potSaves = Directory.GetFiles(savesDirName, "*.pos");
            SaveTeaser sTeaser;
            for (int i = 0; i < potSaves.Length; i++)
            {
                // a file too short or with another header is no save and is passed over
                sTeaser = Loader.loadSaveGameTeaser(potSaves[i]);
                if (sTeaser == null) continue;
                // only saves whose campaign still exists can be loaded (as in MenuMain)
                if (!File.Exists(Loader.getCampaignsDirectory() + sTeaser.campaignFileName + ".cam")) continue;
                availableSaves.addItem(sTeaser);
                availableSaves.invokePaintToScreen();
            }
        }

        private void availableSaves_IndexChanged()
        {
            SaveTeaser selected = availableSaves.SelectedItem as SaveTeaser;
            if (selected == null) return;
            string[] summary = selected.getSummary();
            string str = "Saved at: " + summary[0] + "\n";
            str += "Time played: " + summary[1] + "\n";
            str += "Campaign: " + summary[2] + "\n";
            str += "Hero:  " + summary[4] + "\n";
            str += "Playing map " + summary[5];
            this.saveDescription.setText(str);
            this.saveDescription.paintToScreen();
            if (!loadButton.Enabled)
            {
                loadButton.Enabled = true;
                loadButton.paintToScreen();
            }
        }

    }
}
