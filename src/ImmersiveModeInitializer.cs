/*
 * At Awake, hands the current activity to ImmersiveMode.
 */
using UnityEngine;

public class ImmersiveModeInitializer : MonoBehaviour {
    void Awake() {
        ImmersiveMode.AddCurrentActivity();
    }
}
