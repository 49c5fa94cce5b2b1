using System;
using UnityEngine;

// Token: 0x020003AF RID: 943
internal class IntPosition : IEquatable<IntPosition>
{
	// Token: 0x1700060B RID: 1547
	// (get) Token: 0x060013A1 RID: 5025 RVA: 0x000A394B File Offset: 0x000A1B4B
	// (set) Token: 0x060013A2 RID: 5026 RVA: 0x000A3953 File Offset: 0x000A1B53
	internal int X
	{
		get
		{
			return this.x;
		}
		set
		{
			// Changing a coordinate clears the cached hash. A position used as a dictionary or set
			// key must not change while stored, because its bucket is fixed when it is inserted.
			this.x = value;
			this.hash = null;
		}
	}

	// Token: 0x1700060C RID: 1548
	// (get) Token: 0x060013A3 RID: 5027 RVA: 0x000A3963 File Offset: 0x000A1B63
	// (set) Token: 0x060013A4 RID: 5028 RVA: 0x000A396B File Offset: 0x000A1B6B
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

	// Token: 0x060013A5 RID: 5029 RVA: 0x000A397B File Offset: 0x000A1B7B
	internal IntPosition(int X, int Y)
	{
		// Assigning through the setters leaves the hash cache empty.
		this.X = X;
		this.Y = Y;
	}

	// Token: 0x060013A6 RID: 5030 RVA: 0x000A3991 File Offset: 0x000A1B91
	internal IntPosition(NReader rdr)
	{
		// X is read before Y, the same order Write uses.
		this.X = rdr.ReadInt32();
		this.Y = rdr.ReadInt32();
	}

	// Token: 0x060013A7 RID: 5031 RVA: 0x000A39B9 File Offset: 0x000A1BB9
	internal void Write(NWriter wtr)
	{
		// Both values go through NWriter's int override, so each is 4 bytes big-endian.
		wtr.Write(this.X);
		wtr.Write(this.Y);
	}

	// Token: 0x060013A8 RID: 5032 RVA: 0x000A39D3 File Offset: 0x000A1BD3
	public double DistSqr(IntPosition otherPos)
	{
		// This returns the squared distance, with no square root taken.
		return Utils.DistSqr((float)this.X, (float)this.Y, (float)otherPos.X, (float)otherPos.Y);
	}

	// Token: 0x060013A9 RID: 5033 RVA: 0x000A39F5 File Offset: 0x000A1BF5
	public bool Equals(IntPosition other)
	{
		// This calls the overloaded ==, so it compares coordinates, not references.
		return this == other;
	}

	// Token: 0x060013AA RID: 5034 RVA: 0x000A39FE File Offset: 0x000A1BFE
	public override bool Equals(object obj)
	{
		return obj != null && obj.GetType() == base.GetType() && this.Equals((IntPosition)obj);
	}

	// Token: 0x060013AB RID: 5035 RVA: 0x000A3A1B File Offset: 0x000A1C1B
	public static bool operator ==(IntPosition a, IntPosition b)
	{
		// A null operand is equal only to another null.
		if (a is null || b is null)
			return a is null && b is null;
		return a.x == b.x && a.y == b.y;
	}

	// Token: 0x060013AC RID: 5036 RVA: 0x000A3A3D File Offset: 0x000A1C3D
	public static bool operator !=(IntPosition a, IntPosition b)
	{
		return !(a == b);
	}

	// Token: 0x060013AD RID: 5037 RVA: 0x000A3A61 File Offset: 0x000A1C61
	public static implicit operator Vector3(IntPosition v)
	{
		return new Vector3((float)v.X, (float)v.Y);
	}

	// Token: 0x060013AE RID: 5038 RVA: 0x000A3A7D File Offset: 0x000A1C7D
	public static implicit operator Vector2(IntPosition v)
	{
		return new Vector2((float)v.X, (float)v.Y);
	}

	// Token: 0x060013AF RID: 5039 RVA: 0x000A3A93 File Offset: 0x000A1C93
	public static implicit operator Vector3Int(IntPosition v)
	{
		return new Vector3Int(v.X, v.Y, 0);
	}

