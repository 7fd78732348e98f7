/*
 * Pairs a location id and an active flag with a file.
 */
using UnityEngine;

public class ElsatorPlacement {
	public int location_id;
	public bool active;
	public ElsatorFile file;

	public ElsatorPlacement () {
		
	}
}
