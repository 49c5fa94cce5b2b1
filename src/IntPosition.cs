/*
 * Integer 2D coordinate with value equality, a cached hash, binary read and write as two Int32
 * values, component-wise arithmetic and implicit conversions to Unity vector types and Position.
 * Setting X or Y clears the cached hash, so GetHashCode recomputes it from the new values.
 * Instances are mutable, so changing a position that is used as a dictionary or set key leaves it
 * filed under its old hash.
 */
using System;
using UnityEngine;

internal class IntPosition : IEquatable<IntPosition>
{
	internal int X
	{
		get
		{
			return this.x;
		}
		set
		{
			this.x = value;
			this.hash = null;
		}
	}

	internal int Y
	{
		get
		{
			return this.y;
		}
		set
		{
			this.y = value;
			this.hash = null;
		}
	}

	internal IntPosition(int X, int Y)
	{
		this.X = X;
		this.Y = Y;
	}

	internal IntPosition(NReader rdr)
	{
		this.X = rdr.ReadInt32();
		this.Y = rdr.ReadInt32();
	}

	internal void Write(NWriter wtr)
	{
		wtr.Write(this.X);
		wtr.Write(this.Y);
	}

	public double DistSqr(IntPosition otherPos)
	{
		return Utils.DistSqr(this.X, this.Y, otherPos.X, otherPos.Y);
	}

	public bool Equals(IntPosition other)
	{
		return this == other;
	}

	public override bool Equals(object obj)
	{
		// Requires the exact runtime type, so a subclass instance never equals a base instance
		// through this overload.
		return obj != null && obj.GetType() == base.GetType() && this.Equals((IntPosition)obj);
	}

	public static bool operator ==(IntPosition a, IntPosition b)
	{
		// A null operand is equal only to another null.
		if (a is null || b is null)
			return a is null && b is null;
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(IntPosition a, IntPosition b)
	{
		return !(a == b);
	}

	public static implicit operator Vector3(IntPosition v)
	{
		return new Vector3(v.X, v.Y);
	}

	public static implicit operator Vector2(IntPosition v)
	{
		return new Vector2(v.X, v.Y);
	}

	public static implicit operator Vector3Int(IntPosition v)
	{
		return new Vector3Int(v.X, v.Y, 0);
	}

	public static implicit operator Vector2Int(IntPosition v)
	{
		return new Vector2Int(v.X, v.Y);
	}

	public static implicit operator Position(IntPosition v)
	{
		return new Position(v.X, v.Y);
	}

	public static IntPosition operator +(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X + b.X, a.Y + b.Y);
	}

	/// <summary>
	/// The scalar overloads apply the same number to both axes: (2,3)+1 is (3,4), and (7,9)/2 is
	/// (3,4) after integer truncation.
	/// </summary>
	public static IntPosition operator +(IntPosition a, int b)
	{
		return new IntPosition(a.X + b, a.Y + b);
	}

	public static IntPosition operator -(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X - b.X, a.Y - b.Y);
	}

	public static IntPosition operator -(IntPosition a, int b)
	{
		return new IntPosition(a.X - b, a.Y - b);
	}

	public static IntPosition operator *(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X * b.X, a.Y * b.Y);
	}

	public static IntPosition operator *(IntPosition a, int b)
	{
		return new IntPosition(a.X * b, a.Y * b);
	}

	public static IntPosition operator /(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X / b.X, a.Y / b.Y);
	}

	public static IntPosition operator /(IntPosition a, int b)
	{
		return new IntPosition(a.X / b, a.Y / b);
	}

	internal static int CombineHashCodes(int h1, int h2)
	{
		// Computes h1*33 XOR h2, with unchecked wrap-around. An int's hash is its own value, so
		// (1,2) gives 33 XOR 2 = 35.
		return (h1 << 5) + h1 ^ h2;
	}

	internal static int GetHashCode(int x, int y)
	{
		return IntPosition.CombineHashCodes(x.GetHashCode(), y.GetHashCode());
	}

	private int CacheHash()
	{
		int? num = IntPosition.GetHashCode(this.X, this.Y);
		this.hash = num;
		return num.Value;
	}

	public override int GetHashCode()
	{
		int? num = this.hash;
		if (num == null)
		{
			return this.CacheHash();
		}
		return num.Value;
	}

	private int x;

	private int y;

	/// <summary>
	/// Null means the hash has not been computed yet; CacheHash fills it on the first GetHashCode
	/// call.
	/// </summary>
	private int? hash;
}
