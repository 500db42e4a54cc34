namespace apollo.common
{
    /// <summary>
    /// Error code carried by StatusPb; Ok (0) is the success value.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum ErrorCode
    {
        [global::ProtoBuf.ProtoEnum(Name = @"OK")]
        Ok = 0,
    }
}
