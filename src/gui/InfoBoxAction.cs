/*
 * Displays the stats of one game Action inside a GameInputPanel. The constructor lays out picture
 * labels and text boxes in three rows. setInfo fills those boxes from an action, dropping to a
 * smaller font when a name would not fit. Every box sends both MouseDown and MouseMove to a
 * handler that releases capture and asks the parent panel to show an explanatory tooltip.
 * Repainting and background lookup are delegated to the parent. The handlers read the stored
 * action, so setInfo must run before any box is touched.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PoRoBa.gapiControls;

namespace PoRoBa.gui
{
    public class InfoBoxAction : GapiControl, IRepaintable
    {
        /// <summary>
        /// Parent panel; it serves repaints, backgrounds and tooltips.
        /// </summary>
        GameInputPanel daddy;
        /// <summary>
        /// Set by setInfo and null until then; every mouse handler dereferences it.
        /// </summary>
        Action action;

        GapiPictureLabel projectileBox;
        GapiTextBox actName;
        GapiPictureLabel hitZoneBox;
        GapiTextBox attackPoints;
        GapiTextBox rangeBox;
        GapiTextBox apCost;
        GapiTextBox spCost;

        GapiTextBox hitsEnemies;
        GapiTextBox hitsTeamMates;
        GapiTextBox bluntDamage;
        GapiTextBox sharpDamage;
        GapiTextBox elementalDamage;
        GapiTextBox magicDamage;
        GapiTextBox hpHeal;
        GapiTextBox spHeal;
        GapiTextBox teName;

        public InfoBoxAction(GameInputPanel daddy)
        {
            this.daddy = daddy;

            // Bounds is relative to the parent, and absoluteBounds is the same box on screen. Each
            // child's second rectangle is its first shifted by (62,252); for example,
            // projectileBox moves from (2,2) to (64,254).
            Bounds = new Rectangle(62, 12, 146, 67);
            absoluteBounds = new Rectangle(62, 252, 146, 67);

            projectileBox = new GapiPictureLabel(new Rectangle(2, 2, 20, 20),
                new Rectangle(64, 254, 20, 20));
            projectileBox.Parent = this;

            actName = new GapiTextBox(new Rectangle(22, 2, 102, 20), new Rectangle(84, 254, 102, 20));
            actName.TextFont = SkinLoader.getFont(enmSkinFont.bigFont);
            actName.Parent = this;

            hitZoneBox = new GapiPictureLabel(new Rectangle(124, 2, 20, 20), new Rectangle(186, 254, 20, 20));
            hitZoneBox.Parent = this;

            attackPoints = new GapiTextBox(new Rectangle(2, 23, 31, 14), new Rectangle(64, 275, 31, 14));
            attackPoints.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            attackPoints.AllowScrolling = false;
            attackPoints.Parent = this;
            // MouseMove is wired to the same handler as MouseDown, so sliding onto a box also
            // shows its tooltip.
            attackPoints.MouseDown += new MouseEventHandler(attackPoints_MouseDown);
            attackPoints.MouseMove += new MouseEventHandler(attackPoints_MouseDown);

            rangeBox = new GapiTextBox(new Rectangle(34, 23, 26, 14), new Rectangle(96, 275, 26, 14));
            rangeBox.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            rangeBox.AllowScrolling = false;
            rangeBox.Parent = this;
            rangeBox.MouseDown += new MouseEventHandler(rangeBox_MouseDown);
            rangeBox.MouseMove += new MouseEventHandler(rangeBox_MouseDown);

            apCost = new GapiTextBox(new Rectangle(61, 23, 26, 14), new Rectangle(123, 275, 26, 14));
            apCost.TextColor = GAPIcolor.Blue;
            apCost.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            apCost.AllowScrolling = false;
            apCost.Parent = this;
            // apCost and spCost share cost_MouseDown, which releases both boxes and shows one
            // combined tooltip.
            apCost.MouseDown += new MouseEventHandler(cost_MouseDown);
            apCost.MouseMove += new MouseEventHandler(cost_MouseDown);

            spCost = new GapiTextBox(new Rectangle(88, 23, 26, 14), new Rectangle(150, 275, 26, 14));
            spCost.TextColor = GAPIcolor.Yellow;
            spCost.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            spCost.AllowScrolling = false;
            spCost.Parent = this;
            spCost.MouseDown += new MouseEventHandler(cost_MouseDown);
            spCost.MouseMove += new MouseEventHandler(cost_MouseDown);

            // Shows "X" in green when the action hits teammates; hitsEnemies next to it does the
            // same in red.
            hitsTeamMates = new GapiTextBox(new Rectangle(115, 23, 14, 14), new Rectangle(177, 275, 14, 14));
            hitsTeamMates.TextColor = GAPIcolor.Green;
            hitsTeamMates.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            hitsTeamMates.HasBorder = true;
            hitsTeamMates.BorderColor = GAPIcolor.Green;
            hitsTeamMates.AllowScrolling = false;
            hitsTeamMates.Parent = this;
            hitsTeamMates.MouseDown += new MouseEventHandler(hitsTeamMates_MouseDown);
            hitsTeamMates.MouseMove += new MouseEventHandler(hitsTeamMates_MouseDown);

            hitsEnemies = new GapiTextBox(new Rectangle(130, 23, 14, 14), new Rectangle(192, 275, 14, 14));
            hitsEnemies.TextColor = GAPIcolor.Red;
            hitsEnemies.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            hitsEnemies.HasBorder = true;
            hitsEnemies.BorderColor = GAPIcolor.Red;
            hitsEnemies.AllowScrolling = false;
            hitsEnemies.Parent = this;
            hitsEnemies.MouseDown += new MouseEventHandler(hitsEnemies_MouseDown);
            hitsEnemies.MouseMove += new MouseEventHandler(hitsEnemies_MouseDown);

            bluntDamage = new GapiTextBox(new Rectangle(2, 38, 34, 14), new Rectangle(64, 290, 34, 14));
            bluntDamage.AllowScrolling = false;
            bluntDamage.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            bluntDamage.HasBorder = true;
            // Border colours are looked up by casting the action type to an index.
            // ATTACK_TYPE_COLORS, EFFECT_TYPE_NAMES and the damage arrays all assume the order
            // blunt, sharp, elemental, magic (0 to 3).
            bluntDamage.BorderColor = Constants.ATTACK_TYPE_COLORS[(int)enmActionTypes.blunt];
            bluntDamage.Parent = this;
            bluntDamage.MouseDown += new MouseEventHandler(bluntDamage_MouseDown);
            bluntDamage.MouseMove += new MouseEventHandler(bluntDamage_MouseDown);

            sharpDamage = new GapiTextBox(new Rectangle(38, 38, 34, 14), new Rectangle(100, 290, 34, 14));
            sharpDamage.AllowScrolling = false;
            sharpDamage.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            sharpDamage.HasBorder = true;
            sharpDamage.BorderColor = Constants.ATTACK_TYPE_COLORS[(int)enmActionTypes.sharp];
            sharpDamage.Parent = this;
            sharpDamage.MouseDown += new MouseEventHandler(sharpDamage_MouseDown);
            sharpDamage.MouseMove += new MouseEventHandler(sharpDamage_MouseDown);

            elementalDamage = new GapiTextBox(new Rectangle(74, 38, 34, 14), new Rectangle(136, 290, 34, 14));
            elementalDamage.AllowScrolling = false;
            elementalDamage.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            elementalDamage.HasBorder = true;
            elementalDamage.BorderColor = Constants.ATTACK_TYPE_COLORS[(int)enmActionTypes.elemental];
            elementalDamage.Parent = this;
            elementalDamage.MouseDown += new MouseEventHandler(elementalDamage_MouseDown);
            elementalDamage.MouseMove += new MouseEventHandler(elementalDamage_MouseDown);

            magicDamage = new GapiTextBox(new Rectangle(110, 38, 34, 14), new Rectangle(172, 290, 34, 14));
            magicDamage.AllowScrolling = false;
            magicDamage.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            magicDamage.HasBorder = true;
            magicDamage.BorderColor = Constants.ATTACK_TYPE_COLORS[(int)enmActionTypes.magic];
            magicDamage.Parent = this;
            magicDamage.MouseDown += new MouseEventHandler(magicDamage_MouseDown);
            magicDamage.MouseMove += new MouseEventHandler(magicDamage_MouseDown);

            hpHeal = new GapiTextBox(new Rectangle(2, 53, 30, 14), new Rectangle(64, 305, 30, 14));
            hpHeal.AllowScrolling = false;
            hpHeal.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            hpHeal.Parent = this;
            hpHeal.MouseDown += new MouseEventHandler(hpHeal_MouseDown);
            hpHeal.MouseMove += new MouseEventHandler(hpHeal_MouseDown);

            spHeal = new GapiTextBox(new Rectangle(33, 53, 30, 14), new Rectangle(95, 305, 30, 14));
            spHeal.AllowScrolling = false;
            spHeal.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            spHeal.Parent = this;
            spHeal.MouseDown += new MouseEventHandler(spHeal_MouseDown);
            spHeal.MouseMove += new MouseEventHandler(spHeal_MouseDown);

            teName = new GapiTextBox(new Rectangle(65, 53, 78, 14), new Rectangle(127, 305, 78, 14));
            teName.AllowScrolling = false;
            teName.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            teName.Parent = this;
            teName.MouseDown += new MouseEventHandler(teName_MouseDown);
            teName.MouseMove += new MouseEventHandler(teName_MouseDown);


        }

        public void setInfo(Action action)
        {
            this.action = action;

            projectileBox.Image = action.getProjectile();

            // The name is measured in the big font; if it is wider than actName (102 px), the
            // medium font is used. Both branches assign a font, so a short name after a long one
            // goes back to the big font.
            if (SkinLoader.getFont(enmSkinFont.bigFont).measureString(action.getName()).Width > actName.Width)
            {
                actName.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
            }
            else
            {
                actName.TextFont = SkinLoader.getFont(enmSkinFont.bigFont);
            }
            actName.setText(action.getName());

            hitZoneBox.Image = action.getHitZoneImage();

            // Concatenating with "" turns the number into text.
            attackPoints.setText("" + action.getAttackPoints());

            rangeBox.setText("" + action.getRange());

            // Costs are shown as negatives; an AP cost of 3 displays as "-3".
            apCost.setText("-" + action.getApCost());

            spCost.setText("-" + action.getSpCost());

            if (action.getHitsTeamMates()) hitsTeamMates.setText("X");
            else hitsTeamMates.setText("");

            if (action.getHitsEnemies()) hitsEnemies.setText("X");
            else hitsEnemies.setText("");

            // Both damage arrays need at least four entries, one per damage type. Each box shows
            // "min-max"; for example, mins[1]=2 and maxs[1]=5 make sharpDamage read "2-5".
            ushort[] mins, maxs;
            if (action.hasAttack())
            {
                mins = action.getMinDamages();
                maxs = action.getMaxDamages();

                bluntDamage.setText(mins[0] + "-" + maxs[0]);
                sharpDamage.setText(mins[1] + "-" + maxs[1]);
                elementalDamage.setText(mins[2] + "-" + maxs[2]);
                magicDamage.setText(mins[3] + "-" + maxs[3]);
            }
            else
            {
                // The boxes are cleared so a previous action's numbers do not stay; the damage
                // handlers check hasAttack and show nothing in this case.
                bluntDamage.setText("");
                sharpDamage.setText("");
                elementalDamage.setText("");
                magicDamage.setText("");
            }

            // Healing uses the same "min-max" text, and the box is cleared when the action has
            // none.
            if (action.hasHpHealing()) hpHeal.setText(action.getMinHpHeal() + "-" + action.getMaxHpHeal());
            else hpHeal.setText("");

            if (action.hasSpHealing()) spHeal.setText(action.getMinSpHeal() + "-" + action.getMaxSpHeal());
            else spHeal.setText("");

            // The effect name is measured in the medium font against teName's 78 px width and
            // falls back to the small font if too wide. The border takes the colour of the
            // effect's type.
            if (action.hasTemporaryEffect())
            {
                GAPIFont font = SkinLoader.getFont(enmSkinFont.mediumFont);
                if (font.measureString(action.getTempEffect().Name).Width > teName.Width)
                {
                    teName.TextFont = SkinLoader.getFont(enmSkinFont.smallFont);
                }
                else
                {
                    teName.TextFont = font;
                }

                teName.BorderColor = Constants.ATTACK_TYPE_COLORS[(byte)action.getTempEffectType()];
                teName.HasBorder = true;
                teName.setText(action.getTempEffect().Name);
            }
            else
            {
                // The border is removed explicitly, since an earlier call may have turned it on.
                teName.HasBorder = false;
                teName.setText("");
            }
        }

        /// <summary>
        /// The parent repaints this box's screen area to clear it, and then a gray frame is drawn
        /// on top.
        /// </summary>
        protected override void paintMe()
        {
            daddy.repaint(absoluteBounds);
            GAPIwrap.drawRectangle(GAPIcolor.Gray.Color, absoluteBounds);
        }
        /// <summary>
        /// Passes child repaint requests straight up to the parent.
        /// </summary>
        public void repaint(Rectangle thisArea)
        {
            daddy.repaint(thisArea);
        }
        /// <summary>
        /// Returns false, while TextInputDialog returns true.
        /// </summary>
        public bool isStatic()
        {
            return false;
        }
        /// <summary>
        /// Background pieces come from the parent, with the rectangle passed on unchanged.
        /// </summary>
        public GAPIimage getBackgroundFor(Rectangle rect)
        {
            return daddy.getBackgroundFor(rect);
        }

        void attackPoints_MouseDown(object sender, MouseEventArgs e)
        {
            // Releases capture so this box no longer holds the mouse while the tooltip is shown.
            attackPoints.Capture = false;
            daddy.showToolTip("this action has " + action.getAttackPoints() + " attack points");
        }

        void rangeBox_MouseDown(object sender, MouseEventArgs e)
        {
            rangeBox.Capture = false;
            daddy.showToolTip("this action has a range of " + action.getRange() + " fields");
        }

        /// <summary>
        /// Triggered from either cost box; both are released because either one may have taken the
        /// capture.
        /// </summary>
        void cost_MouseDown(object sender, MouseEventArgs e)
        {
            apCost.Capture = false;
            spCost.Capture = false;
            daddy.showToolTip("performing this action costs " + action.getApCost() + " action-points and " + action.getSpCost() + " special-points");
        }

        void hitsTeamMates_MouseDown(object sender, MouseEventArgs e)
        {
            hitsTeamMates.Capture = false;
            // Both states get a message, so the tooltip explains a blank box as well as an "X".
            if (action.getHitsTeamMates()) daddy.showToolTip("this action affects teammates");
            else daddy.showToolTip("this action does NOT affect teammates");
        }

        void hitsEnemies_MouseDown(object sender, MouseEventArgs e)
        {
            hitsEnemies.Capture = false;
            if (action.getHitsEnemies()) daddy.showToolTip("this action affects enemies");
            else daddy.showToolTip("this action does NOT affect enemies");
        }

        void bluntDamage_MouseDown(object sender, MouseEventArgs e)
        {
            bluntDamage.Capture = false;
            // The tooltip reuses the box's displayed text, so it matches what setInfo wrote; "2-5"
            // gives "this action causes 2-5 hp of ... damage", with the type name in upper case.
            if (action.hasAttack()) daddy.showToolTip("this action causes " + bluntDamage.getText() + " hp of " + Constants.EFFECT_TYPE_NAMES[0].ToUpper() + " damage");
        }

        void sharpDamage_MouseDown(object sender, MouseEventArgs e)
        {
            sharpDamage.Capture = false;
            if (action.hasAttack()) daddy.showToolTip("this action causes " + sharpDamage.getText() + " hp of " + Constants.EFFECT_TYPE_NAMES[1].ToUpper() + " damage");
        }

        void elementalDamage_MouseDown(object sender, MouseEventArgs e)
        {
            elementalDamage.Capture = false;
            if (action.hasAttack()) daddy.showToolTip("this action causes " + elementalDamage.getText() + " hp of " + Constants.EFFECT_TYPE_NAMES[2].ToUpper() + " damage");
        }

        void magicDamage_MouseDown(object sender, MouseEventArgs e)
        {
            magicDamage.Capture = false;
            if (action.hasAttack()) daddy.showToolTip("this action causes " + magicDamage.getText() + " hp of " + Constants.EFFECT_TYPE_NAMES[3].ToUpper() + " damage");
        }

        void hpHeal_MouseDown(object sender, MouseEventArgs e)
        {
            hpHeal.Capture = false;
            // Shows nothing when the action does not heal hp, which matches the blank box.
            if (action.hasHpHealing()) daddy.showToolTip("this action heals " + hpHeal.getText() + " health-points");
        }

        void spHeal_MouseDown(object sender, MouseEventArgs e)
        {
            spHeal.Capture = false;
            // Same as hpHeal_MouseDown, but for special points.
            if (action.hasSpHealing()) daddy.showToolTip("this action heals " + spHeal.getText() + " special-points");
        }

        void teName_MouseDown(object sender, MouseEventArgs e)
        {
            teName.Capture = false;
            // The effect type is matched against the four known types to insert its upper-cased
            // name; a type outside these four leaves the name out. The effect's description
            // follows on a new line.
            if (action.hasTemporaryEffect())
            {
                string line = "this action causes a ";
                if (action.getTempEffectType() == enmActionTypes.blunt) line += Constants.EFFECT_TYPE_NAMES[0].ToUpper();
                else if (action.getTempEffectType() == enmActionTypes.sharp) line += Constants.EFFECT_TYPE_NAMES[1].ToUpper();
                else if (action.getTempEffectType() == enmActionTypes.elemental) line += Constants.EFFECT_TYPE_NAMES[2].ToUpper();
                else if (action.getTempEffectType() == enmActionTypes.magic) line += Constants.EFFECT_TYPE_NAMES[3].ToUpper();
                line += " temporary effect:\n";
                line += action.getTempEffect().Description;

                daddy.showToolTip(line);
            }
        }

    }
}
