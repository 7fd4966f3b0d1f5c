namespace Demo {
	/// <summary>
	/// What DeviceList keeps of one graphics adapter.
	/// </summary>
	internal class GraphicsInfo {
	}
}
