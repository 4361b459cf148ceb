/*
 * Touch gestures: four swipes in Direction's order, then tap, double and long tap.
 */
using UnityEngine;

namespace Zentabex
{
	public enum TouchInput
	{
		SwipeUp,
		SwipeRight,
		SwipeDown,
		SwipeLeft,
		Tap,
		DoubleTap,
		LongTap,
	}
}
