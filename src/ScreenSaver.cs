/*
 * Runs a full-screen form that shows a logo and repeatedly breaks it apart with a randomly
 * configured particle effect, drawn through GAPIwrap from a worker thread. The constructor sets up
 * the form and GAPI, then starts saveScreen, while the UI thread only handles taps. The living
 * flag connects the two threads: a tap clears it, and the worker then leaves its loops and closes
 * the form.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace PoRoBa
{
    public class ScreenSaver
        : Form
    {
        private BlendFunction blendXOR;
        private bool living;
        private Thread screenSaverThread;

        public ScreenSaver()
        {
            InitializeComponent();
            Visible = true;

            living = true;

            // A tap only clears the flag. The worker thread sees it at its next check and then
            // has the form closed.
            this.Click += new EventHandler(PoRoBa_Click);

            GAPIwrap.initGapi();
            GAPIwrap.fastFadeToBlack();

            blendXOR = BlendFunctions.XOR;

            screenSaverThread = new Thread(new ThreadStart(saveScreen));
            screenSaverThread.Start();
        }

        private void saveScreen()
        {
            // Each round redraws the logo, builds a new Particulator at the logo's centered
            // position and plays up to 30 frames.
            while (living)
            {

                GAPIimage logoImage = (GAPIimage) RessourceManager.getRessource("Image:logoDummy");
                GAPIwrap.clearBlack();
                GAPIwrap.drawPicCentered(logoImage);
                GAPIwrap.drawingDone();

                // Random.Next excludes its upper bound, so wind ranges from -5 to 4 and the effect
                // type from 0 to 2.
                FPint windBlowing = (FPint)Constants.randomizer.Next(-5, 5);

                Particulator part = new Particulator(
                    logoImage, (Constants.SCREEN_PIXEL_H - logoImage.Width) / 2, (Constants.SCREEN_PIXEL_V - logoImage.Height) / 2,
                    (ParticleEffectType)(Constants.randomizer.Next(0, 3)), windBlowing);

                part.BlackensOut = true;
                // An integer from -30 to 29 divided by 10 in fixed point gives -3.0 to 2.9; for
                // example, 17 gives about 1.7.
                part.Gravity = (FPint)(Constants.randomizer.Next(-30, 30)) / (FPint)10;
                part.Wind = (FPint)(Constants.randomizer.Next(-30, 30)) / (FPint)10;

                // One round in four accelerates backwards, from -1.0 to -0.6; otherwise the range
                // is 0.5 to 1.9.
                if (Constants.randomizer.Next(0, 4) == 0)
                {
                    part.HorizontalAcceleration = ((FPint)Constants.randomizer.Next(-10, -5)) / (FPint)10;
                }
                else
                {
                    part.HorizontalAcceleration = ((FPint)Constants.randomizer.Next(5, 20)) / (FPint)10;
                }

                if (Constants.randomizer.Next(0, 4) == 0)
                {
                    part.VerticalAcceleration = ((FPint)Constants.randomizer.Next(-10, -5)) / (FPint)10;
                }
                else
                {
                    part.VerticalAcceleration = ((FPint)Constants.randomizer.Next(5, 20)) / (FPint)10;
                }
                GAPIwrap.drawingDone();

                bool blckIn = Constants.randomizer.Next(0, 2) == 1;

                // living is checked every frame, so a tap ends the round within one frame.
                for (byte i = 0; i < 30; i++)
                {
                    if (!living)
                    {
                        break;
                    }

                    part.update();
                    GAPIwrap.drawParticulator(part);
                    GAPIwrap.drawingDone();

                    // In about half the rounds the screen is cleared after each frame, so only the
                    // current particles remain.
                    if (blckIn) GAPIwrap.clearBlack();
                }

                GAPIwrap.drawingDone();
            }

            // The worker thread hands the close to the UI thread.
            this.BeginInvoke(new MethodInvoker(this.Close));
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        public static void Main()
        {
            System.Windows.Forms.Application.Run(new ScreenSaver());
        }

        /// <summary>
        /// Empty, so the form paints nothing over the GAPIwrap output.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void InitializeComponent()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.Red;
            this.ClientSize = new Size(Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.WindowState = FormWindowState.Maximized;
        }

        private void PoRoBa_Click(object sender, EventArgs e)
        {
            living = false;
        }
    }
}
