/*
 * Tints the post-processing vignette from black toward red as the player's health drops, using the
 * Vignette found in this object's Volume profile.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PostEffects : MonoBehaviour, IInitializable
{
	// Singleton accessor
	internal static PostEffects GetInstance;

	Vignette vig;

	public void Initialize()
	{
		if (GetInstance == null)
		{
			GetInstance = this;

			// Get the Vignette within the Volume
			Volume globalVolume = GetComponent<Volume>();
			// If the profile has no Vignette, vig is left null.
			globalVolume.sharedProfile.TryGet(out vig);
		}
		else
		{
			Debug.LogWarning("Only one PostEffects should be active at once");
		}
	}

	internal void OnUpdate(Player player)
	{
		// The lerp factor is the missing share of health: 75 of 100 HP gives 0.25.
		vig.color.Override(Color.Lerp(Color.black, Color.red, (1 - (player.HP / (float)player.MaxHP))));
	}
}
