/*
 * Stores player bullets in an ArrayList, in the order added, and exposes them by index, count and
 * enumeration.
 */
using System.Collections;
namespace Demo {
	/// <summary>
	/// A collection of bullets
	/// </summary>
	public class Bullets : System.Collections.IEnumerable
	{
		private ArrayList bulletList = new ArrayList();
		
		public Bullet this[int index] {
			get { return bulletList[index] as Bullet; }
			set { bulletList[index] = value; }
		}
		public void Add(Bullet b) {
			bulletList.Add(b);
		}
		public void Remove(Bullet b) {
			// Removes only the first matching entry; an absent bullet is ignored.
			bulletList.Remove(b);
		}
		public void Clear() {
			bulletList.Clear();
		}

		public int Count {
			get {
				return bulletList.Count;
			}
		}
		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Adding or removing during enumeration invalidates this enumerator, which then
			// throws.
			return bulletList.GetEnumerator();
		}

		#endregion
	}
}
