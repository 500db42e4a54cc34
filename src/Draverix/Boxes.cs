using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;
using pb = global::ProtoBuf;

namespace Draverix
{
	/// <summary>
	/// Protobuf-net message for detected object boxes. Field numbers are the wire contract, so
	/// renumbering any ProtoMember breaks compatibility with existing encoded data.
	/// </summary>
	[ProtoContract()]
	public class Boxes : pb::IExtensible
	{
		/// <summary>
		/// Holds fields not declared here so they survive a decode and re-encode round trip through
		/// GetExtensionObject.
		/// </summary>
		private pb::IExtension __pbn__extensionData;
		[global::ProtoBuf.ProtoMember(1, Name = @"header")]
		public global::apollo.common.Header Header { get; set; }

		/// <summary>
		/// Read-only list so protobuf-net appends decoded repeated "box" entries into it. Callers
		/// add and clear items but never replace the list.
		/// </summary>
		private readonly global::System.Collections.Generic.List<Draverix.Box> _box = new global::System.Collections.Generic.List<Draverix.Box>();
		/// <summary>
		/// Tag 3 sits between header (1) and timestamp (2..) in number order. Only the tag matters
		/// on the wire, not declaration order.
		/// </summary>
		[global::ProtoBuf.ProtoMember(3, Name = @"box")]
		public global::System.Collections.Generic.List<Draverix.Box> Boxs
		{
			get { return _box; }
		}

		/// <summary>
		/// Repeated field with tag 8. Like Boxs, it is never null and starts empty.
		/// </summary>
		private readonly global::System.Collections.Generic.List<ConsumerTime> _node_cts = new global::System.Collections.Generic.List<ConsumerTime>();
		[global::ProtoBuf.ProtoMember(8, Name = @"node_ct")]
		public global::System.Collections.Generic.List<ConsumerTime> NodeCts
		{
			get { return _node_cts; }
		}

