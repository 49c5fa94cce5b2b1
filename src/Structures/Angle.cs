/*
 * Wraps an angle in radians as a float that is read from and written to the stream as a single
 * value.
 */
namespace Structures
{
    struct Angle
    {
        internal float Rad;

        internal Angle(float rad) => Rad = rad;
        /// <summary>
        /// Double input is narrowed to float precision.
        /// </summary>
        internal Angle(double rad) => Rad = (float)rad;

        internal static Angle Read(NReader rdr) => new Angle() { Rad = rdr.ReadSingle() };

        internal void Write(NWriter wtr) => wtr.Write(Rad);

        public override string ToString() => $"{{Rad: {Rad}}}";
    }
}
