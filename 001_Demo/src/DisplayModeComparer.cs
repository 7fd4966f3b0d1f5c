using System.Collections;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo {
	/// <summary>
	/// Small helper to sort out display modes
	/// </summary>
	internal class DisplayModeComparer : IComparer
	{
		/// <summary>
		/// Orders display modes by format, then width, then height.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare(object x, object y) {
			// Throws InvalidCastException for arguments that are not DisplayMode, and
			// NullReferenceException for null.
			DisplayMode lhs = (DisplayMode)x, rhs = (DisplayMode)y;

			// order by format first
			if(lhs.Format != rhs.Format) {
				// Ascending order is A1R5G5B5, X1R5G5B5, R5G6B5, A8R8G8B8, X8R8G8B8. Any pair
				// involving an unlisted format falls through to the size comparison.
				switch(lhs.Format) {
					case Format.X8R8G8B8:
						switch(rhs.Format) {
							case Format.A8R8G8B8:
							case Format.R5G6B5:
							case Format.X1R5G5B5:
							case Format.A1R5G5B5:
								// X8R8G8B8 comes after every other listed format
								return(1);
						}
						break;
					case Format.A8R8G8B8:
						switch(rhs.Format) {
							case Format.X8R8G8B8:
								return(-1);
							case Format.R5G6B5:
							case Format.X1R5G5B5:
							case Format.A1R5G5B5:
								return(1);
						}
						break;
					case Format.R5G6B5:
						switch(rhs.Format) {
							case Format.A8R8G8B8:
							case Format.X8R8G8B8: 
								return(-1);
							case Format.X1R5G5B5:
							case Format.A1R5G5B5:
								return(1);
						}
						break;
					case Format.X1R5G5B5:
						switch(rhs.Format) {
							case Format.A8R8G8B8:
							case Format.X8R8G8B8:
							case Format.R5G6B5:
								return(-1);
							case Format.A1R5G5B5:
								return(1);
						}
						break;
					case Format.A1R5G5B5:
						switch(rhs.Format) {
							case Format.A8R8G8B8:
							case Format.X8R8G8B8:
							case Format.R5G6B5:
							case Format.X1R5G5B5:
								return(-1);
						}
						break;
				}
			}
			// by width...
			if(lhs.Width < rhs.Width)
				return(-1);
			// Within one format, e.g. 800x600 sorts before 1024x768.
			if(lhs.Width > rhs.Width)
				return(1);
			// by height...
			if(lhs.Height < rhs.Height)
				return(-1);
			if(lhs.Height > rhs.Height)
				return(1);
			// must be the same... 
			return(0);
		}
	}
}
