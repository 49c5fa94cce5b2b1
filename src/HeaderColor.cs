/*
 * Fades a Text from white to GILGOR_PURPLE over 1 / Speed seconds after Start. Lerp clamps the
 * factor, so the text stays purple afterwards, and a Speed of 0 keeps it white.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderColor : MonoBehaviour {
    public float Speed;

    Text component;
    float startTime;

    void Start() {
        component = GetComponent<Text>();
        startTime = Time.time;
    }

    void Update() {
        component.color = Color.Lerp(Color.white, GameColors.GILGOR_PURPLE, (Time.time - startTime) * Speed);
    }
}
