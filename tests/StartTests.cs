using System.Windows.Forms;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The program's own start, as PoRoBa.Main runs it, on the device stand-in.
	/// </summary>
	[Collection("Display")]
	public class StartTests
	{
		[Fact]
		public void StartReachesTheMainMenu()
		{
			PoRoBa game = new PoRoBa();
			try
			{
				Application.DoEvents();
				Assert.IsType<gameMenu.MenuMain>(Assert.Single(game.Controls));
				Assert.NotNull(RessourceManager.getRessource("Font:default_9"));
				Assert.NotNull(RessourceManager.getRessource("Image:textInput"));
			}
			finally
			{
				game.endGame();
			}
		}
	}
}
