/*
 * Holds AI ships in an ArrayList, in the order added, with index, count and enumeration access.
 */
using System.Collections;

namespace Demo {
	/// <summary>
	/// A collection of AI ships
	/// </summary>
	public class AIShips : System.Collections.IEnumerable
	{
		private ArrayList aiList = new ArrayList();
		
		public AI this[int index] {
			get { return aiList[index] as AI; }
			set { aiList[index] = value; }
		}
		public void Add(AI b) {
			aiList.Add(b);
		}
		public void Remove(AI b) {
			// Removes the first matching ship and ignores one that is absent.
			aiList.Remove(b);
		}
		public void Clear() {
			aiList.Clear();
		}

		public int Count {
			get {
				return aiList.Count;
			}
		}
		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Changing the list while enumerating it makes this enumerator throw.
			return aiList.GetEnumerator();
		}

		#endregion
	}
}
