using System.IO;
using UnityEngine;

// Token: 0x0200046E RID: 1134
internal struct ARGB
{
	// Token: 0x06001AC5 RID: 6853 RVA: 0x000F03BE File Offset: 0x000EE5BE
	internal ARGB(uint argb)
	{
		// This unpacks 0xAARRGGBB. For example, 0x80FF4020 gives A=128, R=255, G=64, B=32.
		this.A = (byte)((argb & 4278190080U) >> 24);
		this.R = (byte)((argb & 16711680U) >> 16);
		this.G = (byte)((argb & 65280U) >> 8);
		this.B = (byte)(argb & 255U);
	}

	// Token: 0x06001AC6 RID: 6854 RVA: 0x000F0400 File Offset: 0x000EE600
	internal static ARGB Read(NReader rdr)
	{
		// The wire order is A, R, G, B, one byte each, and it matches Write below.
		return new ARGB
		{
			A = rdr.ReadByte(),
			R = rdr.ReadByte(),
			G = rdr.ReadByte(),
			B = rdr.ReadByte()
		};
	}

	// Token: 0x06001AC7 RID: 6855 RVA: 0x000F044E File Offset: 0x000EE64E
	internal void Write(NWriter wtr)
	{
		wtr.Write(this.A);
		wtr.Write(this.R);
		wtr.Write(this.G);
		wtr.Write(this.B);
	}

	// Token: 0x06001AC8 RID: 6856 RVA: 0x000F0486 File Offset: 0x000EE686
	public static implicit operator Color(ARGB obj)
	{
		// Bytes scale to 0..1, so 255 becomes 1.0 and 128 about 0.502.
		return new Color((float)obj.R / 255f, (float)obj.G / 255f, (float)obj.B / 255f, (float)obj.A / 255f);
	}

	// Token: 0x0400261B RID: 9755
	internal byte A;

	// Token: 0x0400261C RID: 9756
	internal byte B;

	// Token: 0x0400261D RID: 9757
	internal byte G;

	// Token: 0x0400261E RID: 9758
	internal byte R;
}
