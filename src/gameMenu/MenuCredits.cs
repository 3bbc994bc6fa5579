/*
 * Builds a full-screen credits panel over the menu background: a back arrow with a description box
 * beside it along the bottom, and a scrolling text box holding the credits. The constructor starts
 * the scrolling. The back button's handler stops it, then hands the parent game object a new main
 * menu to replace this panel.
 */
using System;
using System.Windows.Forms;
using PoRoBa.gapiControls;
using System.Drawing;

namespace PoRoBa.gameMenu
{
    public class MenuCredits : BackgroundPanel
    {
        protected PictureButton backButton;
        protected ScrollTextBox creditsBox;

        public MenuCredits(PoRoBa parent)
            : base()
        {
            // The cast fails at runtime if the resource stored under this key is not a GAPIimage.
            this.image = (GAPIimage)RessourceManager.getRessource("Image:menuBackground");

            // Kept because the back button handler needs it to switch menus.
            this.poroba = parent;

            // Covers the whole screen, SCREEN_PIXEL_H wide and SCREEN_PIXEL_V high.
            this.Bounds = new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);

            // A 35x35 arrow in the lower-left corner at (0,280), with separate normal and pressed
            // images.
            backButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowLeft"),
                                                       (GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed"),
                                                       new Rectangle(0, 280, 35, 35), this);
            backButton.setText("");
            backButton.setDescription("OK, I found my new heroes!");
            backButton.Click += new EventHandler(backButton_Click);

           
            // A 190x230 area inset 25 pixels from the top-left.
            creditsBox = new ScrollTextBox(new Rectangle(25, 25, 190, 230));
                creditsBox.Parent = this;

                // The runs of line breaks set the spacing between credit blocks as the box
                // scrolls.
                creditsBox.setText("You tapped 'credits'?\n"
                                    + "On purpose?\n"
                                    +"\n\n"                                                                  
                                    +"..this is somewhat unexpected..\n"
                                    +"\n:)"
                                    +"\n\n\n"
                                    +"Weheeell, since you asked:"
                                    +"\n\n"
                                    +"Everything was done by a single person:"
                                    +"\n\n"
                                    +"Jonas 'NightOwl' Brenner\n\n"
                                    +"(who is very grateful for any feedback at nightowl@studio.example)"
                                    +"\n\n"
                                    +"\n\nI wrote everything, but of course I had help:"
                                    +"\n\nPeter Lindholm"
                                    +"\n(who created lots of campaign-images)"
                                    +"\n\n\n"
                                    +"Tobias 'Falcon' Weidner\n"
                                    +"(who helped forge the game-idea)"
                                    +"\n\n\n"
                                    +"Clara Hoffmeyer\n"
                                    +"(who had to share me with this program)"
                                    +"\n\nand ... that's it"
                                    +"\nthanks for your patience\n\n:)");

            // Fills the strip to the right of the arrow on the same row: x = 40, width 200 - 40 =
            // 160, height 35.
            descriptor = new GapiTextBox(new Rectangle(40, 280, 200 - 40, 35));
            descriptor.Parent = this;
            descriptor.setText("^read up there^");

            Controls.Add(backButton);
            Controls.Add(descriptor);
            Controls.Add(this.creditsBox);
            // Scrolling starts only after all three controls have been added to the panel.
            creditsBox.startScrolling();
        }
        private void backButton_Click(object sender, EventArgs e)
        {
            // Ends the scrolling started in the constructor, before this panel is replaced by a
            // fresh main menu.
            creditsBox.stopScrolling();
            this.poroba.setCurrentMenu(new MenuMain(this.poroba));
        }
    }
}
