namespace Draverix
{
	/// <summary>
	/// One xyz point of a beltarix_cframe, as the packet readers fill it from BeltarixXyzPoint and
	/// the players copy it into beltarix_point_pcd. Never marshalled, so no fixed layout.
	/// </summary>
	public struct beltarix_point
	{
		public float x; // meter
		public float y; // meter
		public float z; // meter
		public float radius; // meter
		/// <summary>
		/// Time from the frame start in 100 us units.
		/// </summary>
		public uint ts_100us;
		/// <summary>
		/// Absolute time of the point in seconds.
		/// </summary>
		public double ts_us_start;
		public uint scan_id;
		public uint scan_idx;
		/// <summary>
		/// The channel number, with bit 3 set when in_roi is 3.
		/// </summary>
		public uint flags;
		public byte channel;
		public byte facet;
		public byte multi_return;
		public byte is_2nd_return;
		public byte elongation;
		public byte in_roi;
		public uint refl; // reflectance, set in reflectance mode
		public uint intensity; // intensity, set otherwise
	}
}
