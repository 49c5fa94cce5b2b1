/*
 * A single pool of reusable GameObjects of two kinds: sprite-only objects, and sprite objects with
 * a Light2D copied from basePointLight. Initialize must run once to set GetInstance and create 10
 * of each kind. LeaseObject creates a new object when its list is empty, and ReturnObject resets
 * an object and files it by whether it has a Light2D.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

#pragma warning disable

internal sealed class EntityPool : MonoBehaviour, IInitializable
{
    /// <summary>
    /// Template whose settings are copied onto each light object, and whose outer radius is
    /// restored when a light object is returned.
    /// </summary>
    [SerializeField] private Light2D basePointLight;

    private const int GenerateAmount = 10;
    private readonly List<GameObject> heldObjects = new List<GameObject>(GenerateAmount);
    private readonly List<GameObject> lightObjects = new List<GameObject>(GenerateAmount);
    internal static EntityPool GetInstance;

    public void Initialize()
    {
        // A second instance only logs a warning; it keeps no objects and GetInstance keeps
        // pointing to the first.
        if (GetInstance == null) {
            GetInstance = this;
            for (var i = 0; i < GenerateAmount; i++) {
                AddObjectToHeldPool();
                AddObjectToLightPool();
            }
        }
        else
            Debug.LogWarning("Only one EntityPool should be active at once");
    }

    private void AddObjectToHeldPool()
    {
        var go = new GameObject("heldEntity");
        go.transform.SetParent(gameObject.transform);
        go.AddComponent<SpriteRenderer>();
        go.SetActive(false);
        heldObjects.Add(go);
    }

    private void AddObjectToLightPool()
    {
        var go = new GameObject("heldEntity");
        go.transform.SetParent(gameObject.transform);
        go.AddComponent<SpriteRenderer>();
        GameObjectUtils.AddComponent<Light2D>(go, basePointLight);
        go.SetActive(false);
        lightObjects.Add(go);
    }

    internal GameObject LeaseObject(bool hasLight)
    {
        GameObject go;
        if (!hasLight) {
            // An empty pool creates one object first, so a lease always returns an object.
            if (heldObjects.Count == 0)
                AddObjectToHeldPool();

            go = heldObjects.First();
            heldObjects.Remove(go);
        }
        else {
            if (lightObjects.Count == 0)
                AddObjectToLightPool();

            go = lightObjects.First();
            lightObjects.Remove(go);
        }

        go.SetActive(true);
        return go;
    }

    internal void ReturnObject(GameObject obj)
    {
        // Resets name, layer, parent, transform and renderer state, so the next lease starts from
        // the same defaults as a new object.
        obj.name = "heldEntity";
        obj.layer = 0;
        obj.transform.SetParent(gameObject.transform);
        GameObjectUtils.Move(obj, Vector3.zero);
        GameObjectUtils.SetRotation(obj, 0);
        GameObjectUtils.SetScale(obj, Vector3.one);

        var light = obj.GetComponent<Light2D>();
        var sr = obj.GetComponent<SpriteRenderer>();
        sr.color = Color.white;
        sr.flipX = false;
        sr.flipY = false;
        sr.drawMode = SpriteDrawMode.Simple;
        sr.sortingOrder = 0;

        obj.SetActive(false);
        // The list is chosen by whether the object has a Light2D, not by which list it was leased
        // from.
        if (light == null)
            heldObjects.Add(obj);
        else {
            light.pointLightOuterRadius = basePointLight.pointLightOuterRadius;
            lightObjects.Add(obj);
        }
    }
}
