/// <summary>
/// Kinds of mesh BoundingBoxesManager hands out; LocalDataPlayer's Apollo playback asks for
/// bounding boxes and files them under the BBOX topic.
/// </summary>
public enum MeshType
{
    BBOX = 0,
}
