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
	// The Image on the same object, as Unity's editor sets a button up.
	public Image image => GetComponent<Image>();
}

public class Button : Selectable {
}

public class Slider : Selectable {
	float m_Value;

	// Clamped to the default range, 0..1.
	public float value {
		get { return m_Value; }
		set { m_Value = Math.Clamp(value, 0f, 1f); }
	}
}

public class Toggle : Selectable {
	public bool isOn = true;
}

}
