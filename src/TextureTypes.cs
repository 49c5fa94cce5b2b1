/// <summary>
/// ObjectDescription.TextureData.TEXTURETYPE_* under the names SimpleEntity and Projectile use.
/// </summary>
internal static class TextureTypes
{
    internal const int Animated = ObjectDescription.TextureData.TEXTURETYPE_ANIMATED;
    internal const int Random = ObjectDescription.TextureData.TEXTURETYPE_RANDOM;
    internal const int Cycle = ObjectDescription.TextureData.TEXTURETYPE_CYCLE;
    internal const int RandomCycle = ObjectDescription.TextureData.TEXTURETYPE_RANDOMCYCLE;
}
