/*
 * Builds a small health bar on a character's canvas and recolours and resizes it from the HP
 * fraction on each Update. If the owner has no canvas, the constructor returns before creating any
 * images.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

internal class HpBar
{
    private readonly Character owner;
    private Image outlineImage;
    private Image indicatorImage;

	internal HpBar(Character owner)
	{
        this.owner = owner;
        if (!owner.HasCanvas()) return;
        // The bar is instantiated from a prefab, parented to the owner's canvas, flattened on z
        // and placed below centre. Its inner image is the child named HpInside.
        var gameObj = Object.Instantiate(GamePrefabs.HpOutline);
        gameObj.transform.SetParent(owner.Canvas.transform);
        gameObj.SetScale(1, 1, 0);
        gameObj.MoveLocal(0, -0.75f, 0);
        outlineImage = gameObj.GetComponent<Image>();
        indicatorImage = gameObj.GetComponentsInChildren<Image>().First(x => x.gameObject.name == "HpInside");
		Update();
	}

	internal void Update()
	{
		// Hidden when MaxHP is zero, which also keeps the division below from running, when the
		// drawHPBars preference is 0 (its default), or when the owner is Invincible.
		if (owner.MaxHP == 0 || PlayerPrefs.GetInt("drawHPBars", 0) == 0 || owner.ConditionEffects.HasConditionEffect(ConditionEffectIndex.Invincible))
        {
            outlineImage.gameObject.SetActive(false);
            return;
        }
        // The offset scales with Size: size 100 gives -0.75 and size 200 gives -1.5.
        outlineImage.gameObject.MoveLocal(0, -1.5f*(owner.Size/100f)/2f, 0);
        outlineImage.gameObject.SetActive(true);
        float hpFraction = ((float)owner.HP) / owner.MaxHP;
        if (hpFraction >= 0.50f)
        {
            // From full down to half health the colour blends green to orange: at 0.75 the factor
            // is (1-0.75)*2 = 0.5, the midpoint.
            indicatorImage.color = Color.Lerp(GameColors.HP_GREEN, GameColors.HP_ORANGE, (1f - hpFraction) * 2);
            outlineImage.color = Color.Lerp(GameColors.HP_OUT_GREEN, GameColors.HP_OUT_ORANGE, (1f - hpFraction) * 2);
        }
        else if (hpFraction >= 0.25f)
        {
            // From half down to a quarter it blends orange to red: at 0.375 the factor is
            // (0.5-0.375)*4 = 0.5.
            indicatorImage.color = Color.Lerp(GameColors.HP_ORANGE, GameColors.HP_RED, (0.5f - hpFraction) * 4);
            outlineImage.color = Color.Lerp(GameColors.HP_OUT_ORANGE, GameColors.HP_OUT_RED, (0.5f - hpFraction) * 4);
        }
        else
        {
            // Below a quarter of health the colour stays solid red, with no blending.
            indicatorImage.color = GameColors.HP_RED;
            outlineImage.color = GameColors.HP_OUT_RED;
        }
        // Width is 1.15 times the fraction, floored at 0.001, so half health gives 0.575 and zero
        // health gives 0.001.
        indicatorImage.rectTransform.sizeDelta = new Vector2(Mathf.Max(0.001f, 1.15f * hpFraction), indicatorImage.rectTransform.sizeDelta.y);
	}

	internal void Dispose()
	{
        outlineImage = null;
		indicatorImage = null;
	}
}
