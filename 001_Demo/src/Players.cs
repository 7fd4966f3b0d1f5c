/*
 * A thin wrapper over an ArrayList: Add keeps duplicates, Remove drops the first match and ignores
 * a missing player, and enumeration yields plain objects that foreach casts to Player.
 */
using System.Collections;

namespace Demo {
	/// <summary>
	/// A collection of players
	/// </summary>
	public class Players : System.Collections.IEnumerable
	{
		private ArrayList playerList = new ArrayList();

		public void Add(Player p) {
			playerList.Add(p);
		}

		public void Remove(Player p) {
			playerList.Remove(p);
		}
		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return playerList.GetEnumerator();
		}

		#endregion
	}
}
