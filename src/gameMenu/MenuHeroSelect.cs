/*
 * Lets the player pick one of the campaign's possible heroes before the first map loads, showing
 * the picture, name, description, stats and two actions of the hero at index current. The arrow
 * handlers move current and keep it inside the PossibleHeroes array by enabling and disabling the
 * arrow buttons, and updateFields then redraws every hero widget. Clicking the name or an action
 * puts the matching text into the stats box and records selectedWidget, which updateSelection
 * turns into highlight colours. The continue handler writes the chosen hero and the entered name
 * into the campaign and hands the reader on to MenuLoadMap.
 */
using System.Drawing;
using System;
using System.IO;
using System.Windows.Forms;
using PoRoBa;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu
{
	public class MenuHeroSelect : BackgroundPanel
	{

		#region Variables

		/// <summary>A button to get back to campaign selection menu</summary>
		protected PictureButton backButton;
		protected PictureButton goOnButton;
		protected GapiTextBox labChooseUrHero;
		protected GapiPictureLabel assFace;
		protected GapiTextBox heroName;
		protected PictureButton changeName;
		protected PictureButton left, right;
		protected GapiTextBox heroDescription;
		protected StatsBox statsBox;
		protected GapiTextBox action1;
		protected GapiTextBox action2;
		protected TextInputDialog textInput;
		/// <summary>
		/// Kept only so it can be passed to MenuLoadMap when the player continues; this menu never
		/// reads from it.
		/// </summary>
		protected BinaryReader reader;

		/**
		 * The currently selected possible Hero.
		 */
		protected int current = 0;

		/**
		 * Indicates, which widget is currently selected; 0 for name, 1 for action 1, 2 for action 2
		 */
		protected byte selectedWidget = 0; // 0 for name, 1 for action 1, 2 for action 2

		#endregion


		#region Constructor

		/**
		 * Standard constructor.
		 * Needs the game's parent and a parameter for the next menu.
		 */

		public MenuHeroSelect (PoRoBa parent, BinaryReader readerAtFirstMap)
			: base()
		{
			// Every hero widget starts out filled from PossibleHeroes[0], matching current = 0, so
			// the campaign must offer at least one hero, and each hero is expected to supply
			// actions at indices 0 and 1 for the two action boxes.
			image = SkinLoader.getPic (enmSkinImage.menuBackGround);
			Bounds = new Rectangle (0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			poroba = parent;
			reader = readerAtFirstMap;

			// Choose name dialog
			textInput = new TextInputDialog ("Choose your hero's name!");
			textInput.AllowLineFeed = false;

			// Heading "Choose your Hero!"
			labChooseUrHero = new GapiTextBox (new Rectangle (40, 0, 160, 16));
			labChooseUrHero.Parent = this;
			labChooseUrHero.setText ("Choose your hero");
			labChooseUrHero.switchToDesign (GapiTextBox.Designs.skinHeading);
			labChooseUrHero.UseBackColor = true;

			// little picture label
			assFace = new GapiPictureLabel (new Rectangle (25, 20, 30, 30), new Rectangle (25, 20, 30, 30));
			assFace.Parent = this;
			assFace.Image = poroba.getCampaign ().PossibleHeroes [0].getDetailPic ();

			// hero name
			heroName = new GapiTextBox (new Rectangle (55, 20, 130, 30));
			heroName.Parent = this;
			heroName.setText (poroba.getCampaign ().PossibleHeroes [0].Name);
			heroName.switchToDesign (GapiTextBox.Designs.skinSelected);
			heroName.Click += new EventHandler (heroName_Click); // an event occurs, when the name is selected

			// pic buttons for choosing other names and accessible heroes
			changeName = new PictureButton ((GAPIimage)RessourceManager.getRessource ("Image:textInput"),
				(GAPIimage)RessourceManager.getRessource ("Image:textInput"), new Rectangle (185, 20, 30, 30), this);
			changeName.setText ("");
			changeName.setDescription ("change name of this hero");
			changeName.Click += new EventHandler (changeName_Click);

			left = new PictureButton (SkinLoader.getPic (enmSkinImage.menuArrowLeft),
				SkinLoader.getPic (enmSkinImage.menuArrowLeftPressed), new Rectangle (0, 20, 25, 30), this);
			left.setText ("");
			left.setDescription ("see previous possible hero");
			//disable the left-Button, because we are at the left-most position
			left.Enabled = false;
			left.Click += new EventHandler (left_Click);

			right = new PictureButton (SkinLoader.getPic (enmSkinImage.menuArrowRight),
				SkinLoader.getPic (enmSkinImage.menuArrowRightPressed), new Rectangle (215, 20, 25, 30), this);
			right.setText ("");
			right.setDescription ("see next possible hero");
			// With a single hero both arrows stay disabled, so current can never leave index 0.
			if (poroba.getCampaign ().PossibleHeroes.Length < 2)
			{
				//disable right-button, if there are not at least 2 possible heroes
				right.Enabled = false;
			}
			right.Click += new EventHandler (right_Click);

			// textbox with more information of this hero
			heroDescription = new GapiTextBox (new Rectangle (10, 55, 220, 100));
			heroDescription.Parent = this;
			heroDescription.switchToDesign (GapiTextBox.Designs.skinStandard);
			heroDescription.setText (poroba.getCampaign ().PossibleHeroes [0].Description);

			// detailed statistical data in a stats descriptor
			statsBox = new StatsBox (this, new Rectangle (10, 160, 220, 90), new Rectangle (10, 160, 220, 90),
				SkinLoader.getFont (enmSkinFont.menuFont), poroba.getCampaign ().PossibleHeroes [0].getCommentedStats ());
			statsBox.switchToSkinDesign ();

			// additional action descriptors
			action1 = new GapiTextBox (new Rectangle (15, 255, 100, 20));
			action1.Parent = this;
			action1.setText (poroba.getCampaign ().PossibleHeroes [0].getAction (0).getName ());
			// The action boxes start with the selectable design while the name starts with the
			// selected one, matching selectedWidget = 0.
			action1.switchToDesign (GapiTextBox.Designs.skinSelectable);
			action1.Click += new EventHandler (action1_Click);

			action2 = new GapiTextBox (new Rectangle (125, 255, 100, 20));
			action2.Parent = this;
			action2.setText (poroba.getCampaign ().PossibleHeroes [0].getAction (1).getName ());
			action2.switchToDesign (GapiTextBox.Designs.skinSelectable);
			action2.Click += new EventHandler (action2_Click);

			// Back-Button
			backButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuArrowLeft),
				SkinLoader.getPic (enmSkinImage.menuArrowLeftPressed), new Rectangle (0, 280, 35, 35), this);
			backButton.setText ("");
			backButton.setDescription ("Back to campaign-selection");
			backButton.Click += new EventHandler (backButton_Click);
			// goOn-Button
			goOnButton = new PictureButton (SkinLoader.getPic (enmSkinImage.menuArrowRight),
				SkinLoader.getPic (enmSkinImage.menuArrowRightPressed), new Rectangle (205, 280, 35, 35), this);
			goOnButton.setText ("");
			goOnButton.setDescription ("OK, start campaign");
			goOnButton.Click += new EventHandler (goOnButton_Click);

			descriptor = new GapiTextBox (new Rectangle (40, 280, 160, 35));
            descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			descriptor.Parent = this;
			descriptor.setText ("select your hero for this campaign");
		}

		#endregion


		#region eventhandlers

		private void backButton_Click (object sender, EventArgs e)
		{
			poroba.showLoadingIcon ();
			poroba.setCurrentMenu (new MenuNewGame (poroba));
		}

		private void goOnButton_Click (object sender, EventArgs e)
		{
			poroba.showLoadingIcon ();
			// read the map-header and then start the game
			poroba.getCampaign ().SelectedHero = poroba.getCampaign ().PossibleHeroes [current];
			poroba.getCampaign ().SelectedHero.Name = heroName.getText ();
			Constants.HERO_NAME = heroName.getText ();
			// The screen cross-fades to the loading image before the map menu is created;
			// startLoading runs only after setCurrentMenu has installed the new menu.
			GAPIwrap.crossFade (((GAPIimage)RessourceManager.getRessource ("Image:loadingScreen")).Image, false);
			MenuLoadMap nextMenu = new MenuLoadMap (poroba, reader);
			poroba.setCurrentMenu (nextMenu);
			nextMenu.startLoading ();
		}

		private void action1_Click (object sender, EventArgs e)
		{
			// Replaces the hero's stats in the stats box with the full description of action 0 of
			// the hero currently shown, then marks the first action box as selected.
			statsBox.setStats (poroba.getCampaign ().PossibleHeroes [current].getAction (0).getFullDescription ());
			statsBox.paintToScreen ();
			selectedWidget = 1;
			updateSelection ();
		}

		private void action2_Click (object sender, EventArgs e)
		{
			statsBox.setStats (poroba.getCampaign ().PossibleHeroes [current].getAction (1).getFullDescription ());
			statsBox.paintToScreen ();
			selectedWidget = 2;
			updateSelection ();
		}

		private void left_Click (object sender, EventArgs e)
		{
			// No lower-bound check is made here: the handler relies on the left button being
			// disabled whenever current is 0, which the test below restores after each step.
			current--;
			if (! right.Enabled)
			{
				right.Enabled = true;
				right.paintToScreen ();
			}
			// For example, moving from index 1 to 0 makes current > 0 false, so the left arrow is
			// disabled and repainted; a step left always leaves room to the right, so the right
			// arrow is re-enabled first.
			if (! (current > 0))
			{
				left.Enabled = false;
				left.paintToScreen ();
			}
			updateFields ();
			// The name widget is reselected because updateFields has just put the new hero's stats
			// back into the stats box.
			selectedWidget = 0;
			updateSelection ();
		}

		private void right_Click (object sender, EventArgs e)
		{
			// With three heroes, clicks take current from 0 to 1 (left arrow enabled) and then to
			// 2, where 2 < 3 - 1 fails and the right arrow is disabled, so current never reaches
			// 3.
			current++;
			if (! left.Enabled)
			{
				left.Enabled = true;
				left.paintToScreen ();
			}
			if (! (current < poroba.getCampaign ().PossibleHeroes.Length - 1))
			{
				right.Enabled = false;
				right.paintToScreen ();
			}
			updateFields ();
			selectedWidget = 0;
			updateSelection ();
		}

		/// <summary>
		/// Overwrites every hero widget from stored hero data, so a name edited with changeName but
		/// not yet confirmed with the continue button is replaced by the new hero's stored name.
		/// </summary>
		private void updateFields ()
		{
			Hero currentHero = poroba.getCampaign ().PossibleHeroes [current];
			heroName.setText (currentHero.Name);
			heroName.paintToScreen ();
			assFace.Image = currentHero.getDetailPic ();
			assFace.paintToScreen ();
			heroDescription.setText (currentHero.Description);
			heroDescription.paintToScreen ();
			statsBox.setStats (currentHero.getCommentedStats ());
			statsBox.paintToScreen ();
			action1.setText (currentHero.getAction (0).getName ());
			action1.paintToScreen ();
			action2.setText (currentHero.getAction (1).getName ());
			action2.paintToScreen ();
		}

		private void heroName_Click (object sender, EventArgs e)
		{
			// Puts the hero's commented stats back into the stats box, replacing any action
			// description shown by an action click.
			statsBox.setStats (poroba.getCampaign ().PossibleHeroes [current].getCommentedStats ());
			statsBox.paintToScreen ();
			selectedWidget = 0;
			updateSelection ();
		}

		private void changeName_Click (object sender, EventArgs e)
		{
			// The dialog opens with the current text; on OK only the text box changes, and the
			// hero object keeps its old name until the continue button copies it.
			textInput.setText (heroName.getText ());
			if (textInput.ShowDialog () == DialogResult.OK)
			{
				heroName.setText (textInput.getText ());
			}
			Invalidate (); //just to make sure that everything is painted, again
		}

		/// <summary>
		/// Exactly one of the three widgets gets the selected colour; any selectedWidget value
		/// other than 0 or 1 highlights the second action. All three are repainted because the
		/// previous highlight may sit on any of them.
		/// </summary>
		private void updateSelection ()
		{
			if (selectedWidget == 0)
			{
				heroName.BackColor = SkinLoader.getColor (enmSkinColor.menuSelectedColor);
				action1.BackColor = SkinLoader.getColor (enmSkinColor.menuBackColor);
				action2.BackColor = SkinLoader.getColor (enmSkinColor.menuBackColor);
			} else if (selectedWidget == 1)
			{
				heroName.BackColor = SkinLoader.getColor (enmSkinColor.menuBackColor);
				action1.BackColor = SkinLoader.getColor (enmSkinColor.menuSelectedColor);
				action2.BackColor = SkinLoader.getColor (enmSkinColor.menuBackColor);
			} else
			{
				heroName.BackColor = SkinLoader.getColor (enmSkinColor.menuBackColor);
				action1.BackColor = SkinLoader.getColor (enmSkinColor.menuBackColor);
				action2.BackColor = SkinLoader.getColor (enmSkinColor.menuSelectedColor);
			}
			action1.paintToScreen ();
			action2.paintToScreen ();
			heroName.paintToScreen ();
		}

		#endregion
	}
}
