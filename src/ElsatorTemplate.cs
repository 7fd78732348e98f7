using UnityEngine;

/// <summary>
/// This adds nothing to ElsatorTemplateLevel; it exists as a type of its own.
/// </summary>
public class ElsatorTemplate : ElsatorTemplateLevel {
	public ElsatorTemplate () {
		
	}
}
