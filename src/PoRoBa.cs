/*
 * Main window and start-up sequence of the program. The constructor opens GAPI and shows the logo,
 * optionally with a random particle intro. It then loads the loading-screen images and the font
 * from embedded resources and fades into the loading screen. Next it loads the resource table
 * through RessourceManager, which reports progress back through receiveStatusReport. Finally it
 * starts the animator and input and shows the main menu. All drawing goes through GAPIwrap, so the
 * form's own paint overrides are empty. setCurrentMenu swaps the visible menu panel, and endGame
 * tears everything down in order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;
using PoRoBa.gameMenu;
using PoRoBa.gapiControls;
namespace PoRoBa
{
	public class PoRoBa : System.Windows.Forms.Form, IAnimatable, IProgressReceiver
	{  
		/// <summary>
		/// The panel now shown; setCurrentMenu replaces it and endGame removes it.
		/// </summary>
		BackgroundPanel currentMenu = null;    
		Campaign currentCampaign;
		private GAPIimage loadingPic;
		private GAPIimage loadingBar;
		private GAPIimage loadingBarProg;
		private GAPIimage loadingIcon;
		private GAPIFont gFont;
		private BlendFunction blendXOR;

		/// <summary>
		/// These keys appear both in the table below and in later getRessource lookups, such as
		/// loadingIcon.
		/// </summary>
		const string loadIcon = "Image:loadIcon";	

		const string buttonBig         = "Image:bigButton";
		const string buttonBigPressed  = "Image:bigButton_pressed";

		const string arrowR         = "Image:arrowRight";
		const string arrowRPressed  = "Image:arrowRight_pressed";

		const string arrowL         = "Image:arrowLeft";
		const string arrowLPressed  = "Image:arrowLeft_pressed";

		const string arrowD         = "Image:arrowDown";
		const string arrowDPressed  = "Image:arrowDown_pressed";

		const string scrollUp           = "Image:scrollUp";
		const string scrollUpPressed    = "Image:scrollUp_pressed";

		const string scrollDown         = "Image:scrollDown";
		const string scrollDownPressed  = "Image:scrollDown_pressed";

		const string vSlider           = "Image:verticalSlider";
		const string vSliderPressed    = "Image:verticalSlider_pressed";

		const string sqCross         = "Image:squareCross";
		const string sqCrossPressed  = "Image:squareCross_pressed";

		const string textInput  = "Image:textInput";

		/// <summary>
		/// Passed to RessourceManager.loadRessources; each key is what getRessource later uses to
		/// fetch the loaded object.
		/// </summary>
		RessourceManager.LoadObject[] ressources = new RessourceManager.LoadObject[] 
		{
			//erster Parameter: Ressourcenname
			//zweiter: Ressourcenquelle
			//dritter: Ressourcentyp
			new RessourceManager.LoadObject("Image:menuBackground" , "PoRoBa.ressources.testPic.565"   , RessourceManager.LoadingType.raw       ),
			new RessourceManager.LoadObject("Image:dialogBackground" , "PoRoBa.ressources.dialog_back.565"   , RessourceManager.LoadingType.raw       ),
			new RessourceManager.LoadObject(loadIcon              , "PoRoBa.ressources.loadIcon.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(buttonBig             , "PoRoBa.ressources.bigButton.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(buttonBigPressed      , "PoRoBa.ressources.bigButton_x.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(arrowR                , "PoRoBa.ressources.arrowR.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(arrowRPressed         , "PoRoBa.ressources.arrowR_x.gif" , RessourceManager.LoadingType.compressed  ),   
			new RessourceManager.LoadObject(arrowL                , "PoRoBa.ressources.arrowL.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(arrowLPressed         , "PoRoBa.ressources.arrowL_x.gif" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject(arrowD                , "PoRoBa.ressources.arrowD.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(arrowDPressed         , "PoRoBa.ressources.arrowD_x.gif" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject(scrollUp              , "PoRoBa.ressources.scrollUp.GIF" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(scrollUpPressed       , "PoRoBa.ressources.scrollUp_x.GIF" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject(scrollDown            , "PoRoBa.ressources.scrollDown.GIF" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(scrollDownPressed     , "PoRoBa.ressources.scrollDown_x.GIF" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject(vSlider               , "PoRoBa.ressources.v_slider.GIF" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(vSliderPressed        , "PoRoBa.ressources.v_slider_x.GIF" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject(sqCross               , "PoRoBa.ressources.square_cross.gif" , RessourceManager.LoadingType.compressed  ),  
			new RessourceManager.LoadObject(sqCrossPressed        , "PoRoBa.ressources.square_cross_x.gif" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject(textInput             , "PoRoBa.ressources.textInput.png" , RessourceManager.LoadingType.compressed  ),
			new RessourceManager.LoadObject("Font:default_9"      , "PoRoBa.ressources.defaultFont9.pft", RessourceManager.LoadingType.font)
		};

		/// <summary>
		/// receiveStatusReport draws with loadingPic, loadingBar, loadingBarProg and gFont, so all
		/// four are loaded before loadRessources is called with this as the progress receiver.
		/// </summary>
		public PoRoBa()
		{

			InitializeComponent();
			Loader.loadConstants();
			this.Visible = true;

			MouseDown += new System.Windows.Forms.MouseEventHandler(this.PoRoBa_MouseDown);
			MouseUp += new System.Windows.Forms.MouseEventHandler(this.PoRoBa_MouseUp);
			Click += new System.EventHandler(PoRoBa_Click); 

			Assembly myAssembly = Assembly.GetExecutingAssembly();
         BinaryReader br = new BinaryReader(
            myAssembly.GetManifestResourceStream("PoRoBa.ressources.logoDummy.565"));
         GAPIimage logoImage = new GAPIimage(br);
         br.Close();
         GAPIwrap.initGapi();
         GAPIwrap.fastFadeToBlack(); 
         // The logo is converted to the local 5-5-5 pixel format before it is drawn or used for
         // particles.
         if(Constants.LOCAL_CODING_IS_555)
         {
            logoImage.convertTo555();
         }
         // Taken before loading, so the loading time counts toward the logo's display time.
         int currentExecutionTime = Environment.TickCount;
         Particulator particulator = null;
         if(Constants.SHOW_INTRO)
         {
            GAPIwrap.drawPicCentered(logoImage);
            GAPIwrap.drawingDone(new Rectangle(
               (Constants.SCREEN_PIXEL_H-logoImage.Width)/2, 
               (Constants.SCREEN_PIXEL_V-logoImage.Height)/2, 
               logoImage.Width, 
               logoImage.Height));
            // Random effect type from 0 to 2 (Next's upper bound is exclusive) and a random
            // integer from -5 to 4 as last argument.
            particulator = new Particulator(
               logoImage,      
               0,
               85,
               (ParticleEffectType)Constants.randomizer.Next(0, 3),
               (FPint)Constants.randomizer.Next(-5, 5));
            // Even chance of fading out to black or to white.
            if(Constants.randomizer.Next(0, 2)==0)
               particulator.BlackensOut = true;
            else
               particulator.WhitensOut = true;  
            // Gravity and wind are each a random integer from -30 to 29 divided by 10.
            particulator.Gravity = 
               (FPint)Constants.randomizer.Next(-30, 30)/(FPint)10;
            particulator.Wind = 
               (FPint)Constants.randomizer.Next(-30, 30)/(FPint)10;
            // One chance in four of an acceleration from -10 to -6 divided by 10; otherwise 5 to
            // 19 divided by 10. The vertical value below follows the same rule.
            if(Constants.randomizer.Next(0, 4)==0)
            {
               particulator.HorizontalAcceleration = 
                  (FPint)Constants.randomizer.Next(-10, -5)/(FPint)10;
            }
            else
            {
               particulator.HorizontalAcceleration = 
                  (FPint)Constants.randomizer.Next(5, 20)/(FPint)10;
            }
            if(Constants.randomizer.Next(0, 4)==0)
            {
               particulator.VerticalAcceleration = 
                  (FPint)Constants.randomizer.Next(-10, -5)/(FPint)10;
            }
            else
            {
               particulator.VerticalAcceleration = 
                  (FPint)Constants.randomizer.Next(5, 20)/(FPint)10;
            }
         }
         br = new BinaryReader(
            myAssembly.GetManifestResourceStream("PoRoBa.ressources.loadingBack.565"));
         loadingPic = new GAPIimage(br);
         br.Close();
         br = new BinaryReader(
            myAssembly.GetManifestResourceStream("PoRoBa.ressources.loadbar.565"));
         loadingBar = new GAPIimage(br);
         br.Close();
         br = new BinaryReader(
            myAssembly.GetManifestResourceStream("PoRoBa.ressources.loadbarProg.565"));
         loadingBarProg = new GAPIimage(br);
         br.Close();
         if(Constants.SHOW_INTRO)
         {
            currentExecutionTime = Environment.TickCount-currentExecutionTime;
            // Tops the logo time up: with LOGO_SHOW_TIME 2000 and 600 ms of loading, it sleeps
            // 1400 ms; if loading took longer, Max gives 0.
            Thread.Sleep(Math.Max(Constants.LOGO_SHOW_TIME-currentExecutionTime, 0));
            bool clearEachFrame = 
               Constants.randomizer.Next(0, 2)==1;
            // Thirty particle frames; on a random half of runs the screen is cleared after each
            // frame so no trails remain.
            for(byte i = 0; i < 30; i++)
            {
               particulator.update();
               GAPIwrap.drawParticulator(particulator);
               GAPIwrap.drawingDone();      
               if(clearEachFrame)
                  GAPIwrap.clearBlack();
            } 
            GAPIwrap.clearBlack(); 
            GAPIwrap.drawingDone();
         }
         // This font, not the "Font:default_9" table entry, is the one used for the loading text
         // and stored as "Font:default".
         gFont = new GAPIFont(
            myAssembly.GetManifestResourceStream("PoRoBa.ressources.myFont9.pft"));
         blendXOR = BlendFunctions.XOR;
         GAPIwrap.crossFade(loadingPic.Image, true);
         RessourceManager.loadRessources(ressources, this); 
         RessourceManager.storeRessource("Image:loadingScreen", loadingPic);
         RessourceManager.storeRessource("Image:loadingBar", loadingBar);
         RessourceManager.storeRessource("Image:loadingBarProg", loadingBarProg);
         RessourceManager.storeRessource("Image:logoDummy", logoImage);
         RessourceManager.storeRessource("Font:default", gFont);
         // Valid only after loadRessources, because loadIcon is loaded from the table.
         loadingIcon = (GAPIimage)RessourceManager.getRessource(loadIcon);
         Animator.startAnimator(); 
         GXInput.init(); 
         Animator.animateMe(this, 2, false);
         Application.DoEvents(); 
         setCurrentMenu(new gameMenu.MenuMain(this)); 
      }

		/// <summary>
		/// Animation callback: with MENU_SHOCKS on, each call has a one-in-30 chance to trigger
		/// shockPsych.
		/// </summary>
		public void update()
		{
			if(Constants.MENU_SHOCKS && Constants.randomizer.Next(0, 30)==1)
				GAPIwrap.shockPsych();
		}
		/// <summary>
		/// The new menu is added and shown before the old one is removed, so a menu is always
		/// present during the swap.
		/// </summary>
		public void setCurrentMenu(BackgroundPanel nuMenu)
		{   
			if(nuMenu!=null) nuMenu.Visible = true;
			Controls.Add(nuMenu);       
			if(currentMenu!=null)
			{
				// Hidden first: Mono still paints a removed control that is left visible.
				currentMenu.Visible = false;
				Controls.Remove(currentMenu);   
			}                             
			currentMenu = nuMenu;        
		}
		/// <summary>
		/// Redraws only the band from row 130 to 209. percentageComplete is a fraction of the
		/// screen width: 0.5 on a 240-pixel screen fills 120 pixels of the bar. The rest is
		/// darkened with a black mask and the progress marker sits at that x.
		/// </summary>
		public void receiveStatusReport(float percentageComplete, string currentTask)
		{
			GAPIwrap.drawPic(loadingPic, 0, 0, false, new Rectangle(0, 130, Constants.SCREEN_PIXEL_H, 80));
			ushort progressWidth = 
				(ushort)(percentageComplete*Constants.SCREEN_PIXEL_H);
			GAPIwrap.drawPic(loadingBar, 0, 135, true, new Rectangle(0, 135, 
				progressWidth, 
				40));
			GAPIwrap.drawMask(GAPIcolor.Black.Color, loadingBar, 0, 135, BlendFunctions.darker, new Rectangle(progressWidth, 135, Constants.SCREEN_PIXEL_H-progressWidth, 40));
			GAPIwrap.drawPic(loadingBarProg, progressWidth, (ushort)133, true);  
			// The task text is wrapped to 200 pixels, the same width passed to the draws below.
			string taskText = gFont.restructText(currentTask, 200, false);
			// The text is drawn at fixed row 167.
			ushort x = (ushort)(Constants.SCREEN_PIXEL_H-gFont.measureString(taskText).Width>>1);
			// White copies one pixel left and right, then black on top, give the text a light
			// outline.
			GAPIwrap.drawString(taskText, 
				gFont,
				GAPIcolor.White.Color, 
				BlendFunctions.solid, (ushort)(x-1), (ushort)167, 200, 100);   
			GAPIwrap.drawString(taskText, 
				gFont,
				GAPIcolor.White.Color, 
				BlendFunctions.solid, (ushort)(x+1), (ushort)167, 200, 100);   
			GAPIwrap.drawString(taskText, 
				gFont,
				GAPIcolor.Black.Color, 
				BlendFunctions.solid, x, (ushort)167, 200, 100); 
			GAPIwrap.drawingDone(new Rectangle(0, 130, Constants.SCREEN_PIXEL_H, 80));
		}
		public static void Main () 
		{
			Application.Run(new PoRoBa());
		}
		/// <summary>
		/// The animations are stopped and the animator ended before closeGapi, so no animation
		/// callback such as update draws after GAPI is closed.
		/// </summary>
		public void endGame()
		{  
			Animator.stopMyAnimation(this, 0);
			Animator.stopAllAnimations();
			Animator.endAnimator();
			if(currentMenu!=null)
			{
				Controls.Remove(currentMenu);
			}      
			GAPIwrap.closeGapi();
			Application.Exit();
		}
		public void setCampaign(Campaign nuCampaign)
		{
			currentCampaign = nuCampaign;
		}
		/// <summary>
		/// Blends the loading icon at (100, 140) and flushes just a 40 by 40 region there.
		/// </summary>
		public void showLoadingIcon()
		{
			GAPIwrap.drawPic(
				loadingIcon, 
				(ushort)100, 
				(ushort)140,      
				true,
				BlendFunctions.blend);          
			GAPIwrap.drawingDone(new Rectangle(100, 140, 40, 40));
		}
		public Campaign getCampaign()
		{
			return currentCampaign;
		}
		/// <summary>
		/// Empty so WinForms paints nothing (not even the red BackColor) over what GAPIwrap draws.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{  
		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		/// <summary>
		/// Not calling base.OnKeyDown means KeyDown event handlers on this form are not raised.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
		}
		/// <summary>
		/// Borderless, maximized window at the origin, sized to the screen constants, without
		/// control, minimize or maximize boxes.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			BackColor = System.Drawing.Color.Red;
			ClientSize = new System.Drawing.Size(Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			ControlBox = false;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			Location = new System.Drawing.Point(0, 0);
			// Without it, the desktop's default placement overrides Location.
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PoRoBa";
			WindowState = System.Windows.Forms.FormWindowState.Maximized;
			ResumeLayout(false);

		}

		private void PoRoBa_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void PoRoBa_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void PoRoBa_Click(object sender, System.EventArgs e)
		{
		}
	}
}
