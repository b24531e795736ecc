/*
 * Serializable board cell holding a colour type and a grid position, with type -1 marking an empty
 * tile. The overloaded == is true only for the same object, or for null against a type -1 tile.
 * Two distinct tiles are never equal, even with the same type and position. List Contains and
 * Remove go through Equals, so they match tiles by identity.
 */
using UnityEngine;

[System.Serializable]
public class Tile
{
    /// <summary>
    /// -1 is the empty marker that == treats as equal to null.
    /// </summary>
    public int type;            // Necessary for serialization of nullified tiles
    public IntVector2 position;

    public Tile()
    {
        type = -1;
    }

    public Tile(int t, int columnID, int rowID)
    {
        type = t;
        position = new IntVector2(columnID, rowID);
    }

    public Tile(Tile tile)
    {
        type = tile.type;
        position = tile.position;
    }

    public static bool operator ==(Tile a, Tile b)
    {
        if (ReferenceEquals(a, b))
        {
            return true;
        }

        // A serialized empty tile (type -1) counts as null
        if (ReferenceEquals(a, null))
        {
            return b.type == -1;
        }

        if (ReferenceEquals(b, null))
        {
            return a.type == -1;
        }

        return false;
    }

    public static bool operator !=(Tile a, Tile b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return this == (Tile)obj;
    }

    public override int GetHashCode()
    {
        // Uses the reference-based hash, consistent with equality by identity.
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("{0}|", type.ToString());
    }
}
