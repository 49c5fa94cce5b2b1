using System;
using System.IO;
using System.Net;
using System.Text;

// Token: 0x02000212 RID: 530
public class NWriter : BinaryWriter
{
	// Token: 0x0600104D RID: 4173 RVA: 0x0006CC01 File Offset: 0x0006AE01
	public NWriter(Stream s) : base(s, Encoding.UTF8)
	{
	}

	// Token: 0x0600104E RID: 4174 RVA: 0x0007BEED File Offset: 0x0007A0ED
	public override void Write(short value)
	{
		// Every integer override goes through HostToNetworkOrder, so multi-byte values are written
		// big-endian whatever the host byte order.
		base.Write(IPAddress.HostToNetworkOrder(value));
	}

	// Token: 0x0600104F RID: 4175 RVA: 0x000038EE File Offset: 0x00001AEE
	public override void Write(int value)
	{
		base.Write(IPAddress.HostToNetworkOrder(value));
	}

	// Token: 0x06001050 RID: 4176 RVA: 0x0007BEFA File Offset: 0x0007A0FA
	public override void Write(long value)
	{
		base.Write(IPAddress.HostToNetworkOrder(value));
	}

	// Token: 0x06001051 RID: 4177 RVA: 0x0007BF07 File Offset: 0x0007A107
	public override void Write(ushort value)
	{
		// HostToNetworkOrder has no unsigned overloads. The cast through short keeps the bit
		// pattern: 0xFFFF becomes -1, is swapped, and casts back unchanged.
		base.Write((ushort)IPAddress.HostToNetworkOrder((short)value));
	}

	// Token: 0x06001052 RID: 4178 RVA: 0x0007BEFA File Offset: 0x0007A0FA
	public override void Write(uint value)
	{
		base.Write((uint)IPAddress.HostToNetworkOrder((int)value));
	}

	// Token: 0x06001053 RID: 4179 RVA: 0x0007BF18 File Offset: 0x0007A118
	public override void Write(ulong value)
	{
		base.Write((ulong)IPAddress.HostToNetworkOrder((long)value));
	}

	// Token: 0x06001054 RID: 4180 RVA: 0x0007BF29 File Offset: 0x0007A129
	public override void Write(float value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		// Reversed like double, so floats are big-endian too.
		Array.Reverse(bytes);
		base.Write(bytes);
	}

	// Token: 0x06001055 RID: 4181 RVA: 0x0007BF3C File Offset: 0x0007A13C
	public override void Write(double value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		// BitConverter gives host order, and reversing it gives big-endian bytes on a
		// little-endian host.
		Array.Reverse(bytes);
		base.Write(bytes);
	}

	// Token: 0x06001056 RID: 4182 RVA: 0x0007BF5D File Offset: 0x0007A15D
	public void WriteNullTerminatedString(string str)
	{
		base.Write(Encoding.UTF8.GetBytes(str));
		base.Write((byte)0);
	}

	// Token: 0x06001057 RID: 4183 RVA: 0x0007BF7C File Offset: 0x0007A17C
	public void WriteUTF(string str)
	{
		if (str == null)
		{
			// A null string is written as length 0, so the reader cannot tell it from an empty
			// string.
			this.Write((short)0);
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		// The prefix counts UTF-8 bytes, not characters ("é" is 2 bytes). It goes through this
		// class's short override, so it is big-endian.
		this.Write((short)bytes.Length);
		base.Write(bytes);
	}

	// Token: 0x06001058 RID: 4184 RVA: 0x0007BFA4 File Offset: 0x0007A1A4
	public void Write32UTF(string str)
	{
		// There is no null case here: Encoding.GetBytes throws ArgumentNullException on null. The
		// 4-byte length prefix uses the int override.
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		this.Write(bytes.Length);
		base.Write(bytes);
	}
}
