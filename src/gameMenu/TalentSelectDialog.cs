/*
 * Full-screen, borderless menu form in which the player spends the campaign's remaining talent
 * points on the selected hero's four talents. Each talent has a label that shows an explanation in
 * descriptor when pressed, and a StarsBox row preset to the levels already taken. All four rows
 * share the starAdded and starRemoved handlers, which keep every row's AddableStars and the
 * displayed point counter in step. Pressing done applies one upgradeTalent call per added star and
 * closes the form with DialogResult.OK. Drawing goes through GAPIwrap: OnPaint draws the
 * background and each child control, while repaint and getBackgroundFor hand background pieces to
 * controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu
{
	public class TalentSelectDialog : System.Windows.Forms.Form, IRepaintable
	{

		/// <summary>
		/// Background image, used by OnPaint, repaint and getBackgroundFor.
		/// </summary>
		private GAPIimage image;
		private PoRoBa poroba;
		

		private GapiTextBox titleBox;
		private GapiTextBox youHaveLeftBox;
		private GapiTextBox talentPointsBox;
		private GapiTextBox robustnessBox;
		private StarsBox robustnessStars;
		private GapiTextBox dexterityBox;
		private StarsBox dexterityStars;
		private GapiTextBox concentrateBox;
		private StarsBox concentrateStars;
		private GapiTextBox powerBox;
		private StarsBox powerStars;

		private GapiTextBox descriptor;

		private PictureButton doneButton;

		public TalentSelectDialog(PoRoBa parent)
		{
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.MinimizeBox = false;
			this.WindowState = FormWindowState.Maximized;

			image = (GAPIimage)RessourceManager.getRessource("Image:menuBackground");

			poroba = parent;

			// Covers the whole screen starting at the origin.
			this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			this.Location = new Point(0, 0);

			titleBox = new GapiTextBox(new Rectangle(20,2,200,20));
			titleBox.setText("Choose your talents!");
			titleBox.switchToDesign(GapiTextBox.Designs.heading);
			titleBox.Parent = this;

			youHaveLeftBox  = new GapiTextBox(new Rectangle(2,30,180,20));
			youHaveLeftBox.Parent = this;
			youHaveLeftBox.setText("Talentpoints left:");

			talentPointsBox = new GapiTextBox(new Rectangle(185,30,20,20));
			talentPointsBox.Parent = this;
			talentPointsBox.setText("" + poroba.getCampaign().RestTalentPoints);
			// Tag keeps the live point counter as a boxed int; starAdded and starRemoved unbox it
			// as int, so it must stay an int.
			talentPointsBox.Tag = poroba.getCampaign().RestTalentPoints;

			// One pair of delegates serves all four rows, so a star added in any row uses up a
			// point for every row.
			StarsChangedHandler onAdd = new StarsChangedHandler(starAdded);
			StarsChangedHandler onRemove = new StarsChangedHandler(starRemoved);

			robustnessBox = new GapiTextBox(new Rectangle(5,60,130,20));
			robustnessBox.Parent = this;
			robustnessBox.setText("robustness");
			robustnessBox.MouseDown += new MouseEventHandler(robustnessBox_MouseDown);

			// The preset stars are the levels already spent: MAX_LEVELS_PER_TALENT minus the
			// levels still open for this talent.
			robustnessStars = new StarsBox(new Rectangle(136,60,104,20), 5, (byte)(Constants.MAX_LEVELS_PER_TALENT-poroba.getCampaign().SelectedHero.getRestTalentLevels(Hero.HeroTalent.robustness)));
			robustnessStars.Parent = this;
			// Each row may add as many stars as points remain; the shared handlers lower this
			// limit on every row as points are spent.
			robustnessStars.AddableStars = (sbyte)poroba.getCampaign().RestTalentPoints;
			robustnessStars.StarAdded += onAdd;
			robustnessStars.StarRemoved += onRemove;

			dexterityBox = new GapiTextBox(new Rectangle(5,84,130,20));
			dexterityBox.Parent = this;
			dexterityBox.setText("dexterity");
			dexterityBox.MouseDown += new MouseEventHandler(dexterityBox_MouseDown);

			dexterityStars = new StarsBox(new Rectangle(136,84,104,20), 5, (byte)(Constants.MAX_LEVELS_PER_TALENT-poroba.getCampaign().SelectedHero.getRestTalentLevels(Hero.HeroTalent.dexterity)));
			dexterityStars.Parent = this;
			dexterityStars.AddableStars =  (sbyte)poroba.getCampaign().RestTalentPoints;
			dexterityStars.StarAdded += onAdd;
			dexterityStars.StarRemoved += onRemove;

			concentrateBox = new GapiTextBox(new Rectangle(5,108,130,20));
			concentrateBox.Parent = this;
			concentrateBox.setText("concentration");
			concentrateBox.MouseDown += new MouseEventHandler(concentrateBox_MouseDown);

			concentrateStars = new StarsBox(new Rectangle(136,108,104,20), 5, (byte)(Constants.MAX_LEVELS_PER_TALENT-poroba.getCampaign().SelectedHero.getRestTalentLevels(Hero.HeroTalent.concentrate)));
			concentrateStars.Parent = this;
			concentrateStars.AddableStars =  (sbyte)poroba.getCampaign().RestTalentPoints;
			concentrateStars.StarAdded += onAdd;
			concentrateStars.StarRemoved += onRemove;

			powerBox = new GapiTextBox(new Rectangle(5,132,130,20));
			powerBox.Parent = this;
			powerBox.setText("power");
			powerBox.MouseDown += new MouseEventHandler(powerBox_MouseDown);

			powerStars = new StarsBox(new Rectangle(136,132,104,20), 5, (byte)(Constants.MAX_LEVELS_PER_TALENT-poroba.getCampaign().SelectedHero.getRestTalentLevels(Hero.HeroTalent.power)));
			powerStars.Parent = this;
			powerStars.AddableStars =  (sbyte)poroba.getCampaign().RestTalentPoints;
			powerStars.StarAdded += onAdd;
			powerStars.StarRemoved += onRemove;

			// Stays empty until a talent label is pressed.
			descriptor = new GapiTextBox(new Rectangle(10,165, 220, 110));
			descriptor.Parent = this;
			descriptor.setText("");

			doneButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),new Rectangle(45,285,150,30),this);
			doneButton.setText("done");
			doneButton.setDescription("OK, I'm done.");
			doneButton.Click += new EventHandler(doneButton_Click);
		}

		/// <summary>
		/// The label handlers write their explanation and paint descriptor straight to the screen
		/// instead of waiting for OnPaint.
		/// </summary>
		void powerBox_MouseDown(object sender, MouseEventArgs e)
		{
			descriptor.setText("Influences, how much damage your actions cause and how fast the hero can regenerate health points");
			descriptor.paintToScreen();
		}

		void concentrateBox_MouseDown(object sender, MouseEventArgs e)
		{
			descriptor.setText("Influences the maximum amount of special points, your hero can have the regeneration speed of special points, and the likelihood of critical hits");
			descriptor.paintToScreen();
		}

		void dexterityBox_MouseDown(object sender, MouseEventArgs e)
		{
			descriptor.setText("Influences the maximum amount of action points, your hero can spend, the delay between two turns, and the amount of evasion points");
			descriptor.paintToScreen();
		}

		void robustnessBox_MouseDown(object sender, MouseEventArgs e)
		{
			descriptor.setText("Influences your heros maximum amount of health points and his or her basic armor");
			descriptor.paintToScreen();
		}

		/// <summary>
		/// With 3 points left, adding a dexterity star sets AddableStars to 2 on all four rows and
		/// the counter to 2. Each row and the counter are then painted straight to the screen.
		/// </summary>
		private void starAdded()
		{
			robustnessStars.AddableStars--;
			dexterityStars.AddableStars--;
			concentrateStars.AddableStars--;
			powerStars.AddableStars--;
			talentPointsBox.Tag = (int)talentPointsBox.Tag - 1;
			talentPointsBox.setText("" + (int)talentPointsBox.Tag);
			robustnessStars.paintToScreen();
			dexterityStars.paintToScreen();
			concentrateStars.paintToScreen();
			powerStars.paintToScreen();
			talentPointsBox.paintToScreen();
		}

		/// <summary>
		/// Reverses starAdded: removing a star hands the point back to every row and to the
		/// counter.
		/// </summary>
		private void starRemoved()
		{
			robustnessStars.AddableStars++;
			dexterityStars.AddableStars++;
			concentrateStars.AddableStars++;
			powerStars.AddableStars++;
			talentPointsBox.Tag = (int)talentPointsBox.Tag + 1;
			talentPointsBox.setText("" + (int)talentPointsBox.Tag);
			robustnessStars.paintToScreen();
			dexterityStars.paintToScreen();
			concentrateStars.paintToScreen();
			powerStars.paintToScreen();
			talentPointsBox.paintToScreen();
		}

		private void doneButton_Click(object sender, EventArgs e)
		{
			// The hero is changed only here, with one upgradeTalent call per star added in this
			// dialog, in the order robustness, dexterity, concentration, power.
			for (int t = 0; t < robustnessStars.getAddedStars(); t++)
			{
				poroba.getCampaign().SelectedHero.upgradeTalent(Hero.HeroTalent.robustness);
			}

			for (int t = 0; t < dexterityStars.getAddedStars(); t++)
			{
				poroba.getCampaign().SelectedHero.upgradeTalent(Hero.HeroTalent.dexterity);
			}

			for (int t = 0; t < concentrateStars.getAddedStars(); t++)
			{
				poroba.getCampaign().SelectedHero.upgradeTalent(Hero.HeroTalent.concentrate);
			}

			for (int t = 0; t < powerStars.getAddedStars(); t++)
			{
				poroba.getCampaign().SelectedHero.upgradeTalent(Hero.HeroTalent.power);
			}

			// DialogResult.OK lets the code that opened the dialog see that the upgrades were
			// applied.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Full redraw: the background goes first and then every child goes into the buffer, so the
		/// controls lie over the background; drawingDone then presents the frame. Every child must
		/// be a GapiControl, or the cast throws.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			GAPIwrap.drawPic(image, 0, 0);

			for (int g = 0; g < Controls.Count; g++)
			{
				((GapiControl)Controls[g]).paintToBuffer();
			}

			GAPIwrap.drawingDone();
		}

		/// <summary>
		/// Left empty so the default background fill is skipped; OnPaint draws the whole background
		/// itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{

		}

		/// <summary>
		/// Redraws only the part of the background image that lies in thisArea.
		/// </summary>
		public void repaint(Rectangle thisArea)
		{
			GAPIwrap.drawPic(image, 0, 0, false, thisArea);
		}

		public bool isStatic() 
		{
			return true;
		}

		/// <summary>
		/// Cuts out the background piece under rect, so a control can draw over the matching
		/// backdrop.
		/// </summary>
		public GAPIimage getBackgroundFor(Rectangle rect)
		{
			return image.getPartPic(rect);
		}
	}
}