	// Token: 0x060013B0 RID: 5040 RVA: 0x000A3AA7 File Offset: 0x000A1CA7
	public static implicit operator Vector2Int(IntPosition v)
	{
		return new Vector2Int(v.X, v.Y);
	}

	// Token: 0x060013B1 RID: 5041 RVA: 0x000A3ABA File Offset: 0x000A1CBA
	public static implicit operator Position(IntPosition v)
	{
		return new Position((float)v.X, (float)v.Y);
	}

	// Token: 0x060013B2 RID: 5042 RVA: 0x000A3AD6 File Offset: 0x000A1CD6
	public static IntPosition operator +(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X + b.X, a.Y + b.Y);
	}

	// Token: 0x060013B3 RID: 5043 RVA: 0x000A3AF8 File Offset: 0x000A1CF8
	public static IntPosition operator +(IntPosition a, int b)
	{
		// The scalar applies to both coordinates: (2,3) + 1 = (3,4).
		return new IntPosition(a.X + b, a.Y + b);
	}

	// Token: 0x060013B4 RID: 5044 RVA: 0x000A3B13 File Offset: 0x000A1D13
	public static IntPosition operator -(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X - b.X, a.Y - b.Y);
	}

	// Token: 0x060013B5 RID: 5045 RVA: 0x000A3B35 File Offset: 0x000A1D35
	public static IntPosition operator -(IntPosition a, int b)
	{
		return new IntPosition(a.X - b, a.Y - b);
	}

	// Token: 0x060013B6 RID: 5046 RVA: 0x000A3B50 File Offset: 0x000A1D50
	public static IntPosition operator *(IntPosition a, IntPosition b)
	{
		return new IntPosition(a.X * b.X, a.Y * b.Y);
	}

	// Token: 0x060013B7 RID: 5047 RVA: 0x000A3B72 File Offset: 0x000A1D72
	public static IntPosition operator *(IntPosition a, int b)
	{
		return new IntPosition(a.X * b, a.Y * b);
	}

	// Token: 0x060013B8 RID: 5048 RVA: 0x000A3B8D File Offset: 0x000A1D8D
	public static IntPosition operator /(IntPosition a, IntPosition b)
	{
		// Integer division truncates toward zero, so (-3,5) / 2 = (-1,2). A zero divisor throws
		// DivideByZeroException.
		return new IntPosition(a.X / b.X, a.Y / b.Y);
	}

	// Token: 0x060013B9 RID: 5049 RVA: 0x000A3BAF File Offset: 0x000A1DAF
	public static IntPosition operator /(IntPosition a, int b)
	{
		return new IntPosition(a.X / b, a.Y / b);
	}

	// Token: 0x060013BA RID: 5050 RVA: 0x000A3BCA File Offset: 0x000A1DCA
	internal static int CombineHashCodes(int h1, int h2)
	{
		// This computes h1*33 ^ h2. (1,2) gives 33^2 = 35 and (2,1) gives 66^1 = 67, so swapped
		// coordinates hash differently. The arithmetic wraps on overflow.
		return (h1 << 5) + h1 ^ h2;
	}

	// Token: 0x060013BB RID: 5051 RVA: 0x000A3BD2 File Offset: 0x000A1DD2
	internal static int GetHashCode(int x, int y)
	{
		// int.GetHashCode returns the value itself, so the hash depends only on the coordinates.
		return IntPosition.CombineHashCodes(x.GetHashCode(), y.GetHashCode());
	}

	// Token: 0x060013BC RID: 5052 RVA: 0x000A3BE8 File Offset: 0x000A1DE8
	private int CacheHash()
	{
		int? num = new int?(IntPosition.GetHashCode(this.X, this.Y));
		this.hash = num;
		return num.Value;
	}

	// Token: 0x060013BD RID: 5053 RVA: 0x000A3C25 File Offset: 0x000A1E25
	public override int GetHashCode()
	{
		// The hash is computed on first use and kept until X or Y changes.
		int? num = this.hash;
		if (num == null)
		{
			return this.CacheHash();
		}
		return num.Value;
	}

	// Token: 0x0400171A RID: 5914
	private int x;

	// Token: 0x0400171B RID: 5915
	private int y;

	// Token: 0x0400171C RID: 5916
	private int? hash;
}
