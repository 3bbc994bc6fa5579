/*
 * Lets the player name and write a save game for the current campaign. The constructor builds the
 * list of existing saves, the file-name field with its input button, a description box and the
 * save and back buttons, then fills the list on a separate thread. Picking a listed save copies
 * its file name and summary into the fields. Typing a name through the dialog also enables saving.
 * Saving asks before overwriting an existing file, reports a failure in the same dialog and
 * refreshes the list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;
using System.IO;
using System.Threading;

namespace PoRoBa.gameMenu
{
    public class MenuSave : BackgroundPanel
    {
        protected PictureButton backButton;
        protected GapiListBox availableSaves;
        protected GapiTextBox labFileName, fileName;
        protected PictureButton textInputButton;
        protected GapiTextBox saveDescription;
        protected PictureButton saveButton;
        protected TextInputDialog textInput;
        protected BackgroundPanel resumeTo;
        public MenuSave(PoRoBa parent, BackgroundPanel resumeTo)
        {
            image = SkinLoader.getPic(enmSkinImage.menuBackGround);
            poroba = parent;
            this.resumeTo = resumeTo;
            this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

            textInput = new TextInputDialog("set name of the save-game");
            textInput.FileNamesOnly = true;

            availableSaves = new GapiListBox(new Rectangle(5, 5, 230, 130));
            availableSaves.Parent = this;
            availableSaves.IndexChanged += new IndexChangedHandler(availableSaves_IndexChanged);

            labFileName = new GapiTextBox(new Rectangle(0, 136, 35, 23));
            labFileName.Parent = this;
            labFileName.setText("file:");
            fileName = new GapiTextBox(new Rectangle(36, 136, 174, 23));
            fileName.Parent = this;
            fileName.setText("");
            fileName.BorderColor = GAPIcolor.Yellow;
            fileName.HasBorder = true;
            textInputButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:textInput"), (GAPIimage)RessourceManager.getRessource("Image:textInput"), new Rectangle(210, 136, 30, 23), this);
            textInputButton.setText("");
            textInputButton.setDescription("input file-name");
            textInputButton.Click += new EventHandler(textInputButton_Click);

            saveDescription = new GapiTextBox(new Rectangle(5, 160, 230, 115));
            saveDescription.Parent = this;
            saveDescription.setText("select a save-game to see a description here");

            saveButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowDown"), (GAPIimage)RessourceManager.getRessource("Image:arrowDown_pressed"), new Rectangle(205, 280, 35, 35), this);
            saveButton.setText("SAVE");
            saveButton.setDescription("save game by selected name");
            saveButton.Click += new EventHandler(saveButton_Click);
            // Stays disabled until a name is entered or a listed save is selected.
            saveButton.Enabled = false;

            this.backButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowLeft"), (GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed"), new Rectangle(0, 280, 35, 35), this);
            this.backButton.setText("");
            this.backButton.setDescription("OK, back to the menu");
            this.backButton.Click += new EventHandler(backButton_Click);

            this.descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
            this.descriptor.Parent = this;
            this.descriptor.setText("set the name of the saving");


            // The list is filled off the constructor's thread; updateFileList waits 300 ms first.
            Thread fileListThread = new Thread(new ThreadStart(updateFileList));
            fileListThread.Start();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            this.poroba.setCurrentMenu(resumeTo);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            poroba.showLoadingIcon();
            if (fileName.getText().Length > 0)
            {
                ConfirmationDialog conf = new ConfirmationDialog("go on?", "This file already exists! Do you really want to overwrite it?");
                // The target is the game root, then the saves directory, then the name plus
                // ".pos"; the directory is created if it is missing.
                string dirName = Loader.getGameRootDirectory() + "\\" + Constants.DIRECTORY_SAVES + "\\";
                if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
                // Through short-circuit evaluation the overwrite question appears only when the
                // file already exists, and only OK goes on.
                if (!File.Exists(dirName + fileName.getText() + ".pos") || conf.ShowDialog() == DialogResult.OK) //ask!
                {
                    // Saver takes the campaign from this static property, so it is set just before
                    // saveGame.
                    Saver.CampaignToSave = this.poroba.getCampaign();
                    if (!Saver.saveGame(fileName.getText()))
                    {
                        // The same dialog object is reused with a new caption and text to report
                        // the failure.
                        conf.setCaption("DAMN!");
                        conf.setText("I'm truly sorry, the saving failed! And my stupid programmer couldn't think of this case - so I have no advice for you :(");
                        conf.ShowDialog();
                    }
                    // This refresh runs on the click's thread, including its 300 ms wait.
                    updateFileList();
                }
                Invalidate();
            }
        }

        private void textInputButton_Click(object sender, EventArgs e)
        {
            textInput.setText(fileName.getText());
            // Cancel keeps the previous name; either way, the save button then follows whether the
            // name is empty.
            if (textInput.ShowDialog() == DialogResult.OK)
            {
                fileName.setText(textInput.getText());
            }
            if (fileName.getText().Length > 0)
            {
                saveButton.Enabled = true;
            }
            else
            {
                saveButton.Enabled = false;
            }
            saveButton.paintToScreen();
        }

        private void updateFileList()
        {
            Thread.Sleep(300);
            // Cleared first, so the list is rebuilt from disk each time instead of being added to.
            availableSaves.Items = new object[] { };
            // Lists the .pos files in the saves folder under the game root, and creates the folder
            // when it does not exist.
            string savesDirName = Loader.getGameRootDirectory() + "\\saves\\";
            if (!Directory.Exists(savesDirName)) Directory.CreateDirectory(savesDirName);

            string[] potSaves = Directory.GetFiles(savesDirName, "*.pos");
            SaveTeaser sTeaser;
            for (int i = 0; i < potSaves.Length; i++)
            {
                // Files with another header or another version, or too short for header and
                // teaser, are skipped.
                sTeaser = Loader.loadSaveGameTeaser(potSaves[i]);
                if (sTeaser == null) //this is NOT a poroba saved game
                {
                    continue;
                }
                // Saves made from another campaign file are hidden.
                if (!sTeaser.campaignFileName.Equals(poroba.getCampaign().FileName)) continue; //only saves from same mod!
                availableSaves.addItem(sTeaser);
                // Repainted after each added entry, so saves appear one by one.
                availableSaves.invokePaintToScreen();
            }
        }

        private void availableSaves_IndexChanged()
        {
            // The summary is read by fixed positions 0, 1, 4 and 5. Positions 2 and 3 are not
            // shown.
            string[] summary = ((SaveTeaser)availableSaves.SelectedItem).getSummary();
            string str = "Saved at: " + summary[0] + "\n";
            str += "Time played: " + summary[1] + "\n";
            str += "Hero:  " + summary[4] + "\n";
            str += "Playing map " + summary[5];
            // Taking the selected save's file name means saving then overwrites that file, once
            // the overwrite question is answered with OK.
            this.fileName.setText(((SaveTeaser)availableSaves.SelectedItem).fileName);
            this.fileName.paintToScreen();
            this.saveDescription.setText(str);
            this.saveDescription.paintToScreen();
            if (!saveButton.Enabled)
            {
                saveButton.Enabled = true;
                saveButton.paintToScreen();
            }
        }

    }
}
