/*
 * A diagnostic screen with a back button to the main menu, a button that stops all animations and
 * shows a ScreenSaver window, and an on-screen keyboard that types into the description box. It
 * has no state beyond its controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu {
	/// <summary>
	/// Test-program to measure the performance of the different graphic-methods in .NET compact framework
	/// </summary>
	public class MenuTests : BackgroundPanel {


		protected PictureButton backButton;

		protected PictureButton startTestButton;

		protected GapiKeyBoard keyBoard;

		protected int yOffset;

		public MenuTests(PoRoBa parent) {

			image = (GAPIimage)RessourceManager.getRessource("Image:menuBackground");

			poroba = parent;

			Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

			// Returns to a newly created main menu.
			backButton = new PictureButton( (GAPIimage)RessourceManager.getRessource("Image:arrowLeft"), (GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed") , new Rectangle(0,280,35,35), this);
			backButton.setText("");
			backButton.setDescription("OK, enough of this testBULLSHIT!");
			backButton.Click += new EventHandler(backButton_Click);

			// Uses the same left-arrow images as the back button, placed at the bottom right.
			startTestButton = new PictureButton( (GAPIimage)RessourceManager.getRessource("Image:arrowLeft"), (GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed") , new Rectangle(205,280,35,35), this);
			startTestButton.setText("");
			startTestButton.setDescription("start speed-test!");
			startTestButton.Click += new EventHandler(startTestButton_Click);

			descriptor = new GapiTextBox(new Rectangle(40,280,160,35));
			descriptor.Parent = this;
			descriptor.setText("^read up there^");
			// The keyboard writes its input into the descriptor box, with FileNameSafe enabled.
			keyBoard = new GapiKeyBoard(this, 190, (GAPIFont)RessourceManager.getRessource("Font:default"), 20, 18);
			keyBoard.FileNameSafe = true;
			keyBoard.BoxToChange = descriptor;


			Controls.Add(backButton);
			Controls.Add(descriptor);	
		}

		private void backButton_Click(object sender, System.EventArgs e) {
			poroba.setCurrentMenu(new MenuMain(poroba));
		}

		private void startTestButton_Click(object sender, System.EventArgs e) {
			GAPIimage logo = (GAPIimage)RessourceManager.getRessource("Image:logoDummy");
			// All animations are stopped before the ScreenSaver window is shown.
			Animator.stopAllAnimations();

			ScreenSaver screenSaver = new ScreenSaver();
			screenSaver.Show();
		}



	}
}
