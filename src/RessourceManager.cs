namespace PoRoBa
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	using System.Drawing;

	/// <summary>
	/// manages all usable ressources, use loadRessources() for initial loading of the complete resource-set of the game and getRessource(string name) to retrieve a loaded resource
	/// </summary>
	public class RessourceManager
	{
		/// <summary>tells what kind of loading-operation has to be done for a ressource to load</summary>
		public enum LoadingType : byte
		{
			/// <summary>the ressource is an uncompressed image of png-instance</summary>
			raw = 0,
			/// <summary>the ressource is a compressed image of png-instance</summary>
			compressed = 1,
			/// <summary>the ressource is a font-file - here at the moment just the proprietary one</summary>
			font = 2
		}

		/// <summary>shorthand for any ressource to load</summary>
		public class LoadObject
		{
			/// <summary>some descriptive name for single-ressource-loading, used as the name to retrieve the ressource</summary>
			public string ressourceTitle;
			/// <summary>the path of the ressource</summary>
			public string ressourcePath;
			/// <summary>indicates what kind of ressource it is, see LoadingType for details</summary>
			public LoadingType loadingType;

			/// <summary>creator</summary>
			/// <param name="resTitle">ressourceDescription</param>
			/// <param name="resPath">ressourcePath</param>
			/// <param name="loadingType">type of resource, tells where from it is to load</param>
			public LoadObject(string resTitle, string resPath, LoadingType loadingType)
			{
				this.ressourceTitle = resTitle;
				this.ressourcePath = resPath;
				this.loadingType = loadingType;
			}
		}

		/// <summary>
		/// This list is parallel to ressources: the name at index i retrieves the object at index
		/// i.
		/// </summary>
		static ArrayList ressourceNames = new ArrayList();
		static ArrayList ressources = new ArrayList();
		/// <summary>
		/// getRessource returns null until loadRessources has finished once.
		/// </summary>
		static bool loaded = false;

		/// <summary>builds the initial data structure for all used ressources</summary>
		/// <param name="toLoads">the ressources to load from the assembly</param>
		/// <param name="receiver">receives the loading progress, may be null</param>
		/// <returns>true, if the complete data structure is fine to proceed with the internal references</returns>
		public static bool loadRessources(LoadObject[] toLoads, IProgressReceiver receiver)
		{
			Assembly ass = Assembly.GetExecutingAssembly();
			// Loading replaces the whole set, including anything added earlier through
			// storeRessource.
			ressourceNames.Clear();
			ressources.Clear();
			for(int i = 0; i < toLoads.Length; i++)
			{
				if(receiver != null)
				{
					// Dividing by Length + 1 keeps the loop below 1 and leaves room for the
					// cleanup step. With 4 items the reports are 0, 0.25, 0.5 and 0.75, then 0.8
					// for cleanup and 1 at the end.
					receiver.receiveStatusReport((float)i / (float)(toLoads.Length + 1), "Loading " + toLoads[i].loadingType.ToString() + ": " + toLoads[i].ressourceTitle + " ...");
				}
				// The name is added before the load is attempted.
				ressourceNames.Add(toLoads[i].ressourceTitle);
				try
				{
					switch(toLoads[i].loadingType)
					{
						case LoadingType.raw:
							// Raw images are read by GAPIimage from a binary stream. The
							// compressed kind is decoded as a Bitmap first.
							ressources.Add(new GAPIimage(new BinaryReader(ass.GetManifestResourceStream(toLoads[i].ressourcePath))));
							break;
						case LoadingType.compressed:
							ressources.Add(new GAPIimage(new Bitmap[] {new Bitmap(ass.GetManifestResourceStream(toLoads[i].ressourcePath))}));
							break;
						case LoadingType.font:
							ressources.Add(new GAPIFont(ass.GetManifestResourceStream(toLoads[i].ressourcePath)));
							break;
					}
				}
				catch
				{
					// A failure is only reported to the player, and loading goes on with the next
					// entry. The name keeps an empty place, so later names still find their objects.
					ressources.Add(null);
					MessageBox.Show("Couldn't find specified ressource: " + toLoads[i].ressourcePath, "CRITICAL ERROR");
				}
			}
			if(receiver != null)
			{
				receiver.receiveStatusReport((float)toLoads.Length / (float)(toLoads.Length + 1), "Cleaning the memory...");
			}
			// This frees the garbage left over from decoding before the game continues.
			GC.Collect();
			if(receiver != null)
			{
				receiver.receiveStatusReport(1, "Finished.");
			}
			loaded = true;
			// The result is always true, even when some entries failed.
			return true;
		}

		/// <summary>returns a ressource for a given name</summary>
		/// <param name="name">the name the ressource was loaded or stored with</param>
		/// <returns>the ressource, if one with this name exists and the ressources are loaded, null, else</returns>
		public static object getRessource(string name)
		{
			if(!loaded)
				return null;
			object ret = null;
			// The lookup is a linear scan. With duplicate names the earliest entry wins, so a
			// later storeRessource under an existing name is never returned. A null name throws
			// NullReferenceException.
			for(int i = 0; i < ressourceNames.Count; i++)
			{
				if(name.Equals((string)ressourceNames[i]))
				{
					ret = ressources[i];
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// stores a ressource manually in the ressource manager
		/// </summary>
		/// <param name="name">the name to retrieve the ressource with</param>
		/// <param name="ressource">the ressource to store</param>
		public static void storeRessource(string name, object ressource)
		{
			// The entry is appended without any check for duplicates or for whether loading has
			// happened.
			ressourceNames.Add(name);
			ressources.Add(ressource);
		}
	}
}
