// Stand-in for the touch-gesture kit (Gesture, SwipeInfo), which can't be had here: the host's
// swipe command raises the swipe in the detector's place.
using System;
using UnityEngine;

public class SwipeInfo
{
	public Vector2 direction;
}

public static class Gesture
{
	public static event Action<SwipeInfo> onSwipeE;

	public static void Swipe(Vector2 direction)
	{
		if (onSwipeE != null)
			onSwipeE(new SwipeInfo { direction = direction });
	}
}
