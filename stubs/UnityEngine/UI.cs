// Stand-in for Unity's uGUI (UnityEngine.UI): Graphic, Text, RawImage, Image, Selectable, Button, Slider, Toggle.
// Plain components holding their state; nothing is drawn.
using System;

namespace UnityEngine.UI {

public abstract class Graphic : Behaviour {
	public Color color = Color.white;

	// Unity's Graphic requires a RectTransform; one is added on first use when the object has none.
	public RectTransform rectTransform {
		get {
			RectTransform rect = transform as RectTransform;
			return rect != null ? rect : gameObject.AddComponent<RectTransform>();
		}
	}
}

public class Text : Graphic {
	public string text = "";
	public Font font;
	public int fontSize = 14;
}

public class RawImage : Graphic {
	public Texture texture;
}

public class Image : Graphic {
	public float fillAmount = 1;
}

public class Selectable : Behaviour {
	public bool interactable = true;
	public Graphic targetGraphic;

	// The target graphic as an Image; unset, the Image on the same object (as Unity's editor sets it up).
	public Image image {
		get {
			if (targetGraphic == null) {
				return GetComponent<Image>();
			}
			return targetGraphic as Image;
		}
		set { targetGraphic = value; }
	}
}

public class Button : Selectable {
}

public class Slider : Selectable {
	public float minValue = 0;
	public float maxValue = 1;
	float m_Value;

	public float value {
		get { return m_Value; }
		set { m_Value = Math.Max(minValue, Math.Min(maxValue, value)); }
	}
}

public class Toggle : Selectable {
	public bool isOn = true;
}

}
