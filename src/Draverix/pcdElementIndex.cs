namespace Draverix
{
	/// <summary>
	/// Where each known field sits in a PCD (or CSV) point: its column, counted from 0 after the
	/// FIELDS keyword, and its byte offset in a binary record. Both are -1 when the field is absent,
	/// so a new instance has no fields.
	/// </summary>
	public class pcdElementIndex
	{
		public int xIndex = -1;
		public int yIndex = -1;
		public int zIndex = -1;
		/// <summary>
		/// The field "reflectance".
		/// </summary>
		public int refl_Index = -1;
		public int intensity_Index = -1;
		public int channelIndex = -1;
		public int roiIndex = -1;
		public int facetIndex = -1;
		public int is_2nd_returnIndex = -1;
		public int multi_returnIndex = -1;
		public int confid_levelIndex = -1;
		public int flagIndex = -1;
		public int elongationIndex = -1;
		public int timestampIndex = -1;
		/// <summary>
		/// The field "scanline", read into scan_id.
		/// </summary>
		public int scanlineIndex = -1;
		public int scan_idxIndex = -1;
		public int frame_idIndex = -1;

		public int xOffset = -1;
		public int yOffset = -1;
		public int zOffset = -1;
		public int refl_Offset = -1;
		public int intensity_Offset = -1;
		public int channelOffset = -1;
		public int roiOffset = -1;
		public int facetOffset = -1;
		public int is_2nd_returnOffset = -1;
		public int multi_returnOffset = -1;
		public int confid_levelOffset = -1;
		public int flagOffset = -1;
		public int elongationOffset = -1;
		public int timestampOffset = -1;
		public int scanlineOffset = -1;
		public int scan_idxOffset = -1;
		public int frame_idOffset = -1;
	}
}
