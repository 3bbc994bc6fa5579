/*
 * Builds and runs the options screen, where each setting lives directly in static fields of
 * Constants. The constructor lays out label rows and controls from top to bottom, shows the
 * current value of each setting, and wires each control's Click to a handler. Checkbox handlers
 * flip a boolean and show X or a blank. Speed and difficulty handlers find the clicked button by
 * reference, store the matching value and show a caption only on the selected button. Handlers
 * repaint just the controls they change, and the back button saves the constants and switches to
 * the panel supplied at construction.
 */
using System;
using PoRoBa;
using PoRoBa.gapiControls;

namespace PoRoBa.gameMenu
{
    public class MenuOptions : BackgroundPanel
    {
        // game options
        private string[] animCaptions = { ">", ">>", ">.>", ">..>", ">.>.>" };
        /// <summary>
        /// Button i reads entry i of both difficulty arrays, so there must be at least as many
        /// entries as difficulty buttons.
        /// </summary>
        private string[] difficultyCaptions = { "easy", "normal", "hard" };
        private string[] difficultyDescriptions = 
            { 
                "Bold choice!", 
                "Challenging, but doable. Have fun!", 
                "A tough guy, hu? We'll see!" 
            };
        
        private GapiTextBox titleBox;

        private GapiTextBox labShowIntro;
        /// <summary>
        /// Checkbox-style box that shows X when the setting is on and a single space when it is
        /// off.
        /// </summary>
        private GapiTextBox showIntro;
        
        private GapiTextBox labMakeTransitions;
        private GapiTextBox makeTransitions;
        
        private GapiTextBox labDifficulty;
        /// <summary>
        /// One button per difficulty level; only the button of the current level shows its caption,
        /// and the others stay empty.
        /// </summary>
        private GapiTextBox[] difficultyButtons;
        
        private GapiTextBox labAutoQuitSave;
        private GapiTextBox autoQuitSave;

        private GapiTextBox labUseFloating;
        private GapiTextBox useFloating;

        private GapiTextBox labShowTeamShadow;
        private GapiTextBox showTeamShadow;

        private GapiTextBox labAnimationsSpeed;
        /// <summary>
        /// Speed rows, each holding one button per selectable speed; as with difficulty, only the
        /// selected button carries a caption.
        /// </summary>
        private GapiTextBox[] animationSpeedButtons;
        private GapiTextBox labMovementSpeed;
        private GapiTextBox[] movementSpeedButtons;
        private GapiTextBox labProjectileSpeed;
        private GapiTextBox[] projectileSpeedButtons;
        
        protected PictureButton backButton;
        /// <summary>
        /// Panel shown again when the back button is pressed, so the screen returns to whichever
        /// menu was handed in.
        /// </summary>
        private BackgroundPanel resumeTo;

        // construction
        public MenuOptions(PoRoBa parent, BackgroundPanel resumeTo)
            : base()
        {
            // Takes the full screen with the menu background; poroba is kept so the back button
            // can switch menus.
            this.image = (GAPIimage)RessourceManager.getRessource("Image:menuBackground");
            this.poroba = parent;
            this.Bounds = new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
            this.resumeTo = resumeTo;

            titleBox = new GapiTextBox(new System.Drawing.Rectangle(30, 0, 180, 20));
            titleBox.switchToDesign(GapiTextBox.Designs.heading);
            titleBox.setText("OPTIONS");

            // Layout metrics: each row sits labelDiff (18) pixels below the previous one and is
            // height (17) pixels tall, so starting at y=28 gives show intro at 28, the difficulty
            // label at 46 and its buttons at 63.
            int labelDiff = 18;
            int height = 17;
            int ypos = 28;
            labShowIntro = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 200, height));
            labShowIntro.setText("  show intro");
            labShowIntro.HasBorder = false;
            labShowIntro.DrawTextCentered = false;

            // Value boxes are 17 by 17 squares at x=210, right of the label, which ends at x=203.
            showIntro = new GapiTextBox(new System.Drawing.Rectangle(210, ypos, height, height));
            showIntro.TextColor = GAPIcolor.Yellow;
            showIntro.HasBorder = true; showIntro.BorderColor = GAPIcolor.Yellow; showIntro.BackColor = GAPIcolor.BlackGray;
            showIntro.Click += new EventHandler(showIntro_Click);
            // Initial text mirrors the stored setting, so the box is correct before any click.
            if (Constants.SHOW_INTRO) showIntro.setText("X"); else showIntro.setText(" ");

