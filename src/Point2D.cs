/*
 * Holds a mutable integer x and y; the static Add overloads do not sum anything but build and
 * return a new point.
 */
using UnityEngine;

public class Point2D
{
	public Point2D ()
	{
		
	}

	

	private int _x = 0;
	private int _y = 0;
	
	public int x {
		get { return _x; }
		set { _x = value; }
	}
	
	public int y {
		get { return _y; }
		set { _y = value; }
	}
	
	public static Point2D Add (int x_, int y_)
	{
		Point2D p = new Point2D ();
		p.x = x_;
		p.y = y_;
		return p;
	}
	
	public static Point2D Add (float x_, float y_)
	{
		return Add (Mathf.RoundToInt (x_), Mathf.RoundToInt (x_)); 
	}
	}
