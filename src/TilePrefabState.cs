public enum TilePrefabState
{
    Normal,
    Marker,
    Pointer,
    Grabbed,
    Match,
    Blank
}
