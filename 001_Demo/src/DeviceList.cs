using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo {
	/// <summary>
	/// Holds the list of adapters and device combinations that are possible/supported
	/// </summary>
	public class DeviceList {
		private const int MinimumWidth = 800;
		private const int MinimumHeight = 600;
      
		public int AdapterIndex {
			get { return indexAdapter; }
		}
        internal GraphicsInfo[] AdapterInfo
        {
            get 
            {
                // Returns the array itself, not a copy, so callers can change its entries.
                return adapters; 
            }
        }

		// adapters available to the system
		private GraphicsInfo[] adapters = null;
        /// <summary>
        /// 0 selects the first adapter.
        /// </summary>
        private int indexAdapter = 0;
	}

}
