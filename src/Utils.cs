/*
 * Static helpers: hex and SHA-256 strings, digit-loop number parsing, distances, UI alpha fades,
 * move and size animations, and sprite and texture copies. The fade and animate methods take one
 * step per call, scaled by Time.deltaTime, so callers repeat them each frame until the target is
 * reached. Sinking sprites are cached in two static sets. One maps an original to its cut copy;
 * the other records the copies, so a copy is not cut again.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

internal static class Utils
{
    // Rates per second: moves at speed 1 close 7.5 parts of the remaining way, sizes use the speed itself.
    private const float MOVE_RATE = 7.5f;
    // Closer than this the animation lands exactly on its target.
    private const float SNAP_DISTANCE = .05f;
    // Part of a sprite's height that sinks into liquid.
    private const float SINK_FRACTION = .4f;

    /// <summary>
    /// Original sprite to its cut copy; nothing here removes entries.
    /// </summary>
    private static readonly Dictionary<Sprite, Sprite> sinkingSprites = new Dictionary<Sprite, Sprite>();
    /// <summary>
    /// The copies GetSinkingSprite made, so passing one back returns it unchanged.
    /// </summary>
    private static readonly HashSet<Sprite> sunkSprites = new HashSet<Sprite>();

    /// <summary>
    /// An odd last character is dropped, so "abc" gives the single byte 0xAB.
    /// </summary>
    internal static byte[] StringToByteArray(string hex)
    {
        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = (byte)((HexValue(hex[i * 2]) << 4) | HexValue(hex[i * 2 + 1]));
        return bytes;
    }

    /// <summary>
    /// Decides by upper bound alone: up to '9' a digit, up to 'F' an uppercase letter, anything
    /// above that a lowercase letter. 'B' and 'b' both give 11.
    /// </summary>
    private static int HexValue(char c)
    {
        if (c <= '9')
            return c - '0';
        if (c <= 'F')
            return c - 'A' + 10;
        return c - 'a' + 10;
    }

    /// <summary>
    /// The salt is appended to the password before UTF-8 encoding; the result is 64 lowercase hex
    /// characters.
    /// </summary>
    internal static string GetHashSha256(string password, string salt)
    {
        byte[] hash;
        using (SHA256 sha = SHA256.Create())
            hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password + salt));

        StringBuilder builder = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
            builder.Append(b.ToString("x2"));
        return builder.ToString();
    }

    internal static bool IsNullOrWhiteSpace(this string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// Nothing is validated. Each character after an optional leading '-' adds its distance from
    /// '0', so "-7" gives -7, and "" and "-" give 0.
    /// </summary>
    internal static int IntParseFast(this string value)
    {
        int result = 0;
        int i = 0;
        bool negative = value.Length > 0 && value[0] == '-';
        if (negative)
            i = 1;
        for (; i < value.Length; i++)
            result = result * 10 + (value[i] - '0');
        return negative ? -result : result;
    }

    /// <summary>
    /// The same loop without a sign; the int sum is cut to 16 bits, so "70000" gives 4464.
    /// </summary>
    internal static ushort UShortParseFast(this string value)
    {
        int result = 0;
        for (int i = 0; i < value.Length; i++)
            result = result * 10 + (value[i] - '0');
        return (ushort)result;
    }

    /// <summary>
    /// Cut to 8 bits, so "256" gives 0.
    /// </summary>
    internal static byte ByteParseFast(this string value)
    {
        int result = 0;
        for (int i = 0; i < value.Length; i++)
            result = result * 10 + (value[i] - '0');
        return (byte)result;
    }

    internal static float DistSqr(float x1, float y1, float x2, float y2)
    {
        float dx = x2 - x1;
        float dy = y2 - y1;
        return dx * dx + dy * dy;
    }

    internal static double DistSqr(SimpleEntity entity, float x, float y)
    {
        // Measures from RenderedPosition; the float result widens to double.
        return DistSqr(entity.RenderedPosition.X, entity.RenderedPosition.Y, x, y);
    }

    internal static double DistSqr(this SimpleEntity entity, Position pos)
    {
        return DistSqr(entity.RenderedPosition.X, entity.RenderedPosition.Y, pos.X, pos.Y);
    }

    /// <summary>
    /// Adds full turns until the angle is not negative, so -π/2 gives 3π/2. Angles above 2π are
    /// left as they are.
    /// </summary>
    internal static float ConvertToPositiveRad(float angle)
    {
        while (angle < 0)
            angle += 2 * Mathf.PI;
        return angle;
    }

    internal static Color GetUIColor(Component component)
    {
        return component.GetComponent<Graphic>().color;
    }

    /// <summary>
    /// Changes alpha by amount per second, clamped to exactly 0 and 1. With children, every graphic
    /// below the object fades too.
    /// </summary>
    internal static void ChangeUIAlpha(this GameObject go, float amount, bool children = true)
    {
        // GetComponentsInChildren includes the object's own Graphics and, by Unity's default,
        // skips inactive children.
        foreach (Graphic graphic in children ? go.GetComponentsInChildren<Graphic>() : go.GetComponents<Graphic>())
            ChangeAlpha(graphic, amount);
    }

    internal static void ChangeUIAlpha(this Graphic graphic, float amount, bool children = true)
    {
        // With children, this fades every Graphic on the graphic's object and below it, not just
        // this one.
        if (children)
            ChangeUIAlpha(graphic.gameObject, amount, true);
        else
            ChangeAlpha(graphic, amount);
    }

    internal static void SetUIAlpha(this Graphic graphic, float alpha, bool children = true)
    {
        // Sets alpha outright, clamped to 0-1, instead of stepping it by frame time.
        foreach (Graphic g in children ? graphic.GetComponentsInChildren<Graphic>() : new[] { graphic })
        {
            Color color = g.color;
            color.a = Mathf.Clamp01(alpha);
            g.color = color;
        }
    }

    /// <summary>
    /// Fades every graphic and tilemap on the object and below it.
    /// </summary>
    internal static void ChangeChildrenUIAlpha(this GameObject go, float amount)
    {
        foreach (Graphic graphic in go.GetComponentsInChildren<Graphic>())
            ChangeAlpha(graphic, amount);
        // Tilemaps are not Graphics, so their colour is stepped separately by the same rule.
        foreach (Tilemap tilemap in go.GetComponentsInChildren<Tilemap>())
        {
            Color color = tilemap.color;
            color.a = Mathf.Clamp01(color.a + amount * Time.deltaTime);
            tilemap.color = color;
        }
    }

    private static void ChangeAlpha(Graphic graphic, float amount)
    {
        Color color = graphic.color;
        // One frame's step: amount 2 at 60 fps adds about 0.033, and a negative amount fades out.
        color.a = Mathf.Clamp01(color.a + amount * Time.deltaTime);
        graphic.color = color;
    }

    internal static void AnimateMoveLocal(this GameObject go, Vector2 target, float speed = 1)
    {
        Transform transform = go.transform;
        Vector2 position = transform.localPosition;
        Vector2 next = Approach(position, target, speed * MOVE_RATE);
        // Only x and y are animated; z is kept from the current local position.
        transform.localPosition = new Vector3(next.x, next.y, transform.localPosition.z);
    }

    internal static void AnimateMoveLocal(this Component component, Vector2 target, float speed = 1)
    {
        AnimateMoveLocal(component.gameObject, target, speed);
    }

    internal static void AnimateSizeDelta(this GameObject go, Vector2 target, float speed = MOVE_RATE)
    {
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = Approach(rect.sizeDelta, target, speed);
    }

    internal static void AnimateSizeDelta(this Component component, Vector2 target, float speed = MOVE_RATE)
    {
        AnimateSizeDelta(component.gameObject, target, speed);
    }

    private static Vector2 Approach(Vector2 current, Vector2 target, float rate)
    {
        // Each frame covers rate × deltaTime of the remaining gap, capped at all of it so a long
        // frame cannot overshoot. At rate 7.5 and 60 fps that is 12.5% of the way.
        Vector2 next = Vector2.Lerp(current, target, Mathf.Min(1, rate * Time.deltaTime));
        // Compares squared lengths to avoid a square root.
        if ((target - next).sqrMagnitude < SNAP_DISTANCE * SNAP_DISTANCE)
            return target;
        return next;
    }

    /// <summary>
    /// The sprite with its lower part cut off and the rest lowered by as much, kept per sprite. A
    /// sprite that is already sinking is returned as it is.
    /// </summary>
    internal static Sprite GetSinkingSprite(Sprite sprite)
    {
        if (sprite == null || sunkSprites.Contains(sprite))
            return sprite;
        if (sinkingSprites.TryGetValue(sprite, out Sprite sinking))
            return sinking;

        Rect rect = sprite.rect;
        // A 16-pixel-high sprite loses round(6.4) = 6 rows and keeps 10.
        float cut = Mathf.Round(rect.height * SINK_FRACTION);
        // Texture y grows upward, so moving the rect's bottom up by cut removes the lower rows.
        Rect visible = new Rect(rect.x, rect.y + cut, rect.width, rect.height - cut);
        // The pivot keeps its pixel value while the bottom edge moved up, which draws the rest cut
        // rows lower. Sprite.Create takes the pivot as a 0-1 fraction, hence the division by the
        // new size.
        Vector2 pivot = new Vector2(sprite.pivot.x / visible.width, sprite.pivot.y / visible.height);
        sinking = Sprite.Create(sprite.texture, visible, pivot, sprite.pixelsPerUnit);
        sinkingSprites.Add(sprite, sinking);
        // Both sets are filled together, so a later call finds the copy either way.
        sunkSprites.Add(sinking);
        return sinking;
    }

    /// <summary>
    /// A random visible pixel of the sprite; white when it has none.
    /// </summary>
    internal static Color GetRandomColor(Sprite sprite, System.Random random)
    {
        Rect rect = sprite.rect;
        // GetPixels needs a readable texture, and the rect is truncated to whole pixels.
        Color[] pixels = sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
        List<Color> visible = new List<Color>();
        foreach (Color pixel in pixels)
            if (pixel.a > 0)
                visible.Add(pixel);
        // Each visible pixel counts once, so a colour covering more of the sprite is picked more
        // often. Next's upper bound is exclusive.
        return visible.Count == 0 ? Color.white : visible[random.Next(0, visible.Count)];
    }

    internal static Texture2D GetTexture(Sprite sprite)
    {
        Rect rect = sprite.rect;
        int width = (int)rect.width;
        int height = (int)rect.height;
        Color[] pixels = sprite.texture.GetPixels((int)rect.x, (int)rect.y, width, height);
        // Point filtering and no mipmaps keep the copied pixels sharp.
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false)
        {
            filterMode = FilterMode.Point
        };
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                texture.SetPixel(x, y, pixels[y * width + x]);
        // SetPixel changes only the CPU copy until Apply uploads it.
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// A copy turned a quarter, clockwise or not.
    /// </summary>
    internal static Texture2D RotateTexture(Texture2D texture, bool clockwise)
    {
        int width = texture.width;
        int height = texture.height;
        Color[] pixels = texture.GetPixels(0, 0, width, height);
        // Width and height swap for the quarter turn.
        Texture2D rotated = new Texture2D(height, width, TextureFormat.RGBA32, false)
        {
            filterMode = texture.filterMode
        };
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (clockwise)
                    rotated.SetPixel(y, width - 1 - x, pixels[y * width + x]);
                else
                    rotated.SetPixel(height - 1 - y, x, pixels[y * width + x]);
            }
        rotated.Apply();
        return rotated;
    }
}
