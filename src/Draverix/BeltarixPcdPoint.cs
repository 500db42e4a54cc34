namespace Draverix
{
	/// <summary>
	/// One decoded record of the newer 30-byte beltarix point layout, before LocalDataPlayer copies
	/// it into a beltarix_point. Never marshalled, so no fixed layout.
	/// </summary>
	public struct BeltarixPcdPoint
	{
		public float x; // meter
		public float y; // meter
		public float z; // meter
		public float radius; // meter
		public ushort ts_10us; // from the packet start, in 10 us units
		public ushort scan_id;
		public byte in_roi;
		public byte facet;
		public byte multi_return;
		public ushort scan_idx;
		public byte type;
		public ushort refl;
		public ushort intensity;
		public byte elongation;
		public byte is_2nd_return;
		public byte channel;
		public ushort ring_id;
	}
}
