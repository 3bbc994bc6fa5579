/*
 * Shows the active character in a 60x80 area at screen position (0,240) inside the game input
 * panel: face, name, an info button and stat bars. Each subcontrol gets a local rectangle and an
 * absolute one shifted 240 pixels down. Repaint and background requests are handed up to the
 * GameInputPanel. setActiveCharakter updates the subcontrols and repaints. Clicking the face
 * centres the view on the character, and clicking the info button opens its details dialog;
 * neither does anything while no character is set.
 */
using System;
using PoRoBa.gapiControls;
using System.Drawing;

namespace PoRoBa.gui
{
    /// <summary>
    /// Beinhaltet alles, was für die statische Anzeige des aktuellen Chars
    /// im Input-Panel benötigt wird! REALE FLÄCHE:60x80!!!
    /// </summary>
    public class ActiveCharPanel : GapiControl, IRepaintable
    {
        private GameInputPanel gameInputPanel;
        private Charakter activeCharakter;
        private GAPIFont gFont;

        #region Subcontrols

        private GapiPictureLabel charFace;
        private GapiTextBox charName;
        private GapiTextBox infoButton;
        private StatBars statBars;

        #endregion

        public ActiveCharPanel(GameInputPanel daddy)
        {
            this.gameInputPanel = daddy;
            this.Bounds = new Rectangle(0, 0, 60, 80);
            // The absolute bounds are the local ones shifted down by 240, and every subcontrol
            // below follows the same shift, for example charFace at (0,15) and (0,255). Moving the
            // panel means changing all of these pairs together.
            this.absoluteBounds = new Rectangle(0, 240, 60, 80);
            this.gFont = SkinLoader.getFont(enmSkinFont.smallFont);

            this.charFace = new GapiPictureLabel(
                    new Rectangle(0, 15, 30, 30),
                    new Rectangle(0, 255, 30, 30));
            this.charFace.Parent = this;
            this.charFace.DrawBorder = true;
            this.charFace.BorderColor = GAPIcolor.Yellow;
            this.charFace.Click += this.charFace_Click;

            this.charName = new GapiTextBox(new Rectangle(0, 0, 60, 15), new Rectangle(0, 240, 60, 15));
            this.charName.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            this.charName.TextColor=SkinLoader.getColor(enmSkinColor.skinTextColor);
            this.charName.Parent = this;

            this.infoButton = new GapiTextBox(new Rectangle(30, 15, 30, 30), new Rectangle(30, 255, 30, 30));
            this.infoButton.TextFont = SkinLoader.getFont(enmSkinFont.bigFont);
            this.infoButton.TextColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
            this.infoButton.HasBorder = true;
            this.infoButton.BorderColor = GAPIcolor.Gray;
            this.infoButton.setText("=?=");
            this.infoButton.BackBlendFunction = BlendFunctions.solid;
            this.infoButton.Parent = this;

            this.infoButton.Click += this.infoButton_Click;

            this.statBars = new StatBars(this, new Rectangle(1, 47, 59, 32),
                new Rectangle(1, 287, 59, 32));
            this.statBars.Parent = this;

            // The parent is assigned only after all subcontrols have been built.
            Parent = daddy;
        }

        /// <summary>
        /// The panel's own painting is a request to the input panel to repaint this panel's
        /// absolute area.
        /// </summary>
        protected override void paintMe()
        {
            this.gameInputPanel.repaint(this.absoluteBounds);
        }

        /// <summary>
        /// null is allowed: the face is cleared, the name shows "- ? -", and the stat bars also get
        /// null.
        /// </summary>
        public void setActiveCharakter(Charakter nuCharakter)
        {
            this.activeCharakter = nuCharakter;
            this.statBars.setCharakter(nuCharakter);

            if (nuCharakter != null)
            {
                this.charFace.Image = this.activeCharakter.getDetailPic();
                this.charName.setText(this.activeCharakter.Name);

            }
            else
            {
                this.charFace.Image = null;
                this.charName.setText("- ? -");
            }

            paintToScreen();
        }

        /// <summary>
        /// Only the stat bars are repainted, leaving face and name untouched.
        /// </summary>
        public void updateBars()
        {
            this.statBars.paintToScreen();
        }

        #region IRepaintable Member

        public void repaint(Rectangle thisArea)
        {
            this.gameInputPanel.repaint(thisArea);
        }

        public bool isStatic()
        {
            // The panel always reports itself as static.
            return true;
        }

        public GAPIimage getBackgroundFor(Rectangle rect)
        {
            return gameInputPanel.getBackgroundFor(rect);
        }

        #endregion

        private void charFace_Click(object sender, EventArgs e)
        {
           
            if (activeCharakter != null)
                gameInputPanel.centerTo(activeCharakter.getPosition());
            
        }

        private void infoButton_Click(object sender, EventArgs e)
        {
            if (activeCharakter != null)
                gameInputPanel.showCharakterDetailDialog(activeCharakter);
        }
    }
}
