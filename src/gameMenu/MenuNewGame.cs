/*
 * Lists the campaigns found on disk, shows the description of the one the player picks, and starts
 * it. The constructor builds the controls and starts a background thread running updateFileList,
 * so the list fills after the screen is shown. The scan adds each accepted campaign to
 * foundCampaigns, campDescriptions and campaignsBox in the same step, which keeps the three
 * index-aligned. Selecting a list entry looks up both lists by its index. goOnButton_Click loads
 * the selected campaign and moves on to its briefing.
 */
namespace PoRoBa.gameMenu
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Collections;
	using global::PoRoBa.gapiControls;
	using System.Threading;
	using System.Drawing;

	public class MenuNewGame : BackgroundPanel
	{
		#region members
		protected GapiTextBox labChooseCampaign;
		protected PictureButton backButton;
		protected PictureButton goOnButton;
		protected GapiListBox campaignsBox;
		protected GapiTextBox campaignDescriptor;
		protected ScrollTextBox creditsBox;
		/// <summary>
		/// Full paths of accepted .cam files. Entry i matches campDescriptions[i] and list entry i
		/// of campaignsBox, because updateFileList always adds to all three together.
		/// </summary>
		protected ArrayList foundCampaigns;
		protected ArrayList campDescriptions;
		#endregion
		
		#region constructors
		public MenuNewGame(PoRoBa parent)
		{	
			this.image = (GAPIimage) RessourceManager.getRessource("Image:menuBackground");
			this.poroba = parent;
			this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			
			this.labChooseCampaign = new GapiTextBox(new Rectangle(40,0,160,16));
			this.labChooseCampaign.Parent = this;
			this.labChooseCampaign.setText("Choose a campaign");
			this.labChooseCampaign.TextBlendFunction = BlendFunctions.solid;
			this.labChooseCampaign.TextColor = GAPIcolor.Black;
			this.labChooseCampaign.BackColor = GAPIcolor.White;
			this.labChooseCampaign.BackBlendFunction = BlendFunctions.blend;
			this.labChooseCampaign.UseBackColor = true;
		
			
			//ZurückButton
			this.backButton = 
				new PictureButton((GAPIimage) RessourceManager.getRessource("Image:arrowLeft"),
			                  (GAPIimage) RessourceManager.getRessource("Image:arrowLeft_pressed"),
			                  new Rectangle(0, 280, 35, 35),this);
			this.backButton.setText("");
			
			this.backButton.setDescription("On second thought: NO");
			this.backButton.Click += new EventHandler(this.backButton_Click);
			
			
			//// NEXT BUTTON 
			this.goOnButton = 
				new PictureButton((GAPIimage) RessourceManager.getRessource("Image:arrowRight"),
				                  (GAPIimage) RessourceManager.getRessource("Image:arrowRight_pressed"),
				                  new Rectangle(205, 280, 35, 35),this);
			this.goOnButton.setText("");

			
			this.goOnButton.setDescription("OK, start this campaign!");
			this.goOnButton.Click += new EventHandler(this.goOnButton_Click);
			// Disabled until a campaign has been selected; campaignsBox_IndexChanged enables it,
			// so goOnButton_Click normally runs with a valid list index.
			this.goOnButton.Enabled = false;
			
			
			campaignsBox = new GapiListBox(new Rectangle(15, 20, 210, 145));
			campaignsBox.Parent = this;
			campaignsBox.IndexChanged += new IndexChangedHandler(campaignsBox_IndexChanged);
			
			campaignDescriptor = new GapiTextBox(new Rectangle(15, 170, 210, 100));
			campaignDescriptor.Parent = this;
			campaignDescriptor.setText("Select a campaign to see a description of the campaign in this box!");

			// The descriptor ...
			this.descriptor = new GapiTextBox(new Rectangle(40, 280, 160, 35));
			this.descriptor.Parent = this;
			this.descriptor.setText("select a campaign to proceed!");
			
			
			
			

			foundCampaigns = new ArrayList();
			campDescriptions = new ArrayList();
			
			// The scan runs on a separate thread, so the constructor returns before any campaign
			// is listed.
			new Thread(new ThreadStart(this.updateFileList)).Start();
		}
		#endregion
					
		#region methods 	
		void updateFileList()
		{				
			Thread.Sleep(200);
			
			string p = Loader.getCampaignsDirectory();
			
			if(Directory.Exists(p.TrimEnd('\\')))
			{
				string [] s = Directory.GetFiles(Loader.getCampaignsDirectory(), "*.cam");
				Stream file;
				BinaryReader reader;
				string[] teaser;
				
				for(int amount = 0; amount < s.Length; amount++)
				{
					// Swaps the four-character extension for .dat. For example, ...\alpha.cam
					// becomes ...\alpha.dat, and a .cam without that sibling file is skipped.
					string dataFileName = s[amount].Substring(0, s[amount].Length - 4);
					dataFileName += ".dat";
					if(File.Exists(dataFileName))
					{
						file = File.OpenRead(s[amount]);
						reader = new BinaryReader(file);
						teaser = Loader.getCampaignTeaser(reader);
						reader.Close();
						// A null teaser skips the file. Otherwise element 0 becomes the list entry
						// and element 1 the description.
						if( teaser!= null)
						{
							foundCampaigns.Add(s[amount]);
							campDescriptions.Add(teaser[1]);
							campaignsBox.addItem(teaser[0]);
							campaignsBox.invokePaintToScreen();
						}
					}
				}
			}
			
			// When nothing was accepted, the message is set through BeginInvoke on
			// campaignDescriptor, not directly from this worker thread.
			if(! (campDescriptions.Count > 0))
			{
				SimpleDelegate handleDelegate = new SimpleDelegate(this.setNoCampaignsText);
				campaignDescriptor.BeginInvoke(handleDelegate);
			}
		}
		
		private void setNoCampaignsText()
		{
			campaignDescriptor.setText("Sorry, there were no campaigns for your Version of PoRoBa found!" + 
			                           "\n\n" +
			                           "If you are sure, that you have installed campaigns on this machine check the source of the campaign, " +
			                           "if it is the same version as this copy of the game (you have version " + Constants.VERSION_NUMBER + "). " +
			                           "Good luck!");
			
			campaignDescriptor.invokePaintToScreen();
		}
		
		#region event handlers
		private void backButton_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
			
			this.poroba.setCurrentMenu(new MenuMain(this.poroba));
		}
		
		private void campaignsBox_IndexChanged()
		{
			// getIndex picks the description stored at the same index as the selected list entry.
			campaignDescriptor.setText((string) campDescriptions[campaignsBox.getIndex()]);
			campaignDescriptor.paintToScreen();
			
			if(!goOnButton.Enabled)
			{
				goOnButton.Enabled =true;
				goOnButton.paintToScreen();
			}
			
			descriptor.setText("Click there to get to the briefing =>");
			descriptor.paintToScreen();
		}
		
		private void goOnButton_Click(object sender, EventArgs e)
		{
			this.poroba.showLoadingIcon();
			
			
			// Same .cam-to-.dat swap as in updateFileList. DataExtractor is pointed at the .dat
			// before the campaign is read from the .cam.
			string fileName = (string) foundCampaigns[campaignsBox.getIndex()];
			fileName = fileName.Substring(0, fileName.Length-4);
			fileName += ".dat";			
			
			DataExtractor.setNewByPath(fileName);
			
			BinaryReader reader = 
				new BinaryReader(File.OpenRead((string) foundCampaigns[campaignsBox.getIndex()]));
			
			// The reader is not closed here: after loadCampaign has read from it, it is passed on
			// to the new MenuHeroSelect below. FileName becomes the bare name, e.g. alpha for
			// ...\alpha.cam, and the same campaign object is registered with Saver.
			this.poroba.setCampaign(Loader.loadCampaign(reader));
			this.poroba.getCampaign().FileName = Path.GetFileNameWithoutExtension((string) foundCampaigns[campaignsBox.getIndex()]);
			
			Saver.CampaignToSave = this.poroba.getCampaign();
						
			this.poroba.setCurrentMenu(new MenuBriefing(this.poroba, this.poroba.getCampaign().getBriefing(),this,new MenuHeroSelect(this.poroba, reader),false));			
		}
		
		private delegate void SimpleDelegate();
		#endregion
				
		#endregion
		
	}
}
