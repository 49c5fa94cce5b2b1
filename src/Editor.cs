/*
 * Runs a Unity map editor with ground, object and region layers, each a tilemap mirrored by a
 * cell-keyed dictionary. Start builds a clickable palette per layer. Each frame, Update selects
 * palette entries on click and, with the pointer off the UI, paints, erases or picks the cell
 * under it, or pans and zooms the camera. The selected entry name, the current layer and the draw
 * mode are shared state, and the two buttons cycle the layer and the mode. Save writes the
 * dictionaries as JSON holding deduplicated cells and zlib-compressed indices, and LoadJSON
 * rebuilds the layers from that file through the same setters.
 */
using Ionic.Zlib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class Editor : MonoBehaviour
{
    /// <summary>
    /// Region kinds painted on the region layer. Save writes them by name and LoadJSON parses names
    /// back, so renaming a member changes the file contents but reordering does not. The palette
    /// lists them in declaration order and skips None, which stands for no region.
    /// </summary>
    internal enum TileRegion : byte
    {
        None,
        Spawn,
        Realm_Portals,
        Store_1,
        Store_2,
        Store_3,
        Store_4,
        Store_5,
        Store_6,
        Vault,
        Loot,
        Defender,
        Hallway,
        Enemy,
        Hallway_1,
        Hallway_2,
        Hallway_3,
        Store_7,
        Store_8,
        Store_9,
        Gifting_Chest,
        Store_10,
        Store_11,
        Store_12,
        Store_13,
        Store_14,
        Store_15,
        Store_16,
        Store_17,
        Store_18,
        Store_19,
        Store_20,
        Store_21,
        Store_22,
        Store_23,
        Store_24,
        Item_Spawn_Point,
        Store_25,
        Store_26,
        Store_27,
        Store_28,
        Store_29,
        Store_30,
        QuestMonsterRegion,
        Store_32,
        Store_33,
        Store_34,
        Store_35,
        Store_36,
        Store_37,
        Store_38,
        Store_39,
        Store_40,
        Supporter_Region,
        Door
    }

    public Button DrawButton;
    public GameObject tooltip;
    public Button ModeButton;

    public InputField SearchField;
    private EmbeddedData data;

    private Tilemap groundTileMap;
    private Tilemap objectTileMap;
    private Tilemap regionTileMap;

    /// <summary>
    /// Cell-keyed record of what has been painted on each layer. SetTile, SetObject and SetRegion
    /// keep these in step with the tilemaps, and Save reads only these, not the tilemaps.
    /// </summary>
    private Dictionary<Vector3Int, ObjectDescription> mapObjects;
    private Dictionary<Vector3Int, GroundDescription> mapTiles;
    private Dictionary<Vector3Int, TileRegion> mapRegions;
    /// <summary>
    /// Palette entries per layer. Each entry's GameObject name is the value that selected holds:
    /// the ground type number as text, the object name, or the region name.
    /// </summary>
    private List<GameObject> tiles;
    private List<GameObject> objects;
    private List<GameObject> regions;
    /// <summary>
    /// Random colour chosen per region in Start and reused when painting, so map cells match their
    /// palette swatch.
    /// </summary>
    private Dictionary<TileRegion, Color> regionColors;

    /// <summary>
    /// Name of the chosen palette entry, or null. While it is null, Draw mode paints nothing.
    /// </summary>
    private string selected;
    private List currentType;
    private DrawMode currentDrawMode;

    // Start is called before the first frame update
    private void Start()
    {
        SearchField.onValueChanged.AddListener((a) => { OnSearchChanged(); });

        ModeButton.onClick.AddListener(() => { OnModeButtonClicked(); });

        DrawButton.onClick.AddListener(() => { OnDrawButtonClicked(); });

        groundTileMap = GameObject.Find("GroundTilemap").GetComponent<Tilemap>();
        objectTileMap = GameObject.Find("ObjectTilemap").GetComponent<Tilemap>();
        regionTileMap = GameObject.Find("RegionTilemap").GetComponent<Tilemap>();

        data = new EmbeddedData(groundTileMap);
        tiles = new List<GameObject>();
        objects = new List<GameObject>();
        regions = new List<GameObject>();
        mapObjects = new Dictionary<Vector3Int, ObjectDescription>();
        mapTiles = new Dictionary<Vector3Int, GroundDescription>();
        mapRegions = new Dictionary<Vector3Int, TileRegion>();
        regionColors = new Dictionary<TileRegion, Color>();

        tooltip.SetActive(false);

        // Palette entries sit in three columns at x −40, 0 and 40, with rows 40 units apart going
        // down from y 164. For example, i = 4 lands in column 1 (x 0) and row 1 (y 124).
        int i = 0;
        foreach (GroundDescription groundDesc in data.tiles.Values.Where(x => x.Name != "Nothing"))
        {
            // Ground entries are named by their numeric type so Update and OnSearchChanged can
            // parse the name back into a data.tiles key.
            GameObject holder = new GameObject(groundDesc.ObjectType.ToString());
            holder.transform.parent = GameObject.Find("TileContent").transform;
            holder.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - (i / 3 * 40), 0);
            i++;

            holder.SetScale(Vector3.one);
            // The outer 34-pixel image is the frame that turns green when selected. The inner
            // 32-pixel image shows the texture and ignores raycasts, so clicks land on the named
            // holder.
            Image img = holder.AddComponent<Image>();
            img.rectTransform.sizeDelta = new Vector2(34, 34);
            tiles.Add(holder);

            GameObject bg = new GameObject("Image");
            bg.transform.parent = holder.transform;
            bg.MoveLocal(Vector3.zero);
            bg.SetScale(Vector3.one);
            // The ground texture is a tile, not a sprite, so it is placed at the origin cell to
            // read its sprite back. The cell is cleared again after the loop.
            groundTileMap.SetTile(Vector3Int.zero, groundDesc.Textures[0]);
            img = bg.AddComponent<Image>();
            img.sprite = groundTileMap.GetSprite(Vector3Int.zero);
            img.rectTransform.sizeDelta = new Vector2(32, 32);
            img.raycastTarget = false;
        }
        groundTileMap.SetTile(Vector3Int.zero, null);

        i = 0;
        foreach (ObjectDescription objectDesc in data.objectsByName.Values)
        {
            GameObject holder = new GameObject(objectDesc.Name);
            holder.transform.parent = GameObject.Find("ObjectContent").transform;
            holder.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - (i / 3 * 40), 0);
            i++;

            holder.SetScale(Vector3.one);
            Image img = holder.AddComponent<Image>();
            img.rectTransform.sizeDelta = new Vector2(34, 34);
            objects.Add(holder);

            GameObject bg = new GameObject("Image");
            bg.transform.parent = holder.transform;
            bg.MoveLocal(Vector3.zero);
            bg.SetScale(Vector3.one);
            img = bg.AddComponent<Image>();
            img.sprite = objectDesc.Textures[0];
            img.rectTransform.sizeDelta = new Vector2(32, 32);
            img.raycastTarget = false;
        }

        i = 0;
        foreach (TileRegion value in Enum.GetValues(typeof(TileRegion)))
        {
            if (value == TileRegion.None)
                continue;

            GameObject holder = new GameObject(value.ToString());
            holder.transform.parent = GameObject.Find("RegionContent").transform;
            holder.MoveLocal(i % 3 == 0 ? -40 : i % 3 == 1 ? 0 : 40, 164 - (i / 3 * 40), 0);
            i++;

            holder.SetScale(Vector3.one);
            Image img = holder.AddComponent<Image>();
            img.rectTransform.sizeDelta = new Vector2(34, 34);
            regions.Add(holder);

            GameObject bg = new GameObject("Image");
            bg.transform.parent = holder.transform;
            bg.MoveLocal(Vector3.zero);
            bg.SetScale(Vector3.one);
            img = bg.AddComponent<Image>();
            // Full saturation and a brightness between 0.5 and 1 keep region swatches from being
            // grey or near black.
            img.color = UnityEngine.Random.ColorHSV(0, 1, 1, 1, 0.5f, 1);
            img.rectTransform.sizeDelta = new Vector2(32, 32);
            img.raycastTarget = false;
            regionColors.Add(value, img.color);
        }

        // Starts in ground and draw mode. SetList then shows only the ground palette and hides the
        // region tilemap.
        currentType = List.Ground;
        currentDrawMode = DrawMode.Draw;
        SetList();
    }

    private void Update()
    {
        // Raycasts the UI under the mouse. An empty hit list means the pointer is over the map,
        // which gates painting and camera movement below.
        PointerEventData pointerData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        // Holding the button paints every frame, so dragging fills each cell the cursor passes
        // over.
        if (Input.GetMouseButton(0) && results.Count == 0)
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0;
            // The cell is found with the ground grid, and the same coordinates are used for all
            // three layers.
            Vector3Int gridPos = groundTileMap.WorldToCell(mousePos);
            if (currentDrawMode == DrawMode.Draw && selected != null)
            {
                switch (currentType)
                {
                    case List.Ground:
                        // Ground selections are type numbers as text, while object and region
                        // selections are names.
                        SetTile(gridPos, data.tiles[selected.UShortParseFast()]);
                        break;

                    case List.Object:
                        SetObject(gridPos, data.objectsByName[selected]);
                        break;

                    case List.Region:
                        SetRegion(gridPos, (TileRegion)Enum.Parse(typeof(TileRegion), selected));
                        break;
                }
            }
            else if (currentDrawMode == DrawMode.Erase)
            {
                switch (currentType)
                {
                    case List.Ground:
                        SetTile(gridPos, null);
                        break;

                    case List.Object:
                        SetObject(gridPos, null);
                        break;

                    case List.Region:
                        SetRegion(gridPos, TileRegion.None);
                        break;
                }
            }
            else if (currentDrawMode == DrawMode.Select)
            {
                switch (currentType)
                {
                    case List.Ground:
                        selected = groundTileMap.GetTile(gridPos) != null ? groundTileMap.GetTile(gridPos).name : selected;
                        break;

                    case List.Object:
                        selected = objectTileMap.GetTile(gridPos) != null ? objectTileMap.GetTile(gridPos).name : selected;
                        break;

                    case List.Region:
                        selected = regionTileMap.GetTile(gridPos) != null ? regionTileMap.GetTile(gridPos).name : selected;
                        break;
                }

                // The palette highlight moves to the picked entry, and the mode drops back to Draw
                // so the next click paints with it.
                foreach (GameObject entry in GetCurrentList())
                    entry.GetComponent<Image>().color = (entry.name == selected ? Color.green : Color.white);
                currentDrawMode = DrawMode.Draw;
                DrawButton.GetComponentInChildren<Text>().text = currentDrawMode.ToString();
            }
        }

        // A fresh click on an entry of the current palette selects it, and hits on other UI are
        // skipped. All frames are reset to white before the hit one turns green.
        if (Input.GetMouseButtonDown(0))
            for (int i = 0; i < results.Count; i++)
            {
                if (!GetCurrentList().Contains(results[i].gameObject))
                    continue;
                Image img = results[i].gameObject.GetComponent<Image>();
                foreach (GameObject g in GetCurrentList())
                    g.GetComponent<Image>().color = Color.white;
                img.color = Color.green;
                selected = results[i].gameObject.name;
            }

        // Walks the hits in order: other UI hides the tooltip, and the first palette entry shows
        // it at the pointer and stops the walk. Ground entries show the description name rather
        // than the numeric entry name.
        for (int i = 0; i < results.Count; i++)
        {
            if (!GetCurrentList().Contains(results[i].gameObject))
            {
                tooltip.SetActive(false);
                continue;
            }
            tooltip.Move(Input.mousePosition);
            tooltip.GetComponentInChildren<Text>(true).text = (currentType == List.Ground ? data.tiles[results[i].gameObject.name.UShortParseFast()].Name : results[i].gameObject.name);
            tooltip.SetActive(true);
            break;
        }

        if (results.Count == 0)
        {
            // Axis input pans by half its value per frame. The scroll wheel subtracts frame time ×
            // scroll × 2000 from the orthographic size, clamped to 5..250, so a scroll of 0.1 at
            // 0.016 s shrinks the size by 3.2 and zooms in.
            gameObject.transform.Translate(new Vector2(Input.GetAxis("Horizontal") / 2, Input.GetAxis("Vertical") / 2));
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
                gameObject.transform
                          .GetComponent<Camera>()
                          .orthographicSize = Mathf.Clamp(gameObject.transform.GetComponent<Camera>().orthographicSize - (Time.deltaTime * Input.GetAxis("Mouse ScrollWheel") * 2000), 5, 250);
        }
    }

    /// <summary>
    /// Filters the current palette by case-insensitive substring and reflows the visible entries
    /// into the grid so they pack without gaps. Region entries keep an empty name, so they stay
    /// visible only while the search text is blank.
    /// </summary>
    public void OnSearchChanged()
    {
        int j = 0;
        foreach (GameObject entry in GetCurrentList())
        {
            string name = string.Empty;
            switch (currentType)
            {
                case List.Ground:
                    name = data.tiles[entry.name.UShortParseFast()].Name;
                    break;

                case List.Object:
                    name = entry.name;
                    break;
            }

            entry.SetActive(name.ToLower().Contains(SearchField.text.ToLower()) || SearchField.text.IsNullOrWhiteSpace());
            if (entry.activeSelf)
            {
                entry.MoveLocal(j % 3 == 0 ? -40 : j % 3 == 1 ? 0 : 40, 164 - (j / 3 * 40), 0);
                j++;
            }
        }
    }

    /// <summary>
    /// Shows only the current layer's palette, shows the region tilemap only in Region mode, and
    /// reapplies the search so the layout fits the filter.
    /// </summary>
    private void SetList()
    {
        foreach (GameObject entry in tiles.Concat(objects).Concat(regions))
            entry.SetActive(false);
        foreach (GameObject entry in GetCurrentList())
            entry.SetActive(true);
        regionTileMap.gameObject.SetActive(currentType == List.Region);
        OnSearchChanged();
    }

    /// <summary>
    /// Falls back to the ground palette for any other value.
    /// </summary>
    private List<GameObject> GetCurrentList()
    {
        switch (currentType)
        {
            case List.Ground:
                return tiles;

            case List.Object:
                return objects;

            case List.Region:
                return regions;
        }
        return tiles;
    }

    /// <summary>
    /// Cycles Ground, Object, Region and back, and relabels the button.
    /// </summary>
    private void OnModeButtonClicked()
    {
        switch (currentType)
        {
            case List.Ground:
                currentType = List.Object;
                break;

            case List.Object:
                currentType = List.Region;
                break;

            case List.Region:
                currentType = List.Ground;
                break;
        }
        ModeButton.GetComponentInChildren<Text>().text = currentType.ToString();
        // A selection names an entry of the old palette, so it does not carry over.
        selected = null;
        SetList();
    }

    /// <summary>
    /// Cycles Draw, Erase, Select and back. Update also returns to Draw after a Select pick.
    /// </summary>
    private void OnDrawButtonClicked()
    {
        switch (currentDrawMode)
        {
            case DrawMode.Draw:
                currentDrawMode = DrawMode.Erase;
                break;

            case DrawMode.Erase:
                currentDrawMode = DrawMode.Select;
                break;

            case DrawMode.Select:
                currentDrawMode = DrawMode.Draw;
                break;
        }
        DrawButton.GetComponentInChildren<Text>().text = currentDrawMode.ToString();
    }

    /// <summary>
    /// Shared by painting, erasing and LoadJSON. A null description removes the cell from mapTiles,
    /// and any other description replaces or adds it.
    /// </summary>
    private void SetTile(Vector3Int pos, GroundDescription desc)
    {
        if (mapTiles.ContainsKey(pos))
        {
            if (desc == null)
                mapTiles.Remove(pos);
            else
                mapTiles[pos] = desc;
        }
        else if (desc != null)
            mapTiles.Add(pos, desc);

        // A null description, or one without a first texture, clears the cell on the tilemap.
        if (desc?.Textures[0] == null)
            groundTileMap.SetTile(pos, null);
        else
        {
            TileBase tile = desc.Textures[0];
            // The tile is named after the ground type number, so a Select pick returns a value
            // that matches a ground palette entry.
            tile.name = desc.ObjectType.ToString();
            groundTileMap.SetTile(pos, tile);
        }
    }

    /// <summary>
    /// Follows the same dictionary rule as SetTile. Each placed object gets its own new
    /// CustomTileBase carrying the object's first texture and name.
    /// </summary>
    private void SetObject(Vector3Int pos, ObjectDescription desc)
    {
        if (mapObjects.ContainsKey(pos))
        {
            if (desc == null)
                mapObjects.Remove(pos);
            else
                mapObjects[pos] = desc;
        }
        else if (desc != null)
            mapObjects.Add(pos, desc);

        if (desc != null)
        {
            CustomTileBase tile = (CustomTileBase)ScriptableObject.CreateInstance(typeof(CustomTileBase));
            tile.sprite = desc.Textures[0];
            // Textures from the Walls file are drawn at 8 pixels per unit instead of 32, so the
            // same sprite covers four times the width and height on the grid.
            tile.pixelsPerUnit = (desc.Texture.File == "Walls" ? 8 : 32);
            tile.name = desc.Name;
            objectTileMap.SetTile(pos, tile);
        }
        else
            objectTileMap.SetTile(pos, null);
    }

    /// <summary>
    /// None means no region and removes the cell. Other values are stored and drawn in the palette
    /// colour at alpha 0.5, so the ground beneath stays visible.
    /// </summary>
    private void SetRegion(Vector3Int pos, TileRegion region)
    {
        if (mapRegions.ContainsKey(pos))
        {
            if (region == TileRegion.None)
                mapRegions.Remove(pos);
            else
                mapRegions[pos] = region;
        }
        else if (region != TileRegion.None)
            mapRegions.Add(pos, region);

        if (region != TileRegion.None)
        {
            CustomTileBase tile = (CustomTileBase)ScriptableObject.CreateInstance(typeof(CustomTileBase));
            tile.color = new Color(regionColors[region].r, regionColors[region].g, regionColors[region].b, 0.5f);
            // Naming the tile after the region lets a Select pick feed Enum.Parse in Update's Draw
            // branch.
            tile.name = region.ToString();
            regionTileMap.SetTile(pos, null);
            regionTileMap.SetTile(pos, tile);
        }
        else
            regionTileMap.SetTile(pos, null);
    }

    /// <summary>
    /// Replaces the whole map with Current.json. Every layer and dictionary is emptied first, then
    /// the file's cell palette is resolved and each cell is painted through the same setters the
    /// mouse uses.
    /// </summary>
    public void LoadJSON()
    {
        objectTileMap.ClearAllTiles();
        mapObjects.Clear();
        groundTileMap.ClearAllTiles();
        mapTiles.Clear();
        regionTileMap.ClearAllTiles();
        mapRegions.Clear();

        string path = Application.dataPath + "/Resources/Maps/Current.json";
        Json_dat dat = JsonConvert.DeserializeObject<Json_dat>(File.ReadAllText(path));
        // This local byte array hides the data field, so lookups below go through this.data.
        byte[] data = ZlibStream.UncompressBuffer(dat.data);

        // Resolves each palette entry to a TerrainTile keyed by its index. A missing ground
        // becomes Nothing, and an unknown ground is logged and also becomes Nothing. Region names
        // have spaces turned into underscores before parsing, so "Realm Portals" becomes
        // Realm_Portals.
        Dictionary<short, TerrainTile> tiles = new Dictionary<short, TerrainTile>();
        for (int i = 0; i < dat.dict.Length; i++)
        {
            Loc t = dat.dict[i];
            if (t.ground == null)
                t.ground = "Nothing";
            if (!this.data.id2type_tile.TryGetValue(t.ground, out ushort tileId))
            {
                Debug.LogError("ERROR loading ground: '" + t.ground + "' whilst converting a json map. Converting to Nothing");
                t.ground = "Nothing";
                this.data.id2type_tile.TryGetValue(t.ground, out tileId);
            }
            tiles[(short)i] = new TerrainTile
            {
                TileId = tileId,
                TileObj = (t.obj == null ? string.Empty : t.obj.id ?? string.Empty),
                Name = (t.obj == null ? string.Empty : t.obj.name ?? string.Empty),
                Region = (t.region == null ? TileRegion.None : (TileRegion)Enum.Parse(typeof(TileRegion), t.region.Replace(' ', '_')))
            };
        }

        // The data holds one palette index per cell, written by Save as a short, read row by row
        // with x varying fastest. Cells are placed from (0, 0) to (width−1, height−1), whatever
        // offset the map had when saved.
        TerrainTile[,] mapData = new TerrainTile[dat.width, dat.height];
        using (NReader reader = new NReader(new MemoryStream(data)))
            for (int y = 0; y < dat.height; y++)
                for (int x = 0; x < dat.width; x++)
                {
                    mapData[x, y] = tiles[reader.ReadInt16()];
                    // Nothing ground is skipped, and objects are placed only when their id names a
                    // known object.
                    if (this.data.tiles[mapData[x, y].TileId].Name != "Nothing")
                        SetTile(new Vector3Int(x, y, 0), this.data.tiles[mapData[x, y].TileId]);
                    if (mapData[x, y].TileObj != null && this.data.objectsByName.ContainsKey(mapData[x, y].TileObj))
                        SetObject(new Vector3Int(x, y, 0), this.data.objectsByName[mapData[x, y].TileObj]);
                    if (mapData[x, y].Region != TileRegion.None)
                        SetRegion(new Vector3Int(x, y, 0), mapData[x, y].Region);
                }
    }

    /// <summary>
    /// Bounds cover only ground and objects. Regions outside them are dropped on save.
    /// </summary>
    private RectInt GetMapRect()
    {
        // With nothing painted this returns an empty rect, so Save writes a width and height of 0
        // and an empty palette.
        if (mapObjects.Count == 0 && mapTiles.Count == 0)
            return new RectInt();
        int minX = int.MaxValue;
        int minY = int.MaxValue;
        int maxX = int.MinValue;
        int maxY = int.MinValue;
        foreach (Vector3Int pos in mapObjects.Keys.Concat(mapTiles.Keys))
        {
            if (pos.x < minX)
                minX = pos.x;
            if (pos.x > maxX)
                maxX = pos.x;
            if (pos.y < minY)
                minY = pos.y;
            if (pos.y > maxY)
                maxY = pos.y;
        }
        // Size is inclusive: cells at x −2 and 3 give xMin −2 and width 6, so xMax (xMin + width)
        // is one past the last cell.
        return new RectInt(new Vector2Int(minX, minY), new Vector2Int(maxX - minX + 1, maxY - minY + 1));
    }

    /// <summary>
    /// Writes the map inside GetMapRect to Current.json. Each cell becomes a Loc, identical Locs
    /// share one palette slot, and the stream gets that slot's index as a short for every cell, row
    /// by row.
    /// </summary>
    public void Save()
    {
        Json_dat dat;
        RectInt rect = GetMapRect();
        dat.width = rect.width;
        dat.height = rect.height;

        List<Loc> dict = new List<Loc>();
        MemoryStream stream = new MemoryStream();
        NWriter writer = new NWriter(stream);
        for (int y = rect.yMin; y < rect.yMax; y++)
            for (int x = rect.xMin; x < rect.xMax; x++)
            {
                Loc loc = new Loc();
                Vector3Int pos = new Vector3Int(x, y, 0);
                if (mapTiles.ContainsKey(pos))
                    loc.ground = mapTiles[pos].Name;
                // Only the object id is stored; its name stays null.
                if (mapObjects.ContainsKey(pos))
                    loc.obj = new MapObject { id = mapObjects[pos].Name };
                else
                    loc.obj = null;
                if (mapRegions.ContainsKey(pos))
                {
                    Debug.Log(mapRegions[pos].ToString());
                    loc.region = mapRegions[pos].ToString();
                }
                // List.Contains uses Loc's value equality, so identical cells reuse the first
                // slot. For example, a map made only of grass cells yields a one-entry palette
                // with every index 0.
                if (!dict.Contains(loc))
                    dict.Add(loc);
                writer.Write((short)dict.IndexOf(loc));
            }

        dat.dict = dict.ToArray();
        dat.data = ZlibStream.CompressBuffer(stream.ToArray());

        // An existing Current.json is moved into Backups, named by its creation time as a
        // file-time number, before the new file is written.
        string path = Application.dataPath + "/Resources/Maps/Current.json";
        if (File.Exists(path))
        {
            long time = File.GetCreationTime(path).ToFileTime();
            File.Move(path, Application.dataPath + string.Format("/Resources/Maps/Backups/{0}.json", time));
        }
        // Ignoring nulls drops empty ground, object and region fields from each palette entry.
        // LoadJSON reads a missing ground as Nothing.
        File.WriteAllText(path, JsonConvert.SerializeObject(dat, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
    }

    /// <summary>
    /// One cell's stored content: ground name, object and region name, each optional. Equality
    /// compares all three fields, using MapObject's operator for the object, so Save can merge
    /// identical cells.
    /// </summary>
    private struct Loc : IEquatable<Loc>
    {
        public string ground;
        public MapObject obj;

        public string region;

        public static bool operator ==(Loc a, Loc b) => a.Equals(b);

        public static bool operator !=(Loc a, Loc b) => !a.Equals(b);

        public override bool Equals(object obj)
        {
            if (obj.GetType() != GetType())
                return false;
            return Equals((Loc)obj);
        }

        public bool Equals(Loc other) => this.ground == other.ground && this.obj == other.obj && this.region == other.region;

        public override int GetHashCode() => (obj.GetHashCode() / 3) + (region.GetHashCode() / 3) + (ground.GetHashCode() / 3);
    }

    /// <summary>
    /// Resolved form of a palette entry used while loading. Equals compares tile id, object, name
    /// and region.
    /// </summary>
    private struct TerrainTile : IEquatable<TerrainTile>
    {
        public string Name { get; set; }

        public TileRegion Region { get; set; }

        public ushort TileId { get; set; }

        public string TileObj { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public bool Equals(TerrainTile other) =>
                   TileId == other.TileId &&
                   TileObj == other.TileObj &&
                   Name == other.Name &&
                   Region == other.Region;
    }

    private enum DrawMode
    {
        Draw,
        Erase,
        Select
    }

    /// <summary>
    /// Shape of the saved JSON: compressed per-cell indices, the map size in cells, and the palette
    /// those indices refer to.
    /// </summary>
    private struct Json_dat
    {
        public byte[] data;
        public int width;
        public int height;
        public Loc[] dict;
    }

    private enum List
    {
        Ground,
        Object,
        Region
    }
}
