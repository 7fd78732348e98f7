using UnityEngine;

/// <summary>
/// ElsatorEffect declares no fields of its own; the reader carries the inherited ones a subclass
/// declares again.
/// </summary>
public class ElsatorEffectReader : ElsatorBaseReader {
    public string label = string.Empty;
    public float icon_size = 100;
    public float size = 80;
}
