/*
 * Scatters stars over a 40 by 40 area of the attached Tilemap; each cell has a one-in-ten chance
 * of getting a random entry from Tile.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

public class StarRandomizer : MonoBehaviour
{
    public TileBase[] Tile;

    internal void CreateStars()
    {
        System.Random random = new System.Random();
        var tilemap = gameObject.GetComponent<Tilemap>();
        for (int x = 0; x < 40; x++)
            for (int y = 0; y < 40; y++)
                if (random.Next(0, 10) == 0)
                    tilemap.SetTile(new Vector3Int(x, y, 0), Tile[random.Next(0, Tile.Length)]);
    }
}
