/*
 * Shows a scrolling briefing text with optional back and go-on arrows and a row of seven speed
 * buttons. The constructor creates the back arrow only when a caller is given and go-on only when
 * a next menu is given, then starts scrolling as its last step. When the box raises AllTextShown,
 * the descriptor text changes and any disabled arrow is enabled. Leaving through either arrow
 * stops the scrolling before switching menus.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu
{
    public class MenuBriefing : BackgroundPanel
    {
        protected PictureButton backButton;
        protected PictureButton goOnButton;
        protected RichTextScrollBox briefingBox;
        protected GapiTextBox[] gears;

        /// <summary>
        /// Either may be null; the matching button is then never created, so code that uses a
        /// button checks its menu first.
        /// </summary>
        protected BackgroundPanel caller, nextMenu;
        public MenuBriefing(PoRoBa parent, GAPIrichText daBriefing, BackgroundPanel caller, BackgroundPanel nextMenu, bool interruptable)
        {
            image = SkinLoader.getPic(enmSkinImage.menuBackGround);

            poroba = parent;
            this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

            this.caller = caller;
            this.nextMenu = nextMenu;

            if (caller != null)
            {
                this.backButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowLeft), SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed), new Rectangle(0, 280, 35, 35), this);
                this.backButton.setText("");
                this.backButton.setDescription("On second thought: NO!");
                this.backButton.Click += new EventHandler(backButton_Click);
            }
            if (nextMenu != null)
            {
                this.goOnButton = new PictureButton(SkinLoader.getPic(enmSkinImage.menuArrowRight), SkinLoader.getPic(enmSkinImage.menuArrowRightPressed), new Rectangle(205, 280, 35, 35), this);
                this.goOnButton.setText("");
                this.goOnButton.setDescription("OK, go on");
                this.goOnButton.Click += new EventHandler(goOnButton_Click);
                // A briefing that cannot be interrupted keeps go-on disabled until all the text
                // has been shown.
                if (!interruptable) this.goOnButton.Enabled = false;
            }
            this.briefingBox = new RichTextScrollBox(daBriefing, new Rectangle(18, 25, 202, 230));
            this.briefingBox.BackgroundColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
            this.briefingBox.Parent = this;
            this.briefingBox.AllTextShown += new AllTextShownHandler(briefingBox_AllTextShown);

            //Create the skip-buttons
            string[] txts = new string[] { "<<<", "<<", "<", "[][]", ">", ">>", ">>>" };
            // Each box's tag becomes the scroll gear: negative on the left boxes, 0 for "[][]",
            // positive on the right.
            int[] numbers = new int[] { -3, -2, -1, 0, 1, 2, 3 };
            gears = new GapiTextBox[txts.Length];
            for (int i = 0; i < txts.Length; i++)
            {
                // Boxes are 28 px wide on a 29 px pitch from x=17, so the last box (i=6) spans 191
                // to 219.
                gears[i] = new GapiTextBox(new Rectangle(17 + i * 29, 256, 28, 20));
                gears[i].Tag = numbers[i];
                gears[i].HasBorder = true;
                gears[i].BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
                gears[i].BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
                gears[i].TextColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
                gears[i].Parent = this;
                gears[i].setText(txts[i]);
                gears[i].Click += new EventHandler(MenuBriefing_Click);
            }
            // Index 4, the ">" box with tag 1, is drawn as the selected box at the start.
            gears[4].BorderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
            gears[4].BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);

            this.descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
            this.descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
            this.descriptor.Parent = this;
            this.descriptor.setText("^read up there^");

            this.Controls.Add(this.descriptor);
            this.Controls.Add(this.briefingBox);

            // Scrolling starts only after every control has been created and added.
            this.briefingBox.startScrolling();
        }

        private void MenuBriefing_Click(object sender, EventArgs e)
        {
            // Tag holds a boxed int, so it is unboxed to int before being narrowed to sbyte; the
            // values -3..3 fit.
            this.briefingBox.Gear = (sbyte)((int)((GapiTextBox)sender).Tag);
            // Every box goes back to the normal colour before the clicked one is highlighted, so
            // one box looks selected; then all are repainted.
            for (int i = 0; i < gears.Length; i++)
            {
                gears[i].BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
                gears[i].BackColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
            }
            ((GapiTextBox)sender).BackColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
            ((GapiTextBox)sender).BorderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
            for (int i = 0; i < gears.Length; i++) gears[i].paintToScreen();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            briefingBox.stopScrolling();
            this.poroba.setCurrentMenu(caller);
        }

        private void goOnButton_Click(object sender, EventArgs e)
        {
            briefingBox.stopScrolling();
            this.poroba.setCurrentMenu(nextMenu);
        }

        private void briefingBox_AllTextShown()
        {
            this.descriptor.setText("That's all folks!");
            descriptor.paintToScreen();

            // The menu is checked first because each button exists only when its menu was given.
            if (this.nextMenu != null && !goOnButton.Enabled)
            {
                goOnButton.Enabled = true;
                goOnButton.paintToScreen();
            }
            if (this.caller != null && !backButton.Enabled)
            {
                backButton.Enabled = true;
                backButton.paintToScreen();
            }
        }

    }
}
