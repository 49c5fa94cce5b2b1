namespace Structures
{
    /// <summary>
    /// One effect of an item or skill, read from JSON with the effect written as its name.
    /// </summary>
    public class ActivateEffect
    {
        public ActivateEffects Effect;
        public float MaximumDistance;
    }
}
