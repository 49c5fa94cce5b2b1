/*
 * SimpleEntity whose HasCanvas always returns false; otherwise built exactly as its base.
 */
using System;

internal class Decor : SimpleEntity, IDisposable
{
    internal override bool HasCanvas() => false;
    internal Decor(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats, objectDesc, manager, true)
    {
    }
}
