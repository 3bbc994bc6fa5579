/*
 * Shows a message drawn through GAPIwrap. The form is a fixed, borderless 210 by 200 window
 * holding a caption box, a bordered text box, and one or two picture buttons chosen by
 * ConfirmationDialogButtons. Clicking ok or cancel sets DialogResult and closes the form. A paint
 * darkens the screen, draws the background and a red frame, has every child paint into the buffer,
 * and then flushes. Children restore or fetch their backdrop through the IRepaintable methods,
 * which turn screen coordinates into the background image's own coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls
{
    public class ConfirmationDialog : Form, IRepaintable
    {
        public enum ConfirmationDialogButtons : byte
        {
            ok,
            cancel,
            both
        }

        protected GAPIimage backGround;
        protected GapiTextBox captionBox;
        protected GapiTextBox textBox;
        protected PictureButton okButton;
        protected PictureButton cancelButton;

        /// <summary>
        /// Uses an empty caption and shows both buttons.
        /// </summary>
        public ConfirmationDialog(string text):this("", text, ConfirmationDialogButtons.both)
        {
        }
        public ConfirmationDialog(string caption, string text)
            : this(caption, text,ConfirmationDialogButtons.both)
        {
        }
        /// <summary>
        /// Each child gets two rectangles: one relative to the form and one in screen coordinates.
        /// The screen rectangle is the first one shifted by the form's location (15, 60). For
        /// example, the text box at (5, 20) lands at (20, 80). Moving the form therefore means
        /// changing every screen rectangle as well.
        /// </summary>
        public ConfirmationDialog(string caption, string text, ConfirmationDialogButtons buttons)
        {
            this.MaximizeBox = false;
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MinimizeBox = false;
            // Bounds and Location both place the form at (15, 60). StartPosition Manual stops
            // Windows Forms from choosing another position when the form is shown.
            this.Bounds = new Rectangle(15, 60, 210, 200);
            Location = new Point(15, 60);
            StartPosition = FormStartPosition.Manual;

            this.backGround = (GAPIimage)RessourceManager.getRessource("Image:dialogBackground");
            // The resource image is scaled to the client area only when its size differs from the
            // form's bounds.
            if (backGround.Width != Bounds.Width || backGround.Height != Bounds.Height)
            {
                this.backGround = backGround.getResizedImage((ushort)ClientRectangle.Width, (ushort)ClientRectangle.Height);
            }
            // The caption spans the full inner width along the top edge, and the brighter blend
            // lifts it from the background.
            this.captionBox = new GapiTextBox(
                new Rectangle(1,1,208,19),
                new Rectangle(16, 61,208,19));
            this.captionBox.Parent = this;

            this.captionBox.setText(caption);
            this.captionBox.BackBlendFunction = BlendFunctions.brighter;

            this.textBox = new GapiTextBox(
                new Rectangle(5, 20, 200, 160),
                new Rectangle(20,80,200,160));
            this.textBox.Parent = this;
            this.textBox.setText(text);
            this.textBox.HasBorder = true;
            this.textBox.BorderColor = GAPIcolor.DarkGray;

            // A single button spans the full 208-pixel width. With both buttons, cancel takes the
            // left half from x 1 and ok the right half from x 105, each 104 pixels wide.
            if (buttons == ConfirmationDialogButtons.ok)
            {
                this.okButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),
                    (GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
                    new Rectangle(1, 180, 208, 19), this,
                    new Rectangle(16, 240, 208, 19));
                this.okButton.setText("ok");
                this.okButton.UnpressedBlendFunction = BlendFunctions.brighter;
                this.okButton.PressedBlendFunction = BlendFunctions.darker;
                this.okButton.Click += new EventHandler(okButton_Click);

            }
            else if (buttons == ConfirmationDialogButtons.cancel)
            {
                this.cancelButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),
                    (GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
                    new Rectangle(1, 180, 208, 19), this,
                    new Rectangle(16, 240, 208, 19));
                this.cancelButton.setText("cancel");
                this.cancelButton.UnpressedBlendFunction = BlendFunctions.brighter;
                this.cancelButton.PressedBlendFunction = BlendFunctions.darker;
                this.cancelButton.Click += new EventHandler(cancelButton_Click);
            }
            else
            {
                this.okButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),
                    (GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
                    new Rectangle(105, 180, 104, 19), this,
                    new Rectangle(120,240,104,19));
                this.okButton.setText("ok");
                // In the two-button layout the unpressed state uses blend instead of brighter.
                this.okButton.UnpressedBlendFunction = BlendFunctions.blend;
                this.okButton.PressedBlendFunction = BlendFunctions.darker;
                this.okButton.Click += new EventHandler(okButton_Click);

                this.cancelButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),
                    (GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
                    new Rectangle(1, 180, 104, 19), this,
                    new Rectangle(16, 240, 104, 19));
                this.cancelButton.setText("cancel");
                this.cancelButton.UnpressedBlendFunction = BlendFunctions.blend;
                this.cancelButton.PressedBlendFunction = BlendFunctions.darker;
                this.cancelButton.Click += new EventHandler(cancelButton_Click);
            }
        }
        /// <summary>
        /// Replaces the background with the part of the skin's menu background that lies under the
        /// form, and gives every text element the menu font. The null checks skip whichever button
        /// the chosen layout did not create. Nothing is repainted here; the change shows on the
        /// next paint.
        /// </summary>
        public void switchToSkinDesign()
        {
            this.backGround = SkinLoader.getPic(enmSkinImage.menuBackGround).getPartPic(this.Bounds);
            if (this.okButton != null)
            {
                this.okButton.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            }
            if (this.cancelButton != null)
            {
                this.cancelButton.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            }
            this.captionBox.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
            this.textBox.TextFont = SkinLoader.getFont(enmSkinFont.menuFont);            
        }
        /// <summary>
        /// Only stores the new caption; the box shows it on the next paint.
        /// </summary>
        public void setCaption(string nuCaption)
        {
            this.captionBox.setText(nuCaption);
        }
        public void setText(string nuMessage)
        {
            this.textBox.setText(nuMessage);
        }
        /// <summary>
        /// Always true, so children may keep the backdrop they got from getBackgroundFor instead of
        /// asking for a repaint on every frame.
        /// </summary>
        public bool isStatic()
        {
            return true;
        }
        /// <summary>
        /// Subtracts the form's position to convert screen coordinates into image coordinates. For
        /// example, the text box's screen rectangle (20, 80, 200, 160) becomes (5, 20, 200, 160).
        /// </summary>
        public GAPIimage getBackgroundFor(Rectangle rect)
        {
            return this.backGround.getPartPic(new Rectangle(
                rect.X - this.Bounds.X,
                rect.Y - this.Bounds.Y,
                rect.Width, rect.Height));
        }
        /// <summary>
        /// Draws the background at the form's screen position, limited to rect.
        /// </summary>
        public void repaint(Rectangle rect)
        {
            GAPIwrap.drawPic(this.backGround, (ushort)this.Bounds.X, (ushort)this.Bounds.Y, false, rect);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The ok button closes the form with DialogResult.OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole screen is darkened first, and the dialog is then drawn over it.
            GAPIwrap.darkenScreen(10);
            GAPIwrap.drawPic(this.backGround, (ushort)this.Bounds.X, (ushort)this.Bounds.Y);
            GAPIwrap.drawRectangle(GAPIcolor.Red.Color, this.Bounds);
            // Children paint in the order they were added, so a later child draws over an earlier
            // one where they overlap.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                ((GapiControl)this.Controls[i]).paintToBuffer();
            }
            GAPIwrap.drawingDone();
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            return;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The cancel button closes the form with DialogResult.Cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
