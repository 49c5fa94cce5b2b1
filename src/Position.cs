using System;
using UnityEngine;

/// <summary>
/// A world position in tiles; on the wire two floats, X then Y.
/// </summary>
internal struct Position
{
	internal float X;
	internal float Y;

	internal static readonly Position Zero = new Position(0f, 0f);

	internal Position(float x, float y)
	{
		this.X = x;
		this.Y = y;
	}

	internal static Position Read(NReader rdr)
	{
		Position ret = new Position();
		ret.X = rdr.ReadSingle();
		ret.Y = rdr.ReadSingle();
		return ret;
	}

	internal void Write(NWriter wtr)
	{
		wtr.Write(this.X);
		wtr.Write(this.Y);
	}

	/// <summary>
	/// The tile that holds this position: (-0.5, 2.7) gives (-1, 2).
	/// </summary>
	internal IntPosition ToIntFloor()
	{
		return new IntPosition((int)Math.Floor(this.X), (int)Math.Floor(this.Y));
	}

	public static Position operator +(Position a, Position b)
	{
		return new Position(a.X + b.X, a.Y + b.Y);
	}

	/// <summary>
	/// Truncates toward zero as an (int) cast does; ToIntFloor floors.
	/// </summary>
	public static explicit operator IntPosition(Position v)
	{
		return new IntPosition((int)v.X, (int)v.Y);
	}

	public static implicit operator Vector3(Position v)
	{
		return new Vector3(v.X, v.Y);
	}

	public static implicit operator Vector2(Position v)
	{
		return new Vector2(v.X, v.Y);
	}
}
