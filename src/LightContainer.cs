/*
 * Publishes the scene's serialized base point light statically once Initialize runs.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
internal sealed class LightContainer:MonoBehaviour, IInitializable {
	internal static Light2D StaticBasePointLight { get; private set; }
	public void Initialize() => StaticBasePointLight=BasePointLight;

	[SerializeField]
	private Light2D BasePointLight;
}
