/*
 * Calls OutOfBounds once each time a vertical offset, moving in the watched direction, crosses
 * Bound. Check must be fed the offset repeatedly, because it compares each y with the previous one
 * to find the direction. The isOutOfBounds flag blocks repeat calls until the value is back
 * inside.
 */
using System;
using UnityEngine;

[Serializable]
public class BoundWatch
{
		public Action OutOfBounds;
		
		public Direction WatchedDirection = Direction.DOWN;
		public float Bound = 1.0f;
		private bool isOutOfBounds;
		
		private Direction lastDirection = Direction.DOWN;
		private float lastOffset;
		
		public enum Direction
		{
			UP,
			DOWN,
			UNKNOWN
		}
		
		public void Check(Vector2 constraint)
		{
			float value = constraint.y;
			Direction currentDirecton = getCurrentPullDirection(value);
			
			// A move against the watched direction leaves isOutOfBounds as it was.
			if (currentDirecton == WatchedDirection)
			{
				if (WatchedDirection == Direction.DOWN)
				{
					if (value >= Bound)
					{
						if (!isOutOfBounds)
						{
							if (null != OutOfBounds)
								OutOfBounds();
						}
						
						isOutOfBounds = true;
					}
					else
					{
						isOutOfBounds = false;
					}
				}
				else if (value < Bound)
				{
					if (!isOutOfBounds)
					{
						if (null != OutOfBounds)
							OutOfBounds();
					}
					
					isOutOfBounds = true;
				}
				else
				{
					isOutOfBounds = false;
				}
			}		

			lastOffset = value;
			lastDirection = currentDirecton;
		}
		
		private Direction getCurrentPullDirection(float diff)
		{
			Direction directon;
			// A rising y counts as DOWN and a falling y as UP: 0.5 followed by 0.8 gives DOWN. An
			// equal value keeps the last direction.
			if (lastOffset < diff)
			{
				directon = Direction.DOWN;
			}
			else if (lastOffset > diff)
			{
				directon = Direction.UP;
			}
			else
			{
				// same point
				directon = lastDirection;
			}
			return directon;
		}
}
