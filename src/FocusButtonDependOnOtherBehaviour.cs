using UnityEngine;

/// <summary>
/// Holds the app-wide focus behaviour (Core.focus_behaviour) a button follows.
/// </summary>
public class FocusButtonDependOnOtherBehaviour : MonoBehaviour {
	public FocusButtonBehaviour focus_behaviour;
}
