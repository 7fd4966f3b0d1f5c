/*
 * Keeps AI bullets in an ArrayList, in the order added, and exposes them by index, count and
 * enumeration.
 */
using System.Collections;
namespace Demo {
    /// <summary>
    /// A collection of bullets
    /// </summary>
    public class AIBullets : System.Collections.IEnumerable
    {
        private ArrayList bulletList = new ArrayList();

        public AIBullet this[int index]
        {
            get { return bulletList[index] as AIBullet; }
            set { bulletList[index] = value; }
        }
        public void Add(AIBullet b)
        {
            bulletList.Add(b);
        }
        public void Remove(AIBullet b)
        {
            // Removes the first matching entry; removing a bullet that is not in the list does
            // nothing.
            bulletList.Remove(b);
        }
        public void Clear()
        {
            bulletList.Clear();
        }

        public int Count
        {
            get
            {
                return bulletList.Count;
            }
        }
        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            // The ArrayList enumerator throws if the list changes during a loop, so Add and Remove
            // must wait until enumeration ends.
            return bulletList.GetEnumerator();
        }

        #endregion
    }
}
