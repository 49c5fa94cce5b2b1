/*
 * Draws a minimap. OnMapInfo creates a transparent texture with one pixel per tile. OnUpdate
 * paints tiles and static objects into it and gives each new dynamic object a pooled, coloured
 * marker. Each frame, Update scales and positions the map and markers around the player set by
 * SetPlayer. Markers are kept in objects, keyed by object id, and go back to objectPool when
 * removed or on Clear. OnUpdate needs the texture made by OnMapInfo, which Clear destroys.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MinimapHandler : MonoBehaviour, IInitializable
{
    internal static MinimapHandler GetInstance;

    [SerializeField] private RawImage output;

    private Texture2D mapTexture;

    private readonly Dictionary<long, GameObject> objects = new Dictionary<long, GameObject>();
    /// <summary>
    /// Inactive marker objects kept for reuse, so markers are not created and destroyed as objects
    /// come and go.
    /// </summary>
    private readonly List<GameObject> objectPool = new List<GameObject>();

    private Player player;

    public void Initialize()
    {
        if (GetInstance == null)
            GetInstance = this;
        else
            Debug.LogWarning("Only one MinimapHandler should be active at once");

        for (int i = 0; i < 10; i++) //start with 10 in object pool
        {
            objectPool.Add(CreateDefaultObject());
        }
    }

    private GameObject CreateDefaultObject()
    {
        GameObject obj = new GameObject("MinimapObject");
        RawImage image = obj.AddComponent<RawImage>();
        // A one-unit square whose on-screen size comes from the scale set in Update.
        image.rectTransform.sizeDelta = new Vector2(1, 1);
        obj.transform.SetParent(output.transform);
        GameObjectUtils.SetScale(image.gameObject, Vector3.one);
        obj.SetActive(false);
        return obj;
    }

    private GameObject GetObjectFromPool()
    {
        if (objectPool.Count > 0)
        {
            // Takes the first pooled object; when the pool is empty, a fresh one is built instead.
            GameObject obj = objectPool.First();
            objectPool.Remove(obj);
            obj.SetActive(true);
            return obj;
        }
        else
        {
            return CreateDefaultObject();
        }
    }

    private void ReturnObjectToPool(GameObject go)
    {
        go.SetActive(false);
        objectPool.Add(go);
    }

    internal void SetPlayer(Player p) => player = p;

    internal void OnMapInfo(Networking.MapInfo packet)
    {
        mapTexture = new Texture2D(packet.Width, packet.Height, TextureFormat.RGBA32, false)
        {
            filterMode = FilterMode.Point
        };
        Color32[] colors = new Color32[packet.Width * packet.Height];
        Color32 clr = UnityEngine.Color.clear;
        // Starts fully transparent, so tiles not yet received draw nothing.
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = clr;
        }
        mapTexture.SetPixels32(colors);
        mapTexture.Apply();
        // The RawImage is sized to the map, so one UI unit equals one tile before scaling.
        output.rectTransform.sizeDelta = new Vector2(packet.Width, packet.Height);
        output.texture = mapTexture;
    }

    internal void OnUpdate(Networking.Update packet)
    {
        // SetPixel only stages pixels; one Apply after both loops uploads them, and only when
        // something was drawn.
        bool redraw = packet.Tiles.Length > 0;
        for (int i = 0; i < packet.Tiles.Length; i++)
        {
            TileData tile = packet.Tiles[i];
            GroundDescription desc = GameManager.GetInstance.GameData.tiles[tile.Tile];
            mapTexture.SetPixel(tile.X, tile.Y, desc.AverageColors[0]);
        }

        for (int i = 0; i < packet.NewStatics.Length; i++)
        {
            ObjectDef staticDef = packet.NewStatics[i];
            ObjectDescription desc = GameManager.GetInstance.GameData.objects[staticDef.ObjectType];
            // Top colours take priority over plain ones; a static with neither leaves its pixel
            // unchanged.
            if (desc.AverageTopColors.Count > 0)
            {
                mapTexture.SetPixel((int)staticDef.Stats.Pos.X, (int)staticDef.Stats.Pos.Y, desc.AverageTopColors[0]);
                redraw = true;
            }
            else
            if (desc.AverageColors.Count > 0)
            {
                mapTexture.SetPixel((int)staticDef.Stats.Pos.X, (int)staticDef.Stats.Pos.Y, desc.AverageColors[0]);
                redraw = true;
            }
        }
        if (redraw)
            mapTexture.Apply();

        for (int i = 0; i < packet.NewObjects.Length; i++)
        {
            ObjectDescription desc = GameManager.GetInstance.GameData.objects[packet.NewObjects[i].ObjectType];
            GameObject obj = GetObjectFromPool();
            RawImage image = obj.GetComponent<RawImage>();
            // Enemies are red. Players are purple when their first AccountId stat is locked and
            // yellow otherwise. Everything else is blue.
            if (desc.Enemy)
            {
                image.color = Color.red;
            }
            else
            if (desc.Class.Equals("Player"))
            {
                int[] accountIds = packet.NewObjects[i].Stats.Stats.Where(x => x.Key == StatsType.AccountId).Select(x => (int)x.Value).ToArray();
                image.color = accountIds.Length > 0 && Networking.AccountListHandler.AccountLocked(accountIds[0])
                    ? GameColors.GILGOR_PURPLE : UnityEngine.Color.yellow;
            }
            else
            {
                image.color = Color.blue;
            }
            // Dictionary.Add throws if this id is already tracked.
            objects.Add(packet.NewObjects[i].Stats.Id, obj);
        }

        for (int i = 0; i < packet.RemovedObjectIds.Length; i++)
        {
            GameObject obj;
            // Ids with no marker are ignored.
            if (objects.TryGetValue(packet.RemovedObjectIds[i], out obj))
            {
                ReturnObjectToPool(obj);
                objects.Remove(packet.RemovedObjectIds[i]);
            }
        }
    }

    private void Update()
    {
        if (player == null)
            return;

        GameObjectUtils.SetScale(output.gameObject, CameraScript.MiniMapViewDistance, CameraScript.MiniMapViewDistance, 0);
        // Offsets the map by the player's distance from the map centre times the view distance.
        // With distance 4 and a player at (30, 20) on a 100 by 80 map: (30 - 50, 20 - 40) × 4 =
        // (-80, -80).
        GameObjectUtils.MoveLocal(output.gameObject, (player.RenderedPosition - output.rectTransform.sizeDelta / 2) * CameraScript.MiniMapViewDistance);

        foreach (var obj in objects)
        {
            SimpleEntity entity = player.Manager.Map.Entities[obj.Key];
            // Each marker is scaled by 10 divided by the view distance, cancelling the parent's
            // scale so it stays 10 units across. At distance 4 that scale is 2.5, and 2.5 × 4 =
            // 10.
            GameObjectUtils.SetScale(obj.Value, 10f / CameraScript.MiniMapViewDistance, 10f / CameraScript.MiniMapViewDistance, 0);
            GameObjectUtils.MoveLocal(obj.Value, entity.RenderedPosition - output.rectTransform.sizeDelta / 2);
        }
    }

    internal void Clear()
    {
        foreach (var obj in objects)
        {
            // Destroy frees the texture, which dropping the reference alone would not release.
            ReturnObjectToPool(obj.Value);
        }
        objects.Clear();
        Destroy(mapTexture);
        mapTexture = null;
    }
}
