/*
 * Applies a world update to the client map in a fixed order: tile changes, new dynamic objects,
 * removed objects, new statics, removed statics, one wall recalculation if needed, and finally the
 * minimap. Object descriptions come from manager.GameData by object type, and their Class string
 * picks the entity type built and the map collection that gets it. Because removals run after
 * additions, an id both added and removed in one update ends up removed.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Networking
{
    sealed class UpdateHandler : MessageHandlers<Update>
    {
        public override Message.MessageID ID { get { return Message.MessageID.UPDATE; } }

        protected override void HandlePacket(Update packet, GameManager manager)
        {
            // Walls are recalculated once at the end if any tile changed, a wall or half wall was
            // added, or a removed static was a Wall.
            var recalcWalls = packet.Tiles.Length > 0;
            for (var i = 0; i < packet.Tiles.Length; i++)
            {
                var tile = packet.Tiles[i];
                GroundDescription desc;
                if (!manager.GameData.tiles.TryGetValue(tile.Tile, out desc))
                    continue;

                // Unknown tile types are skipped above, and tiles named "Nothing" leave both the
                // map entry and the tile map untouched.
                if (desc.Name != "Nothing")
                {
                    // Next(0, Count) picks one of the description's textures, at index 0 to Count
                    // - 1.
                    var texture = desc.Textures[manager.GlobalRandom.Next(0, desc.Textures.Count)];
                    manager.Map.Tiles[new IntPosition(tile.X, tile.Y)] = desc;
                    manager.Map.TileMap.SetTile(new Vector3Int(tile.X, tile.Y, 0), texture);
                    if (desc.RandomOrientation)
                    {
                        // Next(0, 4) gives 0 to 3, so the tile turns by 0, 90, 180 or 270 degrees
                        // about the z axis.
                        var randOr = Quaternion.Euler(0, 0, manager.GlobalRandom.Next(0, 4) * 90);
                        manager.Map.TileMap.SetTransformMatrix(new Vector3Int(tile.X, tile.Y, 0), Matrix4x4.TRS(Vector3.zero, randOr, Vector3.one));
                    }
                    else
                    {
                        // Other tiles get the identity rotation, clearing any turn left from an
                        // earlier tile at the same cell.
                        manager.Map.TileMap.SetTransformMatrix(new Vector3Int(tile.X, tile.Y, 0), Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(Vector3.zero), Vector3.one));
                    }
                }
            }

            for (var i = 0; i < packet.NewObjects.Length; i++)
            {
                var obj = packet.NewObjects[i];
                // The object whose id matches the local player's id becomes the Player through
                // AddPlayer instead of a map entity.
                if (obj.Stats.Id == manager.Map.PlayerId)
                {
                    manager.Map.AddPlayer(new Player(obj.Stats, manager.GameData.objects[obj.ObjectType], manager));
                    continue;
                }
                var objDesc = manager.GameData.objects[obj.ObjectType];
                switch (objDesc.Class)
                {
                    case "Portal":
                        manager.Map.AddEntity(obj.Stats.Id, new Portal(obj.Stats, objDesc, manager));
                        break;
                    case "GameObject":
                        manager.Map.AddEntity(obj.Stats.Id, new Character(obj.Stats, objDesc, manager, true));
                        break;
                    case "Player":
                        manager.Map.AddEntity(obj.Stats.Id, new ServerPlayer(obj.Stats, objDesc, manager, true));
                        break;
                    case "Wall":
                    case "Decor":
                    case "HalfWall":
                        // Wall, Decor and HalfWall are built only in the statics loop below; as
                        // dynamic objects they are logged and skipped.
                        Debug.LogError("Cannot load " + objDesc.Class + " as dynamic object");
                        break;
                    case "Container":
                        manager.Map.AddEntity(obj.Stats.Id, new Container(obj.Stats, objDesc, manager));
                        break;
                    default:
                        // Classes not listed fall back to a Character, the same as GameObject.
                        manager.Map.AddEntity(obj.Stats.Id, new Character(obj.Stats, objDesc, manager, true));
                        break;
                }
            }
            for (var i = 0; i < packet.RemovedObjectIds.Length; i++)
                manager.Map.RemoveEntity(packet.RemovedObjectIds[i]);

            for (var i = 0; i < packet.NewStatics.Length; i++)
            {
                var obj = packet.NewStatics[i];
                var objDesc = manager.GameData.objects[obj.ObjectType];
                switch (objDesc.Class)
                {
                    case "Decor":
                        // Statics are keyed by their position cast to IntPosition, not by object
                        // id.
                        manager.Map.AddStatic((IntPosition)obj.Stats.Pos, new Decor(obj.Stats, objDesc, manager));
                        break;
                    case "GameObject":
                        manager.Map.AddStatic((IntPosition)obj.Stats.Pos, new Character(obj.Stats, objDesc, manager, true));
                        break;
                    case "Container":
                    case "Portal":
                    case "Player":
                        // Container, Portal and Player are built only as dynamic objects above; as
                        // statics they are logged and skipped.
                        Debug.LogError("Cannot load " + objDesc.Class + " as static object");
                        break;
                    case "Wall":
                        manager.Map.AddWall((IntPosition)obj.Stats.Pos, new Wall(obj.Stats, objDesc, manager));
                        recalcWalls = true;
                        break;
                    case "HalfWall":
                        manager.Map.AddWall((IntPosition)obj.Stats.Pos, new HalfWall(obj.Stats, objDesc, manager));
                        recalcWalls = true;
                        break;
                    default:
                        manager.Map.AddStatic((IntPosition)obj.Stats.Pos, new Character(obj.Stats, objDesc, manager, true));
                        break;
                }
            }
            for (var i = 0; i < packet.RemovedStatics.Length; i++)
                if (manager.Map.RemoveStatic(packet.RemovedStatics[i]) is Wall)
                    recalcWalls = true;

            if (recalcWalls)
                manager.Map.RecalcWalls();

            // The minimap receives the whole packet after the map has been updated.
            MinimapHandler.GetInstance.OnUpdate(packet);
        }
    }
}