		/// <summary>
		/// Nullable backing field tells "never set" apart from an explicit 0. The getter still
		/// reports 0 in both cases, so use ShouldSerializeTimestamp to tell them apart.
		/// </summary>
		private ulong? __pbn__Timestamp;
		[global::ProtoBuf.ProtoMember(2, Name = @"timestamp")]
		public ulong Timestamp
		{
			get { return __pbn__Timestamp ?? default(ulong); }
			set { __pbn__Timestamp = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:Timestamp" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:Timestamp" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
		/// <summary>Resets the value of the <see cref="P:Timestamp" /> property to its default value.</summary>
		public void ResetTimestamp() => __pbn__Timestamp = null;

		/// <summary>
		/// A null backing value means unset. The getter returns "" instead of null, and only a
		/// value actually assigned, even "", makes ShouldSerializeFrameId true.
		/// </summary>
		private string __pbn__FrameId;
		/// <summary>
		/// DefaultValue("") matches what the getter returns when unset.
		/// </summary>
		[DefaultValue("")]
		[global::ProtoBuf.ProtoMember(4, Name = @"frame_id")]
		public string FrameId
		{
			get { return __pbn__FrameId ?? ""; }
			set { __pbn__FrameId = value; }
		}
		/// <summary>
		/// protobuf-net calls this by naming convention, so an unset FrameId is left out of the
		/// output.
		/// </summary>
		public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
		public void ResetFrameId() => __pbn__FrameId = null;

		/// <summary>
		/// Same unset-versus-zero pattern as Timestamp. An unassigned SourceId reads as 0 and is
		/// not written.
		/// </summary>
		private ulong? __pbn__SourceId;
		[global::ProtoBuf.ProtoMember(5, Name = @"source_id")]
		public ulong SourceId
		{
			get { return __pbn__SourceId ?? default(ulong); }
			set { __pbn__SourceId = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:SourceId" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:SourceId" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
		/// <summary>Resets the value of the <see cref="P:SourceId" /> property to its default value.</summary>
		public void ResetSourceId() => __pbn__SourceId = null;

		private ulong? __pbn__Idx;
		[global::ProtoBuf.ProtoMember(6, Name = @"idx")]
		public ulong Idx
		{
			get { return __pbn__Idx ?? default(ulong); }
			set { __pbn__Idx = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:Idx" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:Idx" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeIdx() => __pbn__Idx != null;
		/// <summary>Resets the value of the <see cref="P:Idx" /> property to its default value.</summary>
		public void ResetIdx() => __pbn__Idx = null;

		/// <summary>
		/// Unset reads as 0, so 0 here does not prove the frame had no points. Check
		/// ShouldSerializeFramePointNum.
		/// </summary>
		private ulong? __pbn__FramePointNum;
		[global::ProtoBuf.ProtoMember(7, Name = @"frame_point_num")]
		public ulong FramePointNum
		{
			get { return __pbn__FramePointNum ?? default(ulong); }
			set { __pbn__FramePointNum = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:FramePointNum" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:FramePointNum" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeFramePointNum() => __pbn__FramePointNum != null;
		/// <summary>Resets the value of the <see cref="P:FramePointNum" /> property to its default value.</summary>
		public void ResetFramePointNum() => __pbn__FramePointNum = null;

		private ulong? __pbn__TimestampMs;
		[global::ProtoBuf.ProtoMember(9, Name = @"timestamp_ms")]
		public ulong TimestampMs
		{
			get { return __pbn__TimestampMs ?? default(ulong); }
			set { __pbn__TimestampMs = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:TimestampMs" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:TimestampMs" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeTimestampMs() => __pbn__TimestampMs != null;
		/// <summary>Resets the value of the <see cref="P:TimestampMs" /> property to its default value.</summary>
		public void ResetTimestampMs() => __pbn__TimestampMs = null;

		private uint? __pbn__JunctionMode;
		[global::ProtoBuf.ProtoMember(10, Name = @"junction_mode")]
		public uint JunctionMode
		{
			get { return __pbn__JunctionMode ?? default(uint); }
			set { __pbn__JunctionMode = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:JunctionMode" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:JunctionMode" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeJunctionMode() => __pbn__JunctionMode != null;
		/// <summary>Resets the value of the <see cref="P:JunctionMode" /> property to its default value.</summary>
		public void ResetJunctionMode() => __pbn__JunctionMode = null;

		/// <summary>
		/// Double with the same presence tracking. DefaultValue(0) matches the getter's fallback
		/// for an unset value.
		/// </summary>
		private double? __pbn__YawTransfer;
		[DefaultValue(0)]
		[global::ProtoBuf.ProtoMember(11, Name = @"yaw_transfer")]
		public double YawTransfer
		{
			get { return __pbn__YawTransfer ?? default(double); }
			set { __pbn__YawTransfer = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:YawTransfer" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:YawTransfer" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializeYawTransfer() => __pbn__YawTransfer != null;
		/// <summary>Resets the value of the <see cref="P:YawTransfer" /> property to its default value.</summary>
		public void ResetYawTransfer() => __pbn__YawTransfer = null;

		private double? __pbn__PitchTransfer;
		[DefaultValue(0)]
		[global::ProtoBuf.ProtoMember(12, Name = @"pitch_transfer")]
		public double PitchTransfer
		{
			get { return __pbn__PitchTransfer ?? default(double); }
			set { __pbn__PitchTransfer = value; }
		}
		/// <summary>Gets a value indicating whether the value of the current <see cref="P:PitchTransfer" /> property has been assigned a value.</summary>
		/// <returns>true if the value of the <see cref="P:PitchTransfer" /> property has been assigned a value; otherwise, false.</returns>
		public bool ShouldSerializePitchTransfer() => __pbn__PitchTransfer != null;
		/// <summary>Resets the value of the <see cref="P:PitchTransfer" /> property to its default value.</summary>
		public void ResetPitchTransfer() => __pbn__PitchTransfer = null;

		/// <summary>
		/// Explicit IExtensible implementation that creates the extension store lazily only when
		/// createIfMissing is true.
		/// </summary>
		global::ProtoBuf.IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		  => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
	}
}
