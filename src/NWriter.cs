/*
 * Binary writer that emits multi-byte numbers in big-endian network order and adds helpers for
 * length-prefixed and null-terminated UTF-8 strings.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

public class NWriter : BinaryWriter
{
	public NWriter(Stream s) : base(s, Encoding.UTF8)
	{
	}

	public override void Write(short value)
	{
		base.Write(IPAddress.HostToNetworkOrder(value));
	}

	public override void Write(int value)
	{
		base.Write(IPAddress.HostToNetworkOrder(value));
	}

	public override void Write(long value)
	{
		base.Write(IPAddress.HostToNetworkOrder(value));
	}

	public override void Write(ushort value)
	{
		// Unsigned values are reinterpreted as the signed type of the same width, byte-swapped,
		// then cast back, so the bits are unchanged; 0x1234 is written as bytes 12 then 34.
		base.Write((ushort)IPAddress.HostToNetworkOrder((short)value));
	}

	public override void Write(uint value)
	{
		base.Write((uint)IPAddress.HostToNetworkOrder((int)value));
	}

	public override void Write(ulong value)
	{
		base.Write((ulong)IPAddress.HostToNetworkOrder((long)value));
	}

	public override void Write(float value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		// Reversed like double, so floats are big-endian too.
		Array.Reverse(bytes);
		base.Write(bytes);
	}

	public override void Write(double value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		Array.Reverse(bytes);
		base.Write(bytes);
	}

	public void WriteNullTerminatedString(string str)
	{
		base.Write(Encoding.UTF8.GetBytes(str));
		base.Write((byte)0);
	}

	/// <summary>
	/// A null string writes only a zero length, the same bytes an empty string produces. A byte
	/// length above 32767 wraps to a negative prefix in the short cast.
	/// </summary>
	public void WriteUTF(string str)
	{
		if (str == null)
		{
			this.Write((short)0);
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		this.Write((short)bytes.Length);
		base.Write(bytes);
	}

	public void Write32UTF(string str)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		this.Write(bytes.Length);
		base.Write(bytes);
	}
}
