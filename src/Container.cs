/*
 * A Character that also holds items: on each stats packet it rebuilds Inventory from the Inventory
 * stat, and it plays a bag sound when constructed.
 */
using System;

internal sealed class Container : Character, IDisposable, IContainer
{
    public Item[] Inventory { get; set; }
    protected override UnityEngine.Material Material() => CameraScript.GetInstance.GameEntityMaterial;

    internal Container(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats, objectDesc, manager)
    {
        // Plays on every construction, including each container that appears on the map.
        AudioHandler.PlayPitchedSound("Fantasy/Bag 15");
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        for (int i = 0; i < stat.Stats.Length; i++)
        {
            object value = stat.Stats[i].Value;
            switch ((StatsType)stat.Stats[i].Key)
            {
                case StatsType.Inventory:
                    // The whole array is replaced; packets without this stat leave the previous
                    // inventory unchanged.
                    Inventory = Item.Read(value, Manager.GameData, false); 
                    break;
            }
        }
    }
    
    public override void Dispose()
    {
        base.Dispose();
    }
}
