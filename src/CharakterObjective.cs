using System;

namespace PoRoBa
{
	/// <summary>
	/// An objective that requires one specific character to die.
	/// </summary>
	public class CharakterObjective :Objective
	{
		private Charakter targetCharakter; 
		private Coordinate moriturusPlace;

		#region Properties

		/// <summary>
		/// Gets and sets the moriturus charakter. If moriturus is null or dead the objective returns true when tested,
		/// else false.
		/// Alternatively one can use the constructor where one gives the coordinate of the Moriturus. The moriturus is then
		/// retrieved at the build phase of the map from the map and set as target.
		/// </summary>
		public Charakter Moriturus {
			get {
				return targetCharakter;
			}
			set {
				targetCharakter = value;
			}
		}
		
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor that takes coordinate of the moriturus charakter.
		/// </summary>
		public CharakterObjective (string description, string finishedMessage, Reward reward, Coordinate moriturusStandsHere, bool sufficient, bool hidden)
			:base()
		{
			this.description = description;
			this.finishedMessage = finishedMessage;
			this.moriturusPlace = moriturusStandsHere;
			this.reward = reward;
			this.sufficient = sufficient;
			this.hidden = hidden;
		}

		#endregion

		/// <summary>
		/// Reports true only once, on the call that first sees a missing or dead target; afterwards
		/// it always returns false.
		/// </summary>
		public override bool testIfFinished (Map map, Charakter[] allChars, byte activeTeam, uint worldTime)
		{
			if (! accomplished && targetCharakter == null)
			{
				accomplished = true;
				return true;
			} else if (! accomplished && ! targetCharakter.isLiving ())
			{
				accomplished = true;
				return true;
			} else
				return false;
		}

		/// <summary>
		/// When this is called before the testIfFinished can be called, we can try to perform some
		/// consistency checks on the objective. 
		/// This should be called by all PatternMaps after all Charakters are loaded - an exception should be
		/// thrown when an inconsisency is found (moriturusCoordinate not present on map for instance)
		/// </summary>
		public override void buildUp (Map map)
		{
			// Must run after all characters are placed on the map. If none stands at the
			// coordinate, the objective is marked accomplished at once.
			targetCharakter = map.getCharakterAt (moriturusPlace);
			
			if (targetCharakter == null)
			{
				Console.WriteLine ("That's bad hmmmkay! no moriturus found!");
				accomplished = true;
			}
		}
	}
}
