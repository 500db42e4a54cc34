/*
 * Holds one set of surface values as a protobuf-net message: a float array Params, a confidence, z
 * bounds, a DetachThreshs array, and mean, variance and standard deviation figures. Each float
 * scalar sits in a nullable field, so an unset value reads 0 and is not written, while an explicit
 * 0 is written. Both arrays stay null until assigned or read from input. Undeclared fields are
 * kept in the extension store.
 */
using ProtoBuf;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class SurfaceParam : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        /// <summary>
        /// Null when absent. Nothing here fixes its length, so readers must check Length before
        /// indexing.
        /// </summary>
        [ProtoMember(1, Name = @"param", DataFormat = DataFormat.FixedSize)]
        public float[] Params { get; set; }
        [ProtoMember(2, IsRequired = false, Name = @"confidence", DataFormat = DataFormat.FixedSize)]
        public float Confidence
        {
            // No DefaultValue attribute is present, but an unset Confidence still reads 0. Only
            // ShouldSerializeConfidence tells it apart from an explicit 0.
            get { return __pbn__Confidence ?? default; }
            set { __pbn__Confidence = value; }
        }
        public bool ShouldSerializeConfidence() => __pbn__Confidence != null;
        public void ResetConfidence() => __pbn__Confidence = null;
        private float? __pbn__Confidence;
        [ProtoMember(3, IsRequired = false, Name = @"min_z", DataFormat = DataFormat.FixedSize)]
        public float MinZ
        {
            // MinZ and MaxZ are stored independently and nothing orders them. A fresh instance
            // reports both as 0.
            get { return __pbn__MinZ ?? default; }
            set { __pbn__MinZ = value; }
        }
        public bool ShouldSerializeMinZ() => __pbn__MinZ != null;
        public void ResetMinZ() => __pbn__MinZ = null;
        private float? __pbn__MinZ;
        [ProtoMember(4, IsRequired = false, Name = @"max_z", DataFormat = DataFormat.FixedSize)]
        public float MaxZ
        {
            get { return __pbn__MaxZ ?? default; }
            set { __pbn__MaxZ = value; }
        }
        public bool ShouldSerializeMaxZ() => __pbn__MaxZ != null;
        public void ResetMaxZ() => __pbn__MaxZ = null;
        private float? __pbn__MaxZ;
        /// <summary>
        /// Like Params, this is written as fixed-size floats and may be null or of any length.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = @"detach_thresh", DataFormat = DataFormat.FixedSize)]
        public float[] DetachThreshs { get; set; }
        [ProtoMember(6, IsRequired = false, Name = @"mean_y", DataFormat = DataFormat.FixedSize)]
        public float MeanY
        {
            // MeanY and MeanZ are stored as given. Neither is derived from Params or from the
            // other fields.
            get { return __pbn__MeanY ?? default; }
            set { __pbn__MeanY = value; }
        }
        public bool ShouldSerializeMeanY() => __pbn__MeanY != null;
        public void ResetMeanY() => __pbn__MeanY = null;
        private float? __pbn__MeanY;
        [ProtoMember(7, IsRequired = false, Name = @"mean_z", DataFormat = DataFormat.FixedSize)]
        public float MeanZ
        {
            get { return __pbn__MeanZ ?? default; }
            set { __pbn__MeanZ = value; }
        }
        public bool ShouldSerializeMeanZ() => __pbn__MeanZ != null;
        public void ResetMeanZ() => __pbn__MeanZ = null;
        private float? __pbn__MeanZ;
        [ProtoMember(8, IsRequired = false, Name = @"var_y_inv", DataFormat = DataFormat.FixedSize)]
        public float VarYInv
        {
            // Stored exactly as set, and not computed from any other field. VarYInv and VarZInv
            // therefore read 0 unless the writer fills them.
            get { return __pbn__VarYInv ?? default; }
            set { __pbn__VarYInv = value; }
        }
        public bool ShouldSerializeVarYInv() => __pbn__VarYInv != null;
        public void ResetVarYInv() => __pbn__VarYInv = null;
        private float? __pbn__VarYInv;
        [ProtoMember(9, IsRequired = false, Name = @"var_z_inv", DataFormat = DataFormat.FixedSize)]
        public float VarZInv
        {
            get { return __pbn__VarZInv ?? default; }
            set { __pbn__VarZInv = value; }
        }
        public bool ShouldSerializeVarZInv() => __pbn__VarZInv != null;
        public void ResetVarZInv() => __pbn__VarZInv = null;
        private float? __pbn__VarZInv;
        [ProtoMember(10, IsRequired = false, Name = @"mean", DataFormat = DataFormat.FixedSize)]
        public float Mean
        {
            // Mean and Std are kept apart from MeanY and MeanZ, and none of the four is computed
            // from another.
            get { return __pbn__Mean ?? default; }
            set { __pbn__Mean = value; }
        }
        public bool ShouldSerializeMean() => __pbn__Mean != null;
        public void ResetMean() => __pbn__Mean = null;
        private float? __pbn__Mean;
        [ProtoMember(11, IsRequired = false, Name = @"std", DataFormat = DataFormat.FixedSize)]
        public float Std
        {
            // Like every scalar here, an unset value reads 0 and ResetStd returns the field to
            // that unwritten state.
            get { return __pbn__Std ?? default; }
            set { __pbn__Std = value; }
        }
        public bool ShouldSerializeStd() => __pbn__Std != null;
        public void ResetStd() => __pbn__Std = null;
        private float? __pbn__Std;
    }
}
