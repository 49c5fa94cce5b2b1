/*
 * Holds a 24-bit color and converts it from a packed int, to and from Unity Colors, and to and
 * from three wire bytes. The bytes go in R, G, B order despite the fields' declared order.
 */
using UnityEngine;

internal struct RGB
{
    internal byte B;
    internal byte G;
    internal byte R;

    internal RGB(int argb)
    {
        // Masks each byte out and ignores the top byte: 0xFF8000 gives R 255, G 128, B 0.
        R = (byte)((argb & 0xFF0000) >> 16);
        G = (byte)((argb & 0x00FF00) >> 8);
        B = (byte)((argb & 0x0000FF) >> 0);
    }

    internal static RGB Read(NReader rdr)
    {
        return new RGB()
        {
            R = rdr.ReadByte(),
            G = rdr.ReadByte(),
            B = rdr.ReadByte()
        };
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(R);
        wtr.Write(G);
        wtr.Write(B);
    }

    public static implicit operator Color(RGB obj)
    {
        return new Color(obj.R / 255f, obj.G / 255f, obj.B / 255f);
    }

    public static implicit operator RGB(Color obj)
    {
        // Scales by 255 and truncates; alpha is dropped.
        return new RGB()
        {
            R = (byte)(obj.r * 255),
            G = (byte)(obj.g * 255),
            B = (byte)(obj.b * 255),
        };
    }
}
