/*
 * Data structs and matching event handler delegates for gaze, pointer and click events, each
 * handler taking a sender and one struct by value.
 */
using UnityEngine;


//-----------------------------------------------
// Used by Gaze
//-----------------------------------------------
public struct GazeEventArgs
{
	public float distance;
}

public delegate void GazeEventHandler(object sender, GazeEventArgs e);


//-------------------------------------------------
// Used by Pointer, Player
//-------------------------------------------------
public struct PointerEventArgs
{
	public uint controllerIndex;
	/// <summary>
	/// Raw bit field carried as is; the shown code gives no meanings to its bits.
	/// </summary>
	public uint flags;
	public float distance;
	/// <summary>
	/// Transform that the pointer event refers to; it can be null because it is a reference field.
	/// </summary>
	public Transform target;
}

public delegate void PointerEventHandler(object sender, PointerEventArgs e);


//-------------------------------------------------
// Used by Hand
//-------------------------------------------------
public struct ClickedEventArgs
{
	public uint controllerIndex;
	public uint flags;
	/// <summary>
	/// Pad coordinates are passed as two separate floats rather than a vector.
	/// </summary>
	public float padX;
	public float padY;
}

public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
