namespace PoRoBa
{
	using System;
	using System.Collections;

	/// <summary>
	/// Summary of one savegame. It also serves as an IComparer that orders summaries by save time.
	/// </summary>
	public class SaveTeaser : IComparer
	{
		/// <summary>the player can give each savegameselection a name, but if he dies, this name shall be the same, so the player can only store one dead game state</summary>
		public string fileName;
		/// <summary>axact tick-time, when game was saved last</summary>
		public long dateTicks;
		/// <summary>time in ms how long the game has been runned</summary>
		public int playTime;
		/// <summary>the campaign he plays</summary>
		public string campaignName;
		/// <summary>the filename of the campaign he plays (because of eventually existend campaigns with same name)</summary>
		public string campaignFileName;
		/// <summary>the name of the protagonist</summary>
		public string heroName;
		/// <summary>the number of the active map</summary>
		public byte mapNumber;

		public SaveTeaser()
		{
		}

		/// <summary>returns various informations about the savegame</summary>
		/// <returns>returns an array containing: a prepared string for date, the playtime as hh:mm:ss, the campaign name, the campaign file name, the hero name and the number of the active map (starting at 1)</returns>
		public string[] getSummary()
		{
			// playTime is in milliseconds, and 3600000 ms make one hour. Hours are not wrapped, so
			// past 99 hours this gives three digits.
			string hours = "" + (playTime / 3600000);
			if(hours.Length < 2)
				hours = "0" + hours;
			// For example, playTime 3723000 gives hours 1, minutes 2 and seconds 3, shown as
			// "01:02:03".
			string minutes = "" + (playTime / 60000 % 60);
			if(minutes.Length < 2)
				minutes = "0" + minutes;
			string seconds = "" + (playTime / 1000 % 60);
			if(seconds.Length < 2)
				seconds = "0" + seconds;
			// mapNumber is zero-based, so 1 is added for display. Map 0 shows as "1".
			return new string[] {getDateString(), hours + ":" + minutes + ":" + seconds, campaignName, campaignFileName, heroName, (mapNumber + 1) + ""};
		}

		public override string ToString()
		{
			// List controls show a teaser by its file name.
			return fileName;
		}
		/// <summary>parses the tick-time to a readable date</summary>
		/// <returns>the date, when savegame was last saved</returns>
		public string getDateString()
		{
			// dateTicks holds DateTime ticks, so they convert back directly. The output uses the
			// current culture's short formats.
			DateTime cal = new DateTime(dateTicks);
			return (cal.ToShortDateString() + ", " + cal.ToShortTimeString());
		}
		/// <summary>used to compare saveteasers, by date</summary>
		/// <param name="a">first compared saveteaser</param>
		/// <param name="b">SecondCompared saveteaser</param>
		/// <returns>1, if first saveteaser is newer than second, -1, if it is older, 0, if both have the same date</returns>
		public int Compare(object a, object b)
		{
			// The sort is ascending, so sorting with this comparer puts the oldest save first.
			// Arguments that are not SaveTeaser throw InvalidCastException.
			if(((SaveTeaser)a).dateTicks < ((SaveTeaser)b).dateTicks)
				return -1;
			else if(((SaveTeaser)a).dateTicks > ((SaveTeaser)b).dateTicks)
				return 1;
			else
				return 0;
		}
	}
}
