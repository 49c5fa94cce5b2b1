/*
 * Supplies a tilemap tile whose sprite is rebuilt from a stored sprite at a chosen pixels-per-unit
 * with a centred pivot, tinted by a colour, with a blank resource sprite as fallback.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

internal class CustomTileBase : TileBase
{
    internal Color color = Color.white;
    internal float pixelsPerUnit = 32;
    internal Sprite sprite;

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref UnityEngine.Tilemaps.TileData tileData)
    {
        tileData.sprite = sprite != null ? Sprite.Create(sprite.texture, sprite.rect, new Vector2(0.5f, 0.5f), pixelsPerUnit) : Resources.Load<Sprite>("Sprites/Blank");

        tileData.color = color;
    }
}
