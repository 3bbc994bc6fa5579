using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PoRoBa.gapiControls;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// A briefing's scrolling text, whose steps the animator's thread hands to the form's thread:
	/// at the fastest animation speed the animator does not wait between its passes.
	/// </summary>
	[Collection("Display")]
	public class BriefingTests
	{
		/// <summary>
		/// The value of a field that the object's class or one of its bases declares.
		/// </summary>
		internal static object field(object o, string name)
		{
			for (System.Type t = o.GetType(); ; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null) return f.GetValue(o);
			}
		}

		[Fact]
		public void ScrollingTextQueuesNoStepBeforeItsWindowNorWhileOneWaits()
		{
			bool intro = Constants.SHOW_INTRO;
			Constants.SHOW_INTRO = false;
			PoRoBa poroba = new PoRoBa();
			try
			{
				Assert.True(DataExtractor.setNewByPath(CampaignTests.campaignFile(".dat")));
				using (BinaryReader reader = new BinaryReader(File.OpenRead(CampaignTests.campaignFile(".cam"))))
					poroba.setCampaign(Loader.loadCampaign(reader));
				gameMenu.MenuBriefing menu = new gameMenu.MenuBriefing(poroba, poroba.getCampaign().getBriefing(), null, null, true);
				RichTextScrollBox box = (RichTextScrollBox)field(menu, "briefingBox");
				// the steps are driven here rather than by the animator
				Animator.stopAllAnimations();

				box.update();
				poroba.setCurrentMenu(menu);
				Application.DoEvents();
				Assert.Equal((ushort)4, field(box, "waitCycles"));

				for (int i = 0; i < 10; i++)
					box.update();
				Application.DoEvents();
				Application.DoEvents();
				Assert.Equal((ushort)3, field(box, "waitCycles"));
			}
			finally
			{
				poroba.endGame();
				Constants.SHOW_INTRO = intro;
			}
		}
	}
}
