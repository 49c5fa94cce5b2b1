using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;

internal sealed class Map : IDisposable {
    /// <summary>
    /// Radius in tiles within which walls and static entities are shown. The squared form, 18 * 18
    /// = 324, lets callers compare against squared distances without a square root.
    /// </summary>
    const int STATIC_VIEW_DISTANCE = 18;
    internal const int STATIC_VIEW_DISTANCE_SQR = STATIC_VIEW_DISTANCE * STATIC_VIEW_DISTANCE;

    readonly GameManager manager;

    /// <summary>
    /// The sine and cosine are cached when the rotation is set, so per-entity code needs no trig
    /// each frame. For example, 90 degrees gives RotationSin 1 and RotationCos 0.
    /// </summary>
    static float zRotation;
    internal static float Rotation {
        get => zRotation;
        private set {
            zRotation = value;
            RotationSin = Mathf.Sin(value * Mathf.Deg2Rad);
            RotationCos = Mathf.Cos(value * Mathf.Deg2Rad);
        }
    }

    internal static float RotationSin { get; private set; }

    internal static float RotationCos { get; private set; }

    /// <summary>
    /// The unique id given to the client.
    /// Entities already created will contain the same playerId, but will not be the same as this player.
    /// They will appear as other players to the client.
    /// </summary>
    internal long PlayerId { get; private set; }

    /// <summary>
    /// Gets the active client player entity.
    /// Will be null until the server confirms valid client state with a player entity id.
    /// </summary>
    internal Player Player { get; private set; }

    /// <summary>
    /// The map layer containing the description for all ground tiles.
    /// </summary>
    internal Tilemap TileMap { get; private set; }

    /// <summary>
    /// The number of players on the current map.
    /// Is 0 until the server confirms the number of player entities with an UPDATE packet.
    /// </summary>
    internal int CurrentPlayers;

    /// <summary>
    /// The map information as received from the server.
    /// It is null until the server confirms map state with an attached GroundState UPDATE packet.
    /// </summary>
    internal Networking.MapInfo Info;

    /// <summary>
    /// Contains all non-static projectiles on the current map.
    /// The key is a unique pairing of an object id and owner id, as
    /// server-defined object ids are only unique per player.
    /// </summary>
    internal Dictionary<Tuple<long, byte>, Projectile> Projectiles;

    /// <summary>
    /// Contains all non-static entities on the current map.
    /// The key is the server-defined object id, which is always positive (normal entities id space).
    /// </summary>
    internal Dictionary<long, SimpleEntity> Entities;

    /// <summary>
    /// Contains all map walls.
    /// </summary>
    internal ConcurrentDictionary<IntPosition, Wall> Walls;

    /// <summary>
    /// Applies to walls only. Set to 'true' on camera rotation to trigger a recalculation of any wall graphics on next tick.
    /// </summary>
    internal bool UpdateWalls;

    /// <summary>
    /// Applies to walls only. Incremented on every server UPDATE packet, to ensure that a previously started 
    /// recalculation of wall graphics is properly cancelled on receipt of new data.
    /// </summary>
    int WallUpdateCount;

    /// <summary>
    /// Contains all static entities on the current map.
    /// The key is the absolute world position of the entity.
    /// </summary>
    internal Dictionary<IntPosition, SimpleEntity> StaticEntities;

    /// <summary>
    /// Contains all static entities and projectiles, that are within the update range of the camera and player.
    /// </summary>
    internal HashSet<SimpleEntity> ActiveStatics;

    internal HashSet<SimpleEntity> Interactables;

    /// <summary>
    /// Contains the current mouse ray cast. In normal gameplay, this should only ever be a Wall, SimpleEntity or AbilityEntity.
    /// Note: This is only 'current' during each Tick (not rendering). This is because most game work is done on Tick, and we want
    /// to avoid concurrency issues on the main thread from constant pointer raycasting.
    /// </summary>
    internal List<RaycastResult> CurrentRaycast;

