public enum MapTileLayerID
{
    Ground,
    Death,
    Fog,
    Entities,
    Keys,
}
