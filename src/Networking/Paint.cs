/*
 * Carries a paint request kind and, only for the two set kinds, an RGB color.
 */
namespace Networking
{
    internal sealed class Paint : Message
    {
        /// <summary>
        /// Read casts the raw byte straight to this enum, where SetBig to RemoveSmall are 0 to 3.
        /// </summary>
        internal enum Type : byte
        {
            SetBig,
            SetSmall,
            RemoveBig,
            RemoveSmall
        }
        internal Type Request;
        internal RGB Color;

        internal override MessageID ID => MessageID.PAINT;

        internal override Message CreateInstance() => new Paint();

        protected override void Read(NReader rdr)
        {
            Request = (Type)rdr.ReadByte();
            // Remove requests carry no color, so Color is read only for SetBig and SetSmall; Write
            // applies the same test so both sides agree on the payload length.
            if (Request == Type.SetBig || Request == Type.SetSmall)
            {                
                Color = RGB.Read(rdr);
            }
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write((byte)Request);
            if (Request == Type.SetBig || Request == Type.SetSmall)
            {
                Color.Write(wtr);
            }
        }
    }
}