    /// <summary>
    /// Interaction reach is 1.5 tiles, compared squared as 2.25 against DistToPlayerSqr.
    /// </summary>
    const float InteractDist = 1.5f;
    const float InteractDistSqr = InteractDist * InteractDist;

    /// <summary>
    /// Contains every valid ground tile on the current map.
    /// All tiles outside the confines of the rectangle that makes up this map should not be sent by the server and will treated as NoWalk.
    /// Additionally, tiles that are invalid on the entire server world (such as the selection box's ground tile) will be treated as NoWalk.
    /// </summary>
    internal ConcurrentDictionary<IntPosition, GroundDescription> Tiles { get; private set; }

    internal Map(Tilemap tileMap, GameManager manager) {
        TileMap = tileMap;
        this.manager = manager;
        // -1 marks that no id has been assigned yet. SetPlayerId and AddPlayer both test for it.
        PlayerId = -1;
        Entities = new Dictionary<long, SimpleEntity>();
        StaticEntities = new Dictionary<IntPosition, SimpleEntity>();
        ActiveStatics = new HashSet<SimpleEntity>();
        Walls = new ConcurrentDictionary<IntPosition, Wall>();
        Tiles = new ConcurrentDictionary<IntPosition, GroundDescription>();
        Projectiles = new Dictionary<Tuple<long, byte>, Projectile>();
        Interactables = new HashSet<SimpleEntity>();
    }

