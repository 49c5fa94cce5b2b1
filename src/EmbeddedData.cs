/*
 * Builds the client's lookup tables for sprites and game content. Every sprite sheet under
 * Resources is flattened into one dictionary keyed "sheet index". The ground, object, projectile
 * and item JSON strings held in the static fields are then parsed into dictionaries keyed by name
 * and by type. Those strings must be set before construction; a null one logs an error and leaves
 * its dictionaries empty. Each PostInitialization receives the tilemap or this instance, so it can
 * use the tables filled in earlier steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

internal class EmbeddedData
{
    /// <summary>
    /// Keyed by the Resources folder alias; Sprites holds each sheet's entries under keys such as
    /// "Players 0".
    /// </summary>
    private readonly Dictionary<string, Sprite[]> SpriteSheets;
    private readonly Dictionary<string, Sprite> Sprites;

    /// <summary>
    /// Ground name to type id, paired with tiles for type id to description.
    /// </summary>
    internal readonly Dictionary<string, ushort> id2type_tile;
    internal readonly Dictionary<ushort, GroundDescription> tiles;

    [Obsolete]
    internal readonly Dictionary<string, ushort> id2type_object;
    internal readonly Dictionary<string, ObjectDescription> objectsByName;
    [Obsolete]
    internal readonly Dictionary<ushort, ObjectDescription> objects;

    internal readonly Dictionary<string, ushort> id2type_item;
    internal readonly Dictionary<ushort, JsonItem> Items;

    internal readonly Dictionary<string, ProjectileDescription> Projectiles;

    /// <summary>
    /// Each must be assigned before the constructor runs; null is treated as not received.
    /// </summary>
    internal static string OBJECTJSON = null;
    internal static string GROUNDJSON = null;
    internal static string ITEMJSON = null;
    internal static string PROJECTILEJSON = null;
    internal static string SKILLJSON = null;


    internal EmbeddedData(Tilemap tilemap)
    {
        SpriteSheets = new Dictionary<string, Sprite[]>
        {
            {"Players", Resources.LoadAll<Sprite>("Sprites/Players")},
            {"Walls", Resources.LoadAll<Sprite>("Sprites/Walls")},
            {"Objects", Resources.LoadAll<Sprite>("Sprites/Objects")},
            {"Items", Resources.LoadAll<Sprite>("Sprites/Items")},
            {"BlankEquipment", Resources.LoadAll<Sprite>("Sprites/equipmentOutlines")},
            {"Projectiles", Resources.LoadAll<Sprite>("Sprites/Projectiles")},
            {"Enemies", Resources.LoadAll<Sprite>("Sprites/Enemies")},
            {"Enemies16", Resources.LoadAll<Sprite>("Sprites/Enemies16")},
            {"ConditionalEffects", Resources.LoadAll<Sprite>("Sprites/ConditionalEffects")},
            {"Objects16", Resources.LoadAll<Sprite>("Sprites/Objects16")},
            { "BagCookie", Resources.LoadAll<Sprite>("Sprites/BagCookie")},
        };
        Sprites = new Dictionary<string, Sprite>();
        foreach (KeyValuePair<string, Sprite[]> sheet in SpriteSheets)
        {
            for (int i = 0; i < sheet.Value.Length; i++)
            {
                // The sheet aliases differ, so each key is unique and Add does not collide.
                Sprites.Add($"{sheet.Key} {i}", sheet.Value[i]);
            }
        }
        id2type_tile = new Dictionary<string, ushort>();
        tiles = new Dictionary<ushort, GroundDescription>();
        if (GROUNDJSON != null)
        {
            AddGrounds(Newtonsoft.Json.JsonConvert.DeserializeObject<GroundData>(GROUNDJSON).data, tilemap);
        }
        else
        {
            Debug.LogError("Cannot load ground data... File not received");
        }


        id2type_object = new Dictionary<string, ushort>();
        objects = new Dictionary<ushort, ObjectDescription>();
        objectsByName = new Dictionary<string, ObjectDescription>();
        if (OBJECTJSON != null)
        {
            AddObjects(Newtonsoft.Json.JsonConvert.DeserializeObject<ObjectData>(OBJECTJSON).data);
        }
        else
        {
            Debug.LogError("Cannot load object data... File not received");
        }

        
        Projectiles = new Dictionary<string, ProjectileDescription>();
        if (PROJECTILEJSON != null)
        {
            AddProjectiles(Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectileData>(PROJECTILEJSON).data);
        }
        else
        {
            Debug.LogError("Cannot load projectile data... File not received");
        }

        id2type_item = new Dictionary<string, ushort>();
        Items = new Dictionary<ushort, JsonItem>();
        if (ITEMJSON != null)
        {
            AddItems(Newtonsoft.Json.JsonConvert.DeserializeObject<JsonItemData>(ITEMJSON).data);
        }
        else
        {
            Debug.LogError("Cannot load item data... File not received");
        }
    }

    private void AddGrounds(List<GroundDescription> data, Tilemap tilemap)
    {
        // The type id is the list position, so the first ground is type 0 and reordering the JSON
        // renumbers every ground.
        for (ushort i = 0; i < data.Count; i++)
        {
            GroundDescription description = data[i];
            description.ObjectType = i;
            description.PostInitialization(tilemap);
            // The indexer lets a repeated name keep the later entry, while tiles still holds both
            // types.
            id2type_tile[description.Name] = description.ObjectType;
            tiles[description.ObjectType] = description;
        }
    }

    private void AddObjects(List<ObjectDescription> data)
    {
        for (ushort i = 0; i < data.Count; i++)
        {
            ObjectDescription desc = data[i];
            // Objects are numbered by position in the same way, and each is stored by name and by
            // type.
            desc.ObjectType = i;
            desc.PostInitialization(this);
            id2type_object[desc.Name] = desc.ObjectType;
            objectsByName[desc.Name] = desc;
            objects[desc.ObjectType] = desc;
        }
    }

    private void AddItems(IEnumerable<JsonItem> data)
    {
        foreach (JsonItem desc in data)
        {
            // Unlike grounds and objects, items keep the ObjectType they carry instead of a list
            // position.
            desc.PostInitialization(this);
            id2type_item[desc.Name] = desc.ObjectType;
            Items[desc.ObjectType] = desc;
        }
    }

    private void AddProjectiles(IEnumerable<ProjectileDescription> data)
    {
        foreach (ProjectileDescription desc in data)
        {
            desc.PostInitialization(this);
            // Keyed by name only, so a repeated name keeps the last description.
            Projectiles[desc.Name] = desc;
        }
    }

    internal Sprite GetSprite(string file, int index)
    {
        // The key joins file and index with a space, so file "Items" and index 3 look up "Items
        // 3"; a miss logs an error and returns null, which callers must handle.
        if (Sprites.TryGetValue($"{file} {index}", out Sprite sprite))
        {
            return sprite;
        }
        Debug.LogError($"Program is trying to load sprite {file} {index}, but is not located in TextureData");
        return null;
    }
}
