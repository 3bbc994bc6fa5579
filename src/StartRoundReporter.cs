namespace PoRoBa
{
	/// <summary>
	/// This class is just a container to store various pieces of information that result from
	/// the start round.
	/// </summary>
	public class StartRoundReporter
	{
		public Charakter roundStarter;
		public int regeneratedHP;
		public int regeneratedSP;
		public System.Collections.ArrayList temporaryEffexReporter;

		public StartRoundReporter ()
		{
			temporaryEffexReporter = new System.Collections.ArrayList ();
		}
	}
}
