/*
 * Holds a colour as four bytes, built from a packed 32-bit value or read from the binary stream,
 * written back in A, R, G, B order, and convertible to Unity's Color.
 */
using System.IO;
using UnityEngine;

internal struct ARGB
{
	/// <summary>
	/// The masks and shifts split the value into four bytes, alpha highest; for 0x80FF4000 this
	/// gives A=128, R=255, G=64, B=0.
	/// </summary>
	internal ARGB(uint argb)
	{
		this.A = (byte)((argb & 4278190080U) >> 24);
		this.R = (byte)((argb & 16711680U) >> 16);
		this.G = (byte)((argb & 65280U) >> 8);
		this.B = (byte)(argb & 255U);
	}

	internal static ARGB Read(NReader rdr)
	{
		return new ARGB
		{
			A = rdr.ReadByte(),
			R = rdr.ReadByte(),
			G = rdr.ReadByte(),
			B = rdr.ReadByte()
		};
	}

	internal void Write(NWriter wtr)
	{
		wtr.Write(this.A);
		wtr.Write(this.R);
		wtr.Write(this.G);
		wtr.Write(this.B);
	}

	public static implicit operator Color(ARGB obj)
	{
		return new Color(obj.R / 255f, obj.G / 255f, obj.B / 255f, obj.A / 255f);
	}

	internal byte A;

	internal byte B;

	internal byte G;

	internal byte R;
}
