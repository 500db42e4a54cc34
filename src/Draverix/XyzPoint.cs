namespace Draverix
{
	/// <summary>
	/// One xyz point of a Cframe, as LocalDataPlayer.Getcframe fills it from a BeltarixXyzPoint.
	/// </summary>
	public struct XyzPoint
	{
		public float x; // meter
		public float y; // meter
		public float z; // meter
		/// <summary>
		/// Start time of the packet the point came in, in microseconds.
		/// </summary>
		public double ts_10us_start;
		public uint scan_id;
		public uint scan_idx;
		public uint in_roi;
		public uint facet;
		public byte multi_return;
		public uint refl;
		public uint type;
		public uint elongation;
		public uint channel;
	}
}