            ypos += labelDiff;
            labDifficulty = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 180, height));
            labDifficulty.setText("  difficulty");
            labDifficulty.HasBorder = false;
            labDifficulty.DrawTextCentered = false;
            // Button rows advance by labelDiff - 1, so they sit 17 pixels under their label,
            // slightly tighter than the spacing between rows.
            ypos += labelDiff - 1;
            // The count comes from the length of DIFFICULTY_ALLY_LEVEL_DELTAS, so each level with
            // an entry there gets a button.
            difficultyButtons = new GapiTextBox[Constants.DIFFICULTY_ALLY_LEVEL_DELTAS.Length];
            for (int i = 0; i < difficultyButtons.Length; i++)
            {
                // Buttons are 58 wide at a 62-pixel pitch: for three levels x is 30, 92 and 154,
                // with the last ending at 212.
                difficultyButtons[i] = new GapiTextBox(new System.Drawing.Rectangle(30 + i * 62, ypos, 58, height - 1));
                // Only the button whose index equals DIFFICULTY_LEVEL gets text; if the level
                // matches no index, no button is labelled.
                if (Constants.DIFFICULTY_LEVEL == i) difficultyButtons[i].setText(difficultyCaptions[i]);
                difficultyButtons[i].TextColor = GAPIcolor.Yellow;
                difficultyButtons[i].HasBorder = true; difficultyButtons[i].BorderColor = GAPIcolor.Yellow; difficultyButtons[i].BackColor = GAPIcolor.BlackGray;
                difficultyButtons[i].Click += new EventHandler(Difficulty_Click);
            }

            ypos += labelDiff;
            labMakeTransitions = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 200, height));
            labMakeTransitions.setText("  compute transitions");
            labMakeTransitions.HasBorder = false;
            labMakeTransitions.DrawTextCentered = false;
            // Clicking this label only explains the option in the descriptor; it does not toggle
            // the setting.
            labMakeTransitions.Click += new EventHandler(labMakeTransitions_Click);

            makeTransitions = new GapiTextBox(new System.Drawing.Rectangle(210, ypos, height, height));
            makeTransitions.TextColor = GAPIcolor.Yellow;
            makeTransitions.HasBorder = true; makeTransitions.BorderColor = GAPIcolor.Yellow; makeTransitions.BackColor = GAPIcolor.BlackGray;
            makeTransitions.Click += new EventHandler(makeTransitions_Click);
            if (Constants.MAKE_TRANSITIONS) makeTransitions.setText("X"); else makeTransitions.setText(" ");


            ypos += labelDiff;
            labAutoQuitSave = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 200, height));
            labAutoQuitSave.setText("  autosave when quitting");
            labAutoQuitSave.HasBorder = false;
            labAutoQuitSave.DrawTextCentered = false;
            labAutoQuitSave.Click += new EventHandler(labAutoQuitSave_Click);

            autoQuitSave = new GapiTextBox(new System.Drawing.Rectangle(210, ypos, height, height));
            autoQuitSave.TextColor = GAPIcolor.Yellow;
            autoQuitSave.HasBorder = true; autoQuitSave.BorderColor = GAPIcolor.Yellow; autoQuitSave.BackColor = GAPIcolor.BlackGray;
            autoQuitSave.Click += new EventHandler(autoQuitSave_Click);
            if (Constants.AUTO_QUIT_SAVE) autoQuitSave.setText("X"); else autoQuitSave.setText(" ");


            ypos += labelDiff;
            labUseFloating = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 200, height));
            labUseFloating.setText("  use floating");
            labUseFloating.HasBorder = false;
            labUseFloating.DrawTextCentered = false;

            useFloating = new GapiTextBox(new System.Drawing.Rectangle(210, ypos, height, height));
            useFloating.TextColor = GAPIcolor.Yellow;
            useFloating.HasBorder = true; useFloating.BorderColor = GAPIcolor.Yellow; useFloating.BackColor = GAPIcolor.BlackGray;
            useFloating.Click += new EventHandler(useFloating_Click);
            if (Constants.FLOAT_PAN) useFloating.setText("X"); else useFloating.setText(" ");

            ypos += labelDiff;
            labShowTeamShadow = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 200, height));
            labShowTeamShadow.setText("  show team-shadow");
            labShowTeamShadow.HasBorder = false;
            labShowTeamShadow.DrawTextCentered = false;

            showTeamShadow = new GapiTextBox(new System.Drawing.Rectangle(210, ypos, height, height));
            showTeamShadow.TextColor = GAPIcolor.Yellow;
            showTeamShadow.HasBorder = true; showTeamShadow.BorderColor = GAPIcolor.Yellow; showTeamShadow.BackColor = GAPIcolor.BlackGray;
            showTeamShadow.Click += new EventHandler(showTeamShadow_Click);
            if (Constants.DRAW_TEAM_SHADOW) showTeamShadow.setText("X"); else showTeamShadow.setText(" ");

            ypos += labelDiff;
            labAnimationsSpeed = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 180, height));
            labAnimationsSpeed.setText("  animation speed");
            labAnimationsSpeed.HasBorder = false;
            labAnimationsSpeed.DrawTextCentered = false;
            ypos += labelDiff - 1;
            // Sized from ANIMATOR_SLEEPS, with one button per sleep value; captions come from
            // animCaptions, so this table must not have more than five entries.
            animationSpeedButtons = new GapiTextBox[Constants.ANIMATOR_SLEEPS.Length];
            for (int i = 0; i < animationSpeedButtons.Length; i++)
            {
                // Speed buttons are 35 wide at a 36-pixel pitch: five buttons start at x 30, 66,
                // 102, 138 and 174, with the last ending at 209, just left of the value-box
                // column.
                animationSpeedButtons[i] = new GapiTextBox(new System.Drawing.Rectangle(30 + i * 36, ypos, 35, height-1));
                // The selection is found by comparing the current sleep with each table entry; a
                // value not in the table leaves every button empty.
                if (Constants.ANIMATOR_SLEEP == Constants.ANIMATOR_SLEEPS[i]) animationSpeedButtons[i].setText(animCaptions[i]);
                animationSpeedButtons[i].TextColor = GAPIcolor.Yellow;
                animationSpeedButtons[i].HasBorder = true; animationSpeedButtons[i].BorderColor = GAPIcolor.Yellow; animationSpeedButtons[i].BackColor = GAPIcolor.BlackGray;
                animationSpeedButtons[i].Click += new EventHandler(Animation_Click);
            }

            ypos += labelDiff;
            labMovementSpeed = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 180, height));
            labMovementSpeed.setText("  movement speed");
            labMovementSpeed.HasBorder = false;
            labMovementSpeed.DrawTextCentered = false;
            ypos += labelDiff - 1;
            // Unlike the other speed rows, the count comes from animCaptions, so MOVEMENT_SPEEDS
            // needs at least five entries to be indexed here and in Movement_Click.
            movementSpeedButtons = new GapiTextBox[animCaptions.Length];
            for (int i = 0; i < movementSpeedButtons.Length; i++)
            {
                movementSpeedButtons[i] = new GapiTextBox(new System.Drawing.Rectangle(30 + i * 36, ypos, 35, height-1));
                if (Constants.MOVEMENT_SPEED == Constants.MOVEMENT_SPEEDS[i]) movementSpeedButtons[i].setText(animCaptions[i]);
                movementSpeedButtons[i].TextColor = GAPIcolor.Yellow;
                movementSpeedButtons[i].HasBorder = true; movementSpeedButtons[i].BorderColor = GAPIcolor.Yellow; movementSpeedButtons[i].BackColor = GAPIcolor.BlackGray;
                movementSpeedButtons[i].Click += new EventHandler(Movement_Click);

            }

            ypos += labelDiff;
            labProjectileSpeed = new GapiTextBox(new System.Drawing.Rectangle(3, ypos, 180, height));
            labProjectileSpeed.setText("  projectile speed");
            labProjectileSpeed.HasBorder = false;
            labProjectileSpeed.DrawTextCentered = false;
            ypos += labelDiff - 1;
            // PROJECTLE_SPEEDS sets the button count here, and again at most five buttons can be
            // captioned.
            projectileSpeedButtons = new GapiTextBox[Constants.PROJECTLE_SPEEDS.Length];
            for (int i = 0; i < projectileSpeedButtons.Length; i++)
            {
                projectileSpeedButtons[i] = new GapiTextBox(new System.Drawing.Rectangle(30 + i * 36, ypos, 35, height-1));
                if (Constants.PROJECTILE_SPEED == Constants.PROJECTLE_SPEEDS[i]) projectileSpeedButtons[i].setText(animCaptions[i]);
                projectileSpeedButtons[i].TextColor = GAPIcolor.Yellow;
                projectileSpeedButtons[i].HasBorder = true; projectileSpeedButtons[i].BorderColor = GAPIcolor.Yellow; projectileSpeedButtons[i].BackColor = GAPIcolor.BlackGray;
                projectileSpeedButtons[i].Click += new EventHandler(Projectile_Click);

            }


            // Back arrow in the bottom-left corner at y=280, below the last speed row at y=240,
            // with this panel passed as its parent.
            backButton = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:arrowLeft"),
                (GAPIimage)RessourceManager.getRessource("Image:arrowLeft_pressed"), new System.Drawing.Rectangle(0, 280, 35, 35), this);
            backButton.setText("");
            backButton.setDescription("OK, everything is messed up now!");
            backButton.Click += new EventHandler(backButton_Click);

            // descriptor, inherited from the base panel, is the help line beside the back button;
            // label and difficulty clicks write their explanations into it.
            this.descriptor = new GapiTextBox(new System.Drawing.Rectangle(40, 280, 160, 35));
            descriptor.Parent = this;
            descriptor.setText("Have fun fiddling around!");

            // A new control must also be added here, next to its row, or it is created but never
            // becomes part of the panel.
            this.Controls.Add(titleBox);
            this.Controls.Add(labShowIntro);
            this.Controls.Add(labMakeTransitions);
            this.Controls.Add(makeTransitions);
            this.Controls.Add(showIntro);
            this.Controls.Add(labDifficulty);
            for (int i = 0; i < difficultyButtons.Length; i++)
                this.Controls.Add(difficultyButtons[i]);
            this.Controls.Add(labAutoQuitSave);
            this.Controls.Add(autoQuitSave);
            this.Controls.Add(labUseFloating);
            this.Controls.Add(useFloating);
            this.Controls.Add(labShowTeamShadow);
            this.Controls.Add(showTeamShadow);
            this.Controls.Add(labAnimationsSpeed);
            for (int i = 0; i < animationSpeedButtons.Length; i++)
                this.Controls.Add(animationSpeedButtons[i]);
            this.Controls.Add(labMovementSpeed);
            for (int i = 0; i < movementSpeedButtons.Length; i++)
                this.Controls.Add(movementSpeedButtons[i]);
            this.Controls.Add(labProjectileSpeed);
            for (int i = 0; i < projectileSpeedButtons.Length; i++)
                this.Controls.Add(projectileSpeedButtons[i]);
            this.Controls.Add(backButton);
            this.Controls.Add(descriptor);
        }

        /// <summary>
        /// Shows help text for the autosave option; paintToScreen is called on the descriptor alone
        /// after setText, the same pattern each handler here uses for the controls it changes.
        /// </summary>
        private void labAutoQuitSave_Click(object sender, EventArgs e)
        {
            descriptor.setText("Automatically save when you quit the game or win a map");
            descriptor.paintToScreen();
        }

        /// <summary>
        /// Flips MAKE_TRANSITIONS at once; the change lives in the static field until
        /// backButton_Click calls Saver.saveConstants, and the box text is rewritten from the new
        /// value.
        /// </summary>
        private void makeTransitions_Click(object sender, EventArgs e)
        {
            Constants.MAKE_TRANSITIONS = !Constants.MAKE_TRANSITIONS;
            if (Constants.MAKE_TRANSITIONS) makeTransitions.setText("X"); else makeTransitions.setText(" ");
            makeTransitions.paintToScreen();
        }

        private void labMakeTransitions_Click(object sender, EventArgs e)
        {
            descriptor.setText("Makes the map look better, but may not work everywhere");
            descriptor.paintToScreen();
        }

        /// <summary>
        /// Identifies the clicked button by reference: clicking the second button sets
        /// DIFFICULTY_LEVEL to 1, labels it normal and shows its description, while the others are
        /// cleared. Every button is repainted, and a sender not in the array clears them all
        /// without changing the level.
        /// </summary>
        private void Difficulty_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < difficultyButtons.Length; i++)
            {
                if (difficultyButtons[i] == sender)
                {
                    Constants.DIFFICULTY_LEVEL = (byte)i;
                    difficultyButtons[i].setText(difficultyCaptions[i]);
                    descriptor.setText(difficultyDescriptions[i]);
                    descriptor.paintToScreen();
                }
                else
                {
                    difficultyButtons[i].setText("");
                }
                difficultyButtons[i].paintToScreen();
            }
        }

        private void autoQuitSave_Click(object sender, EventArgs e)
        {
            Constants.AUTO_QUIT_SAVE = !Constants.AUTO_QUIT_SAVE;
            if (Constants.AUTO_QUIT_SAVE) autoQuitSave.setText("X"); else autoQuitSave.setText(" ");
            autoQuitSave.paintToScreen();

        }

        /// <summary>
        /// Same selection pattern as difficulty: the clicked index picks the sleep from
        /// ANIMATOR_SLEEPS and the caption from animCaptions, so clicking the third button stores
        /// ANIMATOR_SLEEPS[2] and shows &gt;.&gt;.
        /// </summary>
        private void Animation_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < animationSpeedButtons.Length; i++)
            {
                if (animationSpeedButtons[i] == sender)
                {
                    Constants.ANIMATOR_SLEEP = Constants.ANIMATOR_SLEEPS[i];
                    animationSpeedButtons[i].setText(animCaptions[i]);
                    
                }
                else
                {
                    animationSpeedButtons[i].setText("");
                }
                animationSpeedButtons[i].paintToScreen();
            }
        }

        /// <summary>
        /// Stores PROJECTLE_SPEEDS[i] for the clicked button i and relabels the row so only that
        /// button shows its caption.
        /// </summary>
        private void Projectile_Click(object sender, EventArgs e)
        {

            for (int i = 0; i < projectileSpeedButtons.Length; i++)
            {
                if (projectileSpeedButtons[i] == sender)
                {
                    Constants.PROJECTILE_SPEED = Constants.PROJECTLE_SPEEDS[i];
                    projectileSpeedButtons[i].setText(animCaptions[i]);
                }
                else
                {
                    projectileSpeedButtons[i].setText("");
                }
                projectileSpeedButtons[i].paintToScreen();
            }

        }

        /// <summary>
        /// Stores MOVEMENT_SPEEDS[i] for the clicked button i, so clicking the fifth button reads
        /// MOVEMENT_SPEEDS[4]; the other buttons are cleared.
        /// </summary>
        private void Movement_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < movementSpeedButtons.Length; i++)
            {
                if (movementSpeedButtons[i] == sender)
                {
                    Constants.MOVEMENT_SPEED = Constants.MOVEMENT_SPEEDS[i];
                    movementSpeedButtons[i].setText(animCaptions[i]);
                }
                else
                {
                    movementSpeedButtons[i].setText("");
                }
                movementSpeedButtons[i].paintToScreen();
            }
        }

        /// <summary>
        /// Toggles SHOW_INTRO; the box text is set from the new value rather than flipped, so box
        /// and setting cannot drift apart.
        /// </summary>
        private void showIntro_Click(object sender, EventArgs e)
        {
            Constants.SHOW_INTRO = !Constants.SHOW_INTRO;
            if (Constants.SHOW_INTRO) showIntro.setText("X"); else showIntro.setText(" ");
            showIntro.paintToScreen();
        }

        /// <summary>
        /// Toggles FLOAT_PAN, the setting behind the use floating row.
        /// </summary>
        private void useFloating_Click(object sender, EventArgs e)
        {
            Constants.FLOAT_PAN = !Constants.FLOAT_PAN;
            if (Constants.FLOAT_PAN) useFloating.setText("X"); else useFloating.setText(" ");
            useFloating.paintToScreen();
        }

        /// <summary>
        /// Toggles DRAW_TEAM_SHADOW the same way.
        /// </summary>
        private void showTeamShadow_Click(object sender, EventArgs e)
        {
            Constants.DRAW_TEAM_SHADOW = !Constants.DRAW_TEAM_SHADOW;
            if (Constants.DRAW_TEAM_SHADOW) showTeamShadow.setText("X"); else showTeamShadow.setText(" ");
            showTeamShadow.paintToScreen();
        }

        /// <summary>
        /// Saves all constants in one call, so settings changed on this screen are stored only when
        /// leaving through this button, and then returns to resumeTo.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            Saver.saveConstants();
            this.poroba.setCurrentMenu(this.resumeTo);
        }
    }
}
