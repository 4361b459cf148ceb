/*
 * The four facing directions in clockwise order, then Random and None.
 */
using UnityEngine;

public enum Direction
{
	Up,
	Right,
	Down,
	Left,
	Random,
	None,
}
