/*
 * Each override reads raw bytes through the base reader and swaps them, so Position.Read and the
 * message Read methods get host-order values.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Reads what NWriter writes: integers big-endian, float and double reversed, UTF as an
/// int16 byte count then UTF-8.
/// </summary>
public class NReader : BinaryReader
{
	public NReader(Stream s) : base(s, Encoding.UTF8)
	{
	}

	public override short ReadInt16()
	{
		return IPAddress.NetworkToHostOrder(base.ReadInt16());
	}

	public override int ReadInt32()
	{
		return IPAddress.NetworkToHostOrder(base.ReadInt32());
	}

	public override long ReadInt64()
	{
		return IPAddress.NetworkToHostOrder(base.ReadInt64());
	}

	public override ushort ReadUInt16()
	{
		// Unsigned reads use the signed swap and cast back, so bytes FF FF give 65535.
		return (ushort)IPAddress.NetworkToHostOrder(base.ReadInt16());
	}

	public override uint ReadUInt32()
	{
		return (uint)IPAddress.NetworkToHostOrder(base.ReadInt32());
	}

	public override ulong ReadUInt64()
	{
		return (ulong)IPAddress.NetworkToHostOrder(base.ReadInt64());
	}

	public override float ReadSingle()
	{
		// At the end of the stream ReadBytes returns fewer bytes, and BitConverter then throws.
		byte[] bytes = base.ReadBytes(4);
		// On a little-endian host this turns the big-endian bytes into the order BitConverter
		// reads.
		Array.Reverse(bytes);
		return BitConverter.ToSingle(bytes, 0);
	}

	public override double ReadDouble()
	{
		byte[] bytes = base.ReadBytes(8);
		Array.Reverse(bytes);
		return BitConverter.ToDouble(bytes, 0);
	}

	public string ReadUTF()
	{
		// A negative length makes ReadBytes throw ArgumentOutOfRangeException.
		return Encoding.UTF8.GetString(base.ReadBytes(this.ReadInt16()));
	}
}
