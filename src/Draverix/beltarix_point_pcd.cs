namespace Draverix
{
	/// <summary>
	/// One point as the players and the converter use it, whatever file it came from. A binary PCD
	/// record of it is the 40 bytes Utils.Convert_PCD_to_ByteArray writes.
	/// </summary>
	public struct beltarix_point_pcd
	{
		public float x;
		public float y;
		public float z;
		public float radius;
		/// <summary>
		/// The PCD field "reflectance".
		/// </summary>
		public ushort refl;
		public ushort intensity;
		/// <summary>
		/// The one reflectance or intensity value of a bag point, written as the PCD field
		/// "intensity" when a bag is converted.
		/// </summary>
		public ushort refl_intensity;
		public byte channel;
		public byte roi;
		public byte facet;
		public byte is_2nd_return;
		public byte multi_return;
		public byte confid_level;
		public byte flag;
		public byte elongation;
		public byte type;
		/// <summary>
		/// The PCD field "timestamp", in seconds.
		/// </summary>
		public double ts_us_start;
		/// <summary>
		/// The PCD field "scanline".
		/// </summary>
		public ushort scan_id;
		public ushort scan_idx;
		public ushort ring_id;
		public uint frame_id;
	}
}
