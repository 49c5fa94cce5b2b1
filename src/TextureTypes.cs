/// <summary>
/// ObjectDescription.TextureData.TEXTURETYPE_* under the names SimpleEntity and Projectile use.
/// The values follow what each name does there, the same as Character's switch on the numbers:
/// Static is the animated type, which SimpleEntity cannot play and so shows its first frame.
/// </summary>
internal static class TextureTypes
{
    internal const int Static = ObjectDescription.TextureData.TEXTURETYPE_ANIMATED;
    internal const int Cycle = ObjectDescription.TextureData.TEXTURETYPE_RANDOM;
    internal const int Animated = ObjectDescription.TextureData.TEXTURETYPE_CYCLE;
    internal const int RandomSquare = ObjectDescription.TextureData.TEXTURETYPE_RANDOMCYCLE;
}
