/*
 * Holds a map object's id and name, with value equality on both fields, which Loc uses to decide
 * whether two saved cells match. The == and != operators accept null on either side.
 */
using System;
using System.Xml.Serialization;

internal class MapObject : IEquatable<MapObject>
{
    public string id;

    public string name;

    public static bool operator ==(MapObject a, MapObject b)
    {
        // Two nulls are equal, and null against an instance is not.
        if (a is null) return b is null;

        return a.Equals(b);
    }

    public static bool operator !=(MapObject a, MapObject b)
    {
        if (a is null) return !(b is null);

        return !a.Equals(b);
    }

    public override bool Equals(object obj)
    {
        if (obj is null || obj.GetType() != GetType())
            return false;
        return Equals((MapObject)obj);
    }

    public bool Equals(MapObject other)
    {
        if (other == null)
            return false;
        return this.name == other.name &&
               this.id == other.id;
    }

    public override int GetHashCode() => (id.GetHashCode() / 2) + (name.GetHashCode() / 2);
}
