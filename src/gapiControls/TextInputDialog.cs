/*
 * Implements a text entry form that draws itself through the GAPI layer instead of normal WinForms
 * painting. myInit places the form in a fixed 210x200 box and loads the background image, resizing
 * it if it does not fit. It then builds a caption box, an input box, ok and cancel buttons, and an
 * on-screen keyboard that types into the input box. Each button sets DialogResult and closes the
 * form, and callers read the result with getText. OnPaint darkens the screen, draws the background
 * and a red frame, and has each child control paint itself. Children request backdrop pieces
 * through getBackgroundFor and repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PoRoBa.gapiControls
{
	public class TextInputDialog : Form, IRepaintable
	{
		protected GAPIimage backGround;

		protected GapiTextBox captionBox;
		protected GapiTextBox inputBox;
		protected GapiKeyBoard keyBoard;
		protected PictureButton okButton;
		protected PictureButton cancelButton;

        protected bool fileNames;
        /// <summary>
        /// Setting true turns off line feeds and turns on FileNameSafe on the keyboard, and setting
        /// false does the reverse; a later AllowLineFeed assignment changes the keyboard without
        /// touching fileNames, so the two can disagree.
        /// </summary>
        public bool FileNamesOnly
        {
            get { return fileNames; }
            set
            {
                if (value)
                {
                    keyBoard.AllowLineFeed = false;
                    keyBoard.FileNameSafe = true;
                }
                else
                {
                    keyBoard.AllowLineFeed = true;
                    keyBoard.FileNameSafe = false;
                }
                fileNames = value;
            }
        }

        /// <summary>
        /// Passes straight through to the keyboard, which both constructors create via myInit
        /// before this can be reached.
        /// </summary>
        public bool AllowLineFeed
        {
            get { return keyBoard.AllowLineFeed; }
            set { keyBoard.AllowLineFeed = value; }
        }

        public TextInputDialog()
		{
            myInit("enter text below!");
		}
        public TextInputDialog(string caption)
        {
            myInit(caption);
        }
        private void myInit(string caption)
        {
            MaximizeBox = false;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MinimizeBox = false;
            // Every child below gets two rectangles, and the second always equals the first
            // shifted by this form origin (15,60); for example, the caption's (1,1) becomes
            // (16,61). Moving the dialog means updating both sets.
            Bounds = new Rectangle(15, 60, 210, 200);
            Location = new Point(15, 60);
            StartPosition = FormStartPosition.Manual;
            
            backGround = (GAPIimage)RessourceManager.getRessource("Image:dialogBackground");
            // The image is resized only when its size differs from the form, so that
            // getBackgroundFor can cut pieces out of it with form-relative offsets.
            if (backGround.Width != Bounds.Width || backGround.Height != Bounds.Height)
            {
                backGround = backGround.getResizedImage((ushort)ClientRectangle.Width, (ushort)ClientRectangle.Height);
            }

            captionBox = new GapiTextBox(new Rectangle(1, 1, 208, 19), new Rectangle(16, 61, 208, 19));
            captionBox.Parent = this;
            captionBox.setText(caption);
            captionBox.BackBlendFunction = BlendFunctions.brighter;

            inputBox = new GapiTextBox(new Rectangle(5, 20, 200, 79), new Rectangle(20, 80, 200, 79));
            inputBox.Parent = this;
            inputBox.setText("");
            inputBox.HasBorder = true;
            inputBox.BorderColor = GAPIcolor.DarkGray;

            okButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"), (GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
                new Rectangle(105, 180, 104, 19), this,
                new Rectangle(120, 240, 104, 19));
            okButton.setText("ok");
            okButton.UnpressedBlendFunction = BlendFunctions.brighter;
            okButton.PressedBlendFunction = BlendFunctions.darker;
            okButton.Click += new EventHandler(okButton_Click);

            cancelButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"), (GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
                new Rectangle(1, 180, 104, 19), this,
                new Rectangle(16, 240, 104, 19));
            cancelButton.setText("cancel");
            cancelButton.UnpressedBlendFunction = BlendFunctions.brighter;
            cancelButton.PressedBlendFunction = BlendFunctions.darker;
            cancelButton.Click += new EventHandler(cancelButton_Click);

            // The keyboard is created last and bound to inputBox; FileNamesOnly and AllowLineFeed
            // both act on this instance.
            keyBoard = new GapiKeyBoard(this, new Rectangle(5, 99, 200, 81), new Point(20, 159), (GAPIFont)RessourceManager.getRessource("Font:default"), 20, 20);
            keyBoard.BoxToChange = inputBox;
            Controls.Add(okButton);
        }
		public void setText(string text)
		{
			inputBox.setText(text);
		}
		public String getText()
		{
			return inputBox.getText();
		}

		/// <summary>
		/// Returns true, while InfoBoxAction returns false.
		/// </summary>
		public bool isStatic()
		{
			return true;
		}

		/// <summary>
		/// Converts a screen rectangle to image coordinates by subtracting the form origin; a rect
		/// at (20,80) becomes (5,20) in the background.
		/// </summary>
		public GAPIimage getBackgroundFor(Rectangle rect)
		{
            return backGround.getPartPic(new Rectangle(rect.X - Bounds.X, rect.Y - Bounds.Y, rect.Width, rect.Height));
		}

		/// <summary>
		/// Redraws only the requested area of the background, placed at the form's screen position.
		/// </summary>
		public void repaint(Rectangle rect)
		{
            GAPIwrap.drawPic(backGround, (ushort)Bounds.X, (ushort)Bounds.Y, false, rect);
		}
        /// <summary>
        /// DialogResult is set before Close so the caller sees OK once the form shuts.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The order matters: darken, background, frame, children, then drawingDone. The cast means
        /// every entry in Controls must be a GapiControl, otherwise an InvalidCastException is
        /// thrown.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            GAPIwrap.darkenScreen(8);
            GAPIwrap.drawPic(backGround, (ushort)Bounds.X, (ushort)Bounds.Y);
            GAPIwrap.drawRectangle(GAPIcolor.Red.Color, Bounds);
            for (int i = 0; i < Controls.Count; i++)
            {
                ((GapiControl)Controls[i]).paintToBuffer();
            }
            GAPIwrap.drawingDone();
        }

        /// <summary>
        /// Left empty so WinForms does not erase the area beneath the GAPI drawing.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Same pattern as okButton_Click, but reports Cancel.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
	}
}
