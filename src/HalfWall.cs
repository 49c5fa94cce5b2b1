/*
 * Renders a half-height wall whose two side faces are shaped by the current camera rotation. Every
 * instance shares two static meshes, and PreRotation rewrites their top vertices from
 * Map.RotationSin and Map.RotationCos, so one call reshapes every half wall at once. Update moves
 * the top face by the cached half-rotation offset. It then shows at most one east/west face and
 * one north/south face, chosen from cachedXDir, cachedYDir and the disabledFaces flags, and places
 * each one relative to where the top face ended up.
 */
using UnityEngine;

internal sealed class HalfWall : Wall
{
    /// <summary>
    /// Half of the rotation's sine and cosine, shared by every instance; PreRotation writes it and
    /// both the mesh vertices and Update read it.
    /// </summary>
    private static Vector3 cachedTopPosition;

    private static readonly Mesh xMesh;
    private static readonly Mesh yMesh;

    /// <summary>
    /// Creates both meshes, then calls PreRotation so they hold valid vertices before any instance
    /// assigns them to a face.
    /// </summary>
    static HalfWall()
    {
        yMesh = MESH();
        yMesh.MarkDynamic();
        yMesh.Optimize();

        xMesh = MESH();
        xMesh.MarkDynamic();
        xMesh.Optimize();

        PreRotation();
    }

    /// <summary>
    /// Only the top two vertices depend on rotation; the bottom edge stays at y 1. If RotationSin
    /// were 0 and RotationCos 1, yMesh's top edge would run from (0, 0.5) to (1, 0.5), half a tile
    /// tall, and xMesh's from (-0.5, 1) to (0.5, 1).
    /// </summary>
    internal static void PreRotation()
    {
        cachedTopPosition.x = Map.RotationSin / 2;
        cachedTopPosition.y = Map.RotationCos / 2;

        yMesh.SetVertices(new Vector3[4]
        {
            new Vector2(cachedTopPosition.x, 1 - cachedTopPosition.y), //TL
            new Vector2(1 + cachedTopPosition.x, 1 - cachedTopPosition.y), //TR
            new Vector3(0, 1, 0), //BL
            new Vector3(1, 1, 0) //BR
        });
        yMesh.RecalculateBounds();
        yMesh.Optimize();

        xMesh.SetVertices(new Vector3[4]
        {
            new Vector2(0 - cachedTopPosition.y, 1 - cachedTopPosition.x), //TL
            new Vector2(1 - cachedTopPosition.y, 1 - cachedTopPosition.x), //TR
            new Vector3(0, 1, 0), //BL
            new Vector3(1, 1, 0) //BR
        });
        xMesh.RecalculateBounds();
        xMesh.Optimize();
    }

    internal HalfWall(ObjectStats stats, ObjectDescription desc, GameManager manager)
        : base(stats, desc, manager)
    {
        xFace.GetComponent<MeshFilter>().mesh = xMesh;
        yFace.GetComponent<MeshFilter>().mesh = yMesh;
    }

    internal override void Update()
    {
        // The top face is offset against the rotation direction so it sits above the base,
        // matching the slant built into the meshes.
        topFace.Move(Position.X - cachedTopPosition.x, Position.Y + cachedTopPosition.y);

        // Side faces are placed from the top face's world position, so the topFace.Move above must
        // run first.
        if (cachedXDir == Faces.East && !disabledFaces[(byte)Faces.East])
        {
            xFace.Move(topFace.transform.position.x + 1.5f, topFace.transform.position.y - 0.5f);
            xFace.SetActive(true);
        }
        else if (cachedXDir == Faces.West && !disabledFaces[(byte)Faces.West])
        {
            xFace.Move(topFace.transform.position.x + 0.5f, topFace.transform.position.y - 0.5f);
            xFace.SetActive(true);
        }
        else
            xFace.SetActive(false);

        if (cachedYDir == Faces.North && !disabledFaces[(byte)Faces.North])
        {
            yFace.Move(topFace.transform.position.x - 0.5f, topFace.transform.position.y - 0.5f);
            yFace.SetActive(true);
        }
        else if (cachedYDir == Faces.South && !disabledFaces[(byte)Faces.South])
        {
            yFace.Move(topFace.transform.position.x - 0.5f, topFace.transform.position.y - 1.5f);
            yFace.SetActive(true);
        }
        else
            yFace.SetActive(false);
    }
}