    /// <summary>
    /// Runs once per frame on the main thread. The pointer raycast is taken first, so every tick
    /// step works from the same hit list. Wall, entity and projectile work sits between
    /// PartyManager.PreTick and PostTick.
    /// </summary>
    internal void Tick() {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current) {
            position = Input.mousePosition
        };
        // A fresh list is made each tick rather than cleared, so a reference kept from the last
        // tick still holds that tick's hits.
        CurrentRaycast = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, CurrentRaycast);
        PartyManager.PreTick();
        // UpdateWalls is set by a camera rotation or by a finished background wall-side pass. It is
        // taken before the loop, so a pass that finishes during it redraws every wall next tick.
        bool updateWalls = UpdateWalls;
        UpdateWalls = false;
        foreach (Wall wall in Walls.Values) {
            // The redraw is done here on the main thread.
            if (updateWalls) {
                wall.Update();
            }
            wall.Tick();
        }
        // Until the server confirms the player entity, only walls tick. Distances and entity ticks
        // need a Player to measure against.
        if (Player != null) {
            foreach (SimpleEntity ent in Entities.Values) {
                // Each entity ticks before its distance is measured, so DistToPlayerSqr reflects
                // this frame's position.
                ent.Tick();
                ent.RecalculateDistanceToPlayer(Player);
            }
            foreach (SimpleEntity ent in ActiveStatics) {
                ent.Tick();
            }
            // Distances are kept for all static entities, not only active ones. RenderStaticView
            // relies on them to decide which hidden statics come back into range.
            foreach (SimpleEntity staticEnt in StaticEntities.Values) {
                staticEnt.RecalculateDistanceToPlayer(Player);
            }
            //Tick may alter the Projectiles dictionary (by removing finished projectiles), so
            //a collection loop will throw an error if it loops over the exact same collection.
            //Instead, we copy it to a temp collection and loop over that, without fear of change
            Dictionary<Tuple<long, byte>, Projectile> tempProjectiles = new Dictionary<Tuple<long, byte>, Projectile>(Projectiles);
            foreach (Projectile proj in tempProjectiles.Values) {
                proj.Tick();
            }
        }
        PartyManager.PostTick();
    }

    /// <summary>
    /// Should be called on every server UPDATE packet, to 'clean out' wall data and
    /// perform the calculations necessary to determine how walls will be displayed graphically.
    /// </summary>
    internal void RecalcWalls() {
        // The counter is bumped before the work is queued. A pass still running sees the new count
        // and stops, and the new pass starts from this value.
        WallUpdateCount++;
        // The face calculation runs on a thread pool thread, so it must not touch Unity objects
        // beyond what the wall's face methods allow. Walls and Tiles are concurrent dictionaries
        // because of this.
        ThreadPool.QueueUserWorkItem((l) => {
            RecalculateWallSides();
        });
    }

    /// <summary>
    /// Renders all 'static' entities on the current map, within a pre-defined radius of the player.
    /// This is supposed to replace ExistenceTimeMs, to render all static entities all of the time and simply not render at all when outside of the player's view.
    /// </summary>
    internal void RenderStaticView() {
        // Walls are measured directly from Player here, because Tick keeps no cached distance for
        // them. This method needs a Player to be set.
        foreach (Wall wall in Walls.Values) {
            wall.SetState(Utils.DistSqr(Player, wall.Position.X, wall.Position.Y) <= STATIC_VIEW_DISTANCE_SQR);
        }
        foreach (SimpleEntity entity in StaticEntities.Values) {
            // This uses the distance cached during Tick, so it is only as fresh as the last tick.
            bool inRange = entity.DistToPlayerSqr <= STATIC_VIEW_DISTANCE_SQR;
            if (entity.Child.activeSelf) {
                if (!inRange) {
                    entity.Child.SetActive(false);
                    ActiveStatics.Remove(entity);
                }
            } else {
                if (inRange) {
                    entity.Child.SetActive(true);
                    // A static that was hidden missed any camera rotations in the meantime. It is
                    // re-faced before it becomes visible again.
                    entity.OnCameraRotation();
                    ActiveStatics.Add(entity);
                }
            }
        }
    }

    /// <summary>
    /// Performs a series of checks to disable sides of any wall 'model' that shouldn't be rendered, to avoid textures
    /// overlapping each other in the case of walls next to each other.
    /// Replaces the inefficient method of rendering every tile side for every wall on the map.
    /// </summary>
    void RecalculateWallSides() {
        // Snapshot of the counter. Any later RecalcWalls call makes it stale and ends this pass
        // early, and then UpdateWalls is not set.
        int startUpdateCount = WallUpdateCount;
        IntPosition pos = new IntPosition(0, 0);
        foreach (Wall wall in Walls.Values) {
            if (startUpdateCount < WallUpdateCount) {
                Debug.Log("UPDATE packet received while calculating wall sides to display, terminating process");
                return;
            }
            wall.EnableFaces();
            IntPosition cur = (IntPosition)wall.Position;
            // A half wall hides a side against any neighbouring wall, half or full.
            if (wall is HalfWall) {
                if (WallPresent(new IntPosition(cur.X - 1, cur.Y))) { wall.DisableFace(Wall.Faces.West); }
                if (WallPresent(new IntPosition(cur.X + 1, cur.Y))) { wall.DisableFace(Wall.Faces.East); }
                if (WallPresent(new IntPosition(cur.X, cur.Y - 1))) { wall.DisableFace(Wall.Faces.South); }
                if (WallPresent(new IntPosition(cur.X, cur.Y + 1))) { wall.DisableFace(Wall.Faces.North); }
            } else {
                // A full wall hides a side only against another full wall or a position with no
                // ground tile. That includes the map edge, since the server sends no tiles outside
                // the map, so a full wall next to a half wall keeps that side.
                pos.X = cur.X - 1;
                pos.Y = cur.Y;
                if (FullWallPresent(pos) || !Tiles.ContainsKey(pos)) wall.DisableFace(Wall.Faces.West);

                pos.X = cur.X + 1;
                pos.Y = cur.Y;
                if (FullWallPresent(pos) || !Tiles.ContainsKey(pos)) wall.DisableFace(Wall.Faces.East);

                pos.X = cur.X;
                pos.Y = cur.Y - 1;
                if (FullWallPresent(pos) || !Tiles.ContainsKey(pos)) wall.DisableFace(Wall.Faces.South);

                pos.X = cur.X;
                pos.Y = cur.Y + 1;
                if (FullWallPresent(pos) || !Tiles.ContainsKey(pos)) wall.DisableFace(Wall.Faces.North);
            }
        }
        // This hands the result to the main thread. The next Tick calls Update on every wall.
        UpdateWalls = true;
    }

    /// <summary>
    /// To be called whenever the CameraScript finishes rotating.
    /// Forces all entity object graphics to recalculate their facing direction to always appear
    /// toward the client, despite their orientation in the 3D world.
    /// </summary>
    internal void OnCameraRotate(float z) {
        // Rotation is set first, so the cached sine and cosine are current before any wall or
        // entity recalculates its facing.
        Rotation = z;
        Wall.PreRotation();
        HalfWall.PreRotation();
        UpdateWalls = true;
        foreach (SimpleEntity basic in Entities.Values) {
            basic.OnCameraRotation();
        }
        // Only active statics are re-faced here. Hidden ones are re-faced when RenderStaticView
        // shows them.
        foreach (SimpleEntity entity in ActiveStatics) {
            entity.OnCameraRotation();
        }
    }

    /// <summary>
    /// Gets the tile description at the requested position.
    /// If none exists, an empty tile description is returned instead.
    /// </summary>
    internal GroundDescription GetTile(Position pos) => GetTile(pos.ToIntFloor());

    /// <summary>
    /// A missing tile yields a new empty description rather than null, so callers can read fields
    /// such as NoWalk without a null check.
    /// </summary>
    internal GroundDescription GetTile(IntPosition pos) => Tiles.ContainsKey(pos) ? Tiles[pos] : new GroundDescription();

    /// <summary>
    /// Gets the tile description at the requested position.
    /// If none exists, null will be returned.
    /// </summary>
    internal GroundDescription GetTileNullable(Position pos) => GetTileNullable(pos.ToIntFloor());

    /// <summary>
    /// Unlike GetTile, this lets callers tell "no tile" apart from a tile with default values.
    /// </summary>
    internal GroundDescription GetTileNullable(IntPosition pos) => Tiles.ContainsKey(pos) ? Tiles[pos] : null;

    internal IEnumerable<SimpleEntity> GetInteractables() {
        Dictionary<SimpleEntity, double> dist = new Dictionary<SimpleEntity, double>();
        // Only entities within 2.25 squared tiles are kept. The result is nearest first and is
        // evaluated lazily when enumerated.
        foreach (SimpleEntity currentEntity in Interactables.Where(entity => entity.DistToPlayerSqr <= InteractDistSqr)) {
            dist.Add(currentEntity, currentEntity.DistToPlayerSqr);
        }
        return dist.OrderBy(x => x.Value).Select(x => x.Key);
    }

    /// <summary>
    /// Lazy iterator over the live dictionaries. Adding or removing entities while a caller is
    /// still enumerating will break the enumeration.
    /// </summary>
    internal IEnumerable<SimpleEntity> GetNearbyEntities(SimpleEntity source, float maxDistance, bool includeStatic = true) {
        float maxDistSqr = maxDistance * maxDistance;
        if (includeStatic) {
            foreach (SimpleEntity entity in StaticEntities.Values.Where(entity => Utils.DistSqr(entity, source.Position.X, source.Position.Y) <= maxDistSqr)) {
                yield return entity;
            }
        }
        foreach (SimpleEntity entity in Entities.Values.Where(entity => Utils.DistSqr(entity, source.Position.X, source.Position.Y) <= maxDistSqr)) {
            yield return entity;
        }
    }

    /// <summary>
    /// Same as the overload above, but measured from the player through each entity's cached
    /// DistToPlayerSqr instead of from a source entity.
    /// </summary>
    internal IEnumerable<SimpleEntity> GetNearbyEntities(float maxDistance, bool includeStatic = true) {
        float maxDistSqr = maxDistance * maxDistance;
        if (includeStatic) {
            foreach (SimpleEntity entity in StaticEntities.Values.Where(entity => entity.DistToPlayerSqr <= maxDistSqr)) {
                yield return entity;
            }
        }
        foreach (SimpleEntity entity in Entities.Values.Where(entity => entity.DistToPlayerSqr <= maxDistSqr)) {
            yield return entity;
        }
    }

    internal IEnumerable<SimpleEntity> GetNearbyEntitiesOrdered(SimpleEntity source, float maxDistance, Predicate<SimpleEntity> include, bool includeStatic = true) {
        float maxDistSqr = maxDistance * maxDistance;
        // Keyed by entity, so each entity appears once. Ties in distance keep insertion order,
        // with statics first, because OrderBy is stable.
        Dictionary<SimpleEntity, double> dist = new Dictionary<SimpleEntity, double>();
        if (includeStatic) {
            foreach (SimpleEntity staticEntity in StaticEntities.Values.Where(entity => include(entity))) {
                double currentDist = Utils.DistSqr(staticEntity, source.Position.X, source.Position.Y);
                if (currentDist > maxDistSqr) continue;
                dist.Add(staticEntity, currentDist);
            }
        }
        foreach (SimpleEntity entity in Entities.Values.Where(entity => include(entity))) {
            double currentDist = Utils.DistSqr(entity, source.Position.X, source.Position.Y);
            if (currentDist > maxDistSqr) continue;
            dist.Add(entity, currentDist);
        }
        return dist.OrderBy(x => x.Value).Select(x => x.Key);
    }

    internal IEnumerable<SimpleEntity> GetNearbyEntitiesOrdered(float maxDistance, Predicate<SimpleEntity> include, bool includeStatic = true) {
        float maxDistSqr = maxDistance * maxDistance;
        Dictionary<SimpleEntity, double> dist = new Dictionary<SimpleEntity, double>();
        if (includeStatic) {
            foreach (SimpleEntity staticEntity in StaticEntities.Values.Where(entity => include(entity))) {
                if (staticEntity.DistToPlayerSqr > maxDistSqr) continue;
                dist.Add(staticEntity, staticEntity.DistToPlayerSqr);
            }
        }
        foreach (SimpleEntity entity in Entities.Values.Where(entity => include(entity))) {
            if (entity.DistToPlayerSqr > maxDistSqr) continue;
            dist.Add(entity, entity.DistToPlayerSqr);
        }
        return dist.OrderBy(x => x.Value).Select(x => x.Key);
    }

    internal IEnumerable<SimpleEntity> GetNearbyEntitiesOrdered(SimpleEntity source, float maxDistance, bool includeStatic = true) {
        float maxDistSqr = maxDistance * maxDistance;
        Dictionary<SimpleEntity, double> dist = new Dictionary<SimpleEntity, double>();
        if (includeStatic) {
            foreach (SimpleEntity staticEntity in StaticEntities.Values) {
                double currentDist = Utils.DistSqr(staticEntity, source.Position.X, source.Position.Y);
                if (currentDist > maxDistSqr) continue;
                dist.Add(staticEntity, currentDist);
            }
        }
        foreach (SimpleEntity entity in Entities.Values) {
            double currentDist = Utils.DistSqr(entity, source.Position.X, source.Position.Y);
            if (currentDist > maxDistSqr) continue;
            dist.Add(entity, currentDist);
        }
        return dist.OrderBy(x => x.Value).Select(x => x.Key);
    }

    internal IEnumerable<SimpleEntity> GetNearbyEntitiesOrdered(float maxDistance, bool includeStatic = true) {
        float maxDistSqr = maxDistance * maxDistance;
        Dictionary<SimpleEntity, double> dist = new Dictionary<SimpleEntity, double>();
        if (includeStatic) {
            foreach (SimpleEntity staticEntity in StaticEntities.Values) {
                if (staticEntity.DistToPlayerSqr > maxDistSqr) continue;
                dist.Add(staticEntity, staticEntity.DistToPlayerSqr);
            }
        }
        foreach (SimpleEntity entity in Entities.Values) {
            if (entity.DistToPlayerSqr > maxDistSqr) continue;
            dist.Add(entity, entity.DistToPlayerSqr);
        }
        return dist.OrderBy(x => x.Value).Select(x => x.Key);
    }

    internal IEnumerable<SimpleEntity> GetAllEntitiesOrdered(Predicate<SimpleEntity> include, bool includeStatic = true) {
        Dictionary<SimpleEntity, double> dist = new Dictionary<SimpleEntity, double>();
        if (includeStatic)
            foreach (SimpleEntity staticEntity in StaticEntities.Values.Where(entity => include(entity))) {
                dist.Add(staticEntity, staticEntity.DistToPlayerSqr);
            }
        foreach (SimpleEntity entity in Entities.Values.Where(entity => include(entity))) {
            dist.Add(entity, entity.DistToPlayerSqr);
        }
        return dist.OrderBy(x => x.Value).Select(x => x.Key);
    }

    /// <summary>
    /// Determines whether the specified position will allow for pathing.
    /// </summary>
    internal bool Passable(IntPosition pos) {
        // A position with no Unity tile, or whose ground is flagged NoWalk, blocks movement.
        // Positions outside the map are therefore never passable.
        if (TileMap.GetTile((UnityEngine.Vector3Int)pos) == null || GetTile(pos).NoWalk) {
            return false;
        }
        // A non-full wall still blocks if its object description occupies the square.
        if (Walls.ContainsKey(pos) && Walls[pos].ObjectDesc.OccupySquare) {
            return false;
        }
        return !FullWallPresent(pos);
    }

    /// <summary>
    /// Determines whether the specified position with a given bounding box size will allow for pathing.
    /// </summary>
    internal bool Passable(Position pos, float boundingBoxSize) {
        // Checks the four corners of the box around pos. Each corner is floored to a tile. For
        // example, pos (5.9, 5.5) with size 0.3 tests tiles (6,5), (5,5), (5,5) and (6,5), so the
        // box reaching into column 6 is caught.
        Position corner = new Position(pos.X + boundingBoxSize, pos.Y - boundingBoxSize);
        if (!Passable(corner.ToIntFloor())) {
            return false;
        }

        corner = new Position(pos.X - boundingBoxSize, pos.Y - boundingBoxSize);
        if (!Passable(corner.ToIntFloor())) {
            return false;
        }

        corner = new Position(pos.X - boundingBoxSize, pos.Y + boundingBoxSize);
        if (!Passable(corner.ToIntFloor())) {
            return false;
        }

        corner = new Position(pos.X + boundingBoxSize, pos.Y + boundingBoxSize);
        if (!Passable(corner.ToIntFloor())) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gets whether the specified position has a 'full' wall on it.
    /// A 'half' wall does not count as a full wall and will not be returned by this function.
    /// Full walls are walls that occupy a full camera-facing tile space.
    /// </summary>
    internal bool FullWallPresent(IntPosition pos) => Walls.ContainsKey(pos) && Walls[pos] != null && Walls[pos] is not HalfWall;

    /// <summary>
    /// Gets whether the specified position has any sort of wall present.
    /// </summary>
    internal bool WallPresent(IntPosition pos) => Walls.ContainsKey(pos) && Walls[pos] != null;

    /// <summary>
    /// Adds a new wall at the specified position.
    /// If another wall exists at the same place, it will be disposed and overwritten by the new one.
    /// Any tile existing on the TileMap at the specified position will be removed, to avoid empty walls from showing.
    /// </summary>
    internal void AddWall(IntPosition pos, Wall wall) {
        // A replaced wall is disposed before the new one takes its key, so its graphics do not
        // linger.
        if (!Walls.ContainsKey(pos))
            Walls.TryAdd(pos, wall);
        else {
            Walls[pos].Dispose();
            Walls[pos] = wall;
        }
        // The ground tile under a wall is cleared from the Tilemap, so the wall is drawn in its
        // place. Passable then treats the position as blocked because no Unity tile is left there.
        TileMap.SetTile(new Vector3Int(pos.X, pos.Y, 0), null);
    }

    /// <summary>
    /// Sets the client's playerId. This should only ever be called once per instance of the client connecting to the game.
    /// Resuming a connection should use the same playerId, so long as the internal map instance has not been altered by calling <see cref="Dispose"/>.
    /// </summary>
    internal void SetPlayerId(long id) {
        // The id is accepted only once per connection. Dispose resets it to -1, so a reconnect can
        // set it again.
        if (PlayerId == -1) {
            PlayerId = id;
        } else {
            Debug.LogError("The incoming playerID has attempted to be switched! Ignoring request");
        }
    }

    /// <summary>
    /// Adds the specified entity to the map as if it were a regular entity.
    /// This is intended to be used to set the local player entity on the client, as opposed to using <see cref="AddEntity(long, SimpleEntity)"/> and 
    /// trusting that the server-assigned id for the player entity matches the playerId for the client.
    /// </summary>
    internal void AddPlayer(Player player) {
        // The player is accepted only after SetPlayerId and while no player is present. Otherwise
        // the incoming player is disposed, so its objects are not left behind.
        if (Player == null && PlayerId != -1) {
            Player = player;
            // It is keyed by the entity's own Id rather than PlayerId.
            Entities.Add(Player.Id, Player);
            DiscordController.GetInstance.OnPlayerAdded(player.ObjectDesc);
        } else {
            Debug.LogError("A player was added to the map, which already contains a player! Ignoring request and disposing player");
            player.Dispose();
        }
    }

    /// <summary>
    /// Adds a new entity to the map, using the specified id.
    /// If an entity already exists with the same id, that entity will be disposed and overwritten by the new one.
    /// </summary>
    internal void AddEntity(long id, SimpleEntity entity) {
        if (!Entities.ContainsKey(id)) {
            Entities.Add(id, entity);
            if (entity.ObjectDesc.Interactable) {
                Interactables.Add(entity);
            }
        } else {
            // RemoveEntity disposes the old entity and drops it from Interactables before the new
            // one is added, so no stale reference stays in either set.
            RemoveEntity(id);
            Entities.Add(id, entity);
            if (entity.ObjectDesc.Interactable) {
                Interactables.Add(entity);
            }
        }
    }

    /// <summary>
    /// Removes the entity with the specified id.
    /// The entity will be disposed.
    /// </summary>
    internal void RemoveEntity(long id) {
        if (Entities.TryGetValue(id, out SimpleEntity dispEntity)) {
            // A character that can vanish plays its vanish coroutine instead of being disposed
            // here. It is still removed from the map at once, so lookups no longer find it while
            // it fades out.
            if (dispEntity is Character disposingCharacter && disposingCharacter.CanVanish()) {
                dispEntity.CoroutineLoader.StopAllCoroutines();
                dispEntity.CoroutineLoader.StartCoroutine(disposingCharacter.Vanish());
            } else {
                dispEntity.Dispose();
            }
            Entities.Remove(id);
            if (dispEntity.ObjectDesc.Interactable) {
                Interactables.Remove(dispEntity);
            }
        }
    }

    /// <summary>
    /// Adds a new static entity to the map, using the specified position as a dictionary key.
    /// If an entity already exists at the same position, that entity will be disposed and overwritten by the new one.
    /// </summary>
    /// <param name="pos">The absolute position of the entity.</param>
    /// <param name="entity">The static entity instance to track.</param>
    internal void AddStatic(IntPosition pos, SimpleEntity entity) {
        if (!StaticEntities.ContainsKey(pos)) {
            StaticEntities.Add(pos, entity);
            if (entity.ObjectDesc.Interactable) {
                Interactables.Add(entity);
            }
            // New statics start active whatever their distance. The next RenderStaticView hides
            // them if they are out of range.
            ActiveStatics.Add(entity);
        } else {
            RemoveStatic(pos);
            StaticEntities.Add(pos, entity);
            if (entity.ObjectDesc.Interactable) {
                Interactables.Add(entity);
            }
            ActiveStatics.Add(entity);
        }
    }

    /// <summary>
    /// Removes the static entity with the specified position, or the wall at that position if there is no static entity.
    /// The removed entity will be disposed.
    /// </summary>
    internal Entity RemoveStatic(IntPosition pos) {
        // Statics take precedence. A wall at the same position is removed only when no static
        // entity is there. The return value is null when neither exists.
        if (StaticEntities.TryGetValue(pos, out SimpleEntity dispEntity)) {
            if (dispEntity is Character disposingCharacter && disposingCharacter.CanVanish()) {
                dispEntity.CoroutineLoader.StopAllCoroutines();
                dispEntity.CoroutineLoader.StartCoroutine(disposingCharacter.Vanish());
            } else {
                dispEntity.Dispose();
            }
            StaticEntities.Remove(pos);
            if (dispEntity.ObjectDesc.Interactable) {
                Interactables.Remove(dispEntity);
            }
            ActiveStatics.Remove(dispEntity);
            return dispEntity;
        } else if (Walls.TryRemove(pos, out Wall wall)) {
            wall.Dispose();
            return wall;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Adds a new projectile to the map, using the specified object id with owner id as a dictionary key.
    /// Projectiles are unique per player, but not per server, thus the duplication of owner and object ids during key creation.
    /// If a projectile already exists with the same id, that projectile will be disposed and overwritten by the new one.
    /// </summary>
    internal void AddProjectile(Tuple<long, byte> id, Projectile proj) {
        if (!Projectiles.ContainsKey(id)) {
            Projectiles.Add(id, proj);
        } else {
            Projectiles[id].Dispose();
            Projectiles[id] = proj;
        }
    }

    /// <summary>
    /// Removes the projectile with the specified object and owner id.
    /// The removed projectile will be disposed.
    /// </summary>
    internal void RemoveProjectile(Tuple<long, byte> id) {
        // The id must be present, because the dictionary indexer throws if it is missing.
        Projectiles[id].Dispose();
        Projectiles.Remove(id);
    }

    /// <summary>
    /// To be invoked when the game is reset by a network reconnect. Resets all map state variables, clears recent chat and
    /// sends a new Hello message to the server.
    /// </summary>
    internal void OnReconnect(int GameId) {
        // State is torn down before Hello is sent, so no data from the new session lands in the
        // old collections.
        Dispose();
        RecentChatHandler.Clear();
        CameraScript.CurrentNetwork.SendMessage(new Networking.Hello() {
            GUID = InterSceneData.Username,
            GameId = GameId,
            Password = InterSceneData.Password,
            BuildVersion = CameraScript.FULL_BUILD,
            MapInfo = Array.Empty<byte>()
        });
    }

    /// <summary>
    /// Disposes and clears all entities off the current map.
    /// </summary>
    public void Dispose() {
        // The camera rotation is reset before anything else, so the cleared map is shown at the
        // default angle.
        if (CameraScript.PlayerMovement != null) {
            CameraScript.PlayerMovement.ResetRotation();
        }

        MinimapHandler.GetInstance.Clear();
        manager.GameLoader.OnReconnect();
        foreach (KeyValuePair<long, SimpleEntity> entity in Entities) {
            entity.Value.Dispose();
        }
        // The collections are replaced rather than cleared. Any lazy query still holding an old
        // dictionary keeps enumerating the disposed entities, not the new ones.
        Entities = new Dictionary<long, SimpleEntity>();
        foreach (KeyValuePair<IntPosition, SimpleEntity> entity in StaticEntities) {
            entity.Value.Dispose();
        }
        StaticEntities = new Dictionary<IntPosition, SimpleEntity>();
        ActiveStatics = new HashSet<SimpleEntity>();
        foreach (KeyValuePair<IntPosition, Wall> wall in Walls) {
            wall.Value.Dispose();
        }
        Walls = new ConcurrentDictionary<IntPosition, Wall>();
        foreach (Projectile projectile in Projectiles.Values) {
            projectile.Dispose();
        }
        Projectiles = new Dictionary<Tuple<long, byte>, Projectile>();
        Interactables = new HashSet<SimpleEntity>();
        TileMap.ClearAllTiles();
        Tiles = new ConcurrentDictionary<IntPosition, GroundDescription>();
        Player = null;
        // Setting PlayerId back to -1 lets SetPlayerId and AddPlayer accept the new session's
        // player after a reconnect.
        PlayerId = -1;
        ParticleHandler.StopAll();
        // A full collection is forced here, so the large number of released objects is reclaimed
        // during the reconnect rather than later in gameplay.
        GC.Collect();
    }
}
