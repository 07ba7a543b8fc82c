/*
 * Holds a screen orientation plus the four autorotate flags, captured from Screen, built from a
 * book orientation or given explicitly, and written back by ApplySettingsToScreen. setAutoRotation
 * derives the flags from Orientation: disabled clears all four, enabled allows only the landscape
 * pair or the portrait pair that matches it. Equality compares Orientation alone, and the angle
 * helpers map orientations to rotation angles.
 */
using System;
using UnityEngine;
using com.seldelix.epub.model.inner;

public class ScreenOrientationSettings
{
    public ScreenOrientation Orientation;
    public bool AutorotateToLandscapeLeft;
    public bool AutorotateToLandscapeRight;
    public bool AutorotateToPortrait;
    public bool AutorotateToPortraitUpsideDown;

    public bool IsAutoRotationEnabled = true;

    /// <summary>
    /// Captures the current screen, then recomputes the flags; if the captured orientation is
    /// neither landscape nor portrait, such as AutoRotation, the captured flags stay untouched.
    /// </summary>
    public ScreenOrientationSettings()
    {
        this.SaveCurrentScreenSettings();
        this.setAutoRotation(true);
    }

    public ScreenOrientationSettings(bool enableAutoRotation)
    {
        this.SaveCurrentScreenSettings();
        this.setAutoRotation(enableAutoRotation);
    }

    /// <summary>
    /// Any maps to AutoRotation, which setAutoRotation(true) treats as neither landscape nor
    /// portrait, so all four flags keep their default false; Landscape becomes LandscapeLeft with
    /// both landscape flags true.
    /// </summary>
    public ScreenOrientationSettings(BookOrientation bookOrientation, bool enableAutoRotation)
    {
        if (bookOrientation == BookOrientation.Portrait)
        {
            Orientation = ScreenOrientation.Portrait;
        }
        else if (bookOrientation == BookOrientation.Any)
        {
            Orientation = ScreenOrientation.AutoRotation;
        }
        else if (bookOrientation == BookOrientation.Landscape)
        {
            Orientation = ScreenOrientation.LandscapeLeft;
        }
        this.setAutoRotation(enableAutoRotation);
    }

    public ScreenOrientationSettings(ScreenOrientation orientation, bool enableAutoRotation)
    {
        Orientation = orientation;
        this.setAutoRotation(enableAutoRotation);
    }

    public bool IsLandscape()
    {
        return Orientation.Equals(ScreenOrientation.LandscapeLeft) || Orientation.Equals(ScreenOrientation.Landscape) || Orientation.Equals(ScreenOrientation.LandscapeRight);
    }

    public bool IsPortrait()
    {
        return Orientation.Equals(ScreenOrientation.Portrait) || Orientation.Equals(ScreenOrientation.PortraitUpsideDown);
    }

    /// <summary>
    /// Autorotate flags and IsAutoRotationEnabled are ignored, so two settings with the same
    /// Orientation but different flags are equal.
    /// </summary>
    public override bool Equals(object otherScreenOrientationSettings)
    {
        if (otherScreenOrientationSettings is ScreenOrientationSettings)
        {
            return this.Orientation == (otherScreenOrientationSettings as ScreenOrientationSettings).Orientation;
        }
        return false;
    }

    /// <summary>
    /// With enabled true and an orientation that is neither landscape nor portrait, no flag is
    /// changed.
    /// </summary>
    private void setAutoRotation(bool enableAutoRotation)
    {
        this.IsAutoRotationEnabled = enableAutoRotation;

        if (!enableAutoRotation)
        {
            this.setPortAutoRotation(false);
            this.setLandAutoRotation(false);
        }
        else
        {
            if (this.IsLandscape())
            {
                this.setPortAutoRotation(false);
                this.setLandAutoRotation(true);
            }
            else if(this.IsPortrait())
            {
                this.setPortAutoRotation(true);
                this.setLandAutoRotation(false);
            }
        }
    }

    private void setLandAutoRotation(bool isLandAutoRotationEnabled)
    {
        this.AutorotateToLandscapeLeft = isLandAutoRotationEnabled;
        this.AutorotateToLandscapeRight = isLandAutoRotationEnabled;
    }

    private void setPortAutoRotation(bool isPortAutoRotationEnabled)
    {
        this.AutorotateToPortrait = isPortAutoRotationEnabled;
        this.AutorotateToPortraitUpsideDown = isPortAutoRotationEnabled;
    }

    /// <summary>
    /// Overwrites all five values from Screen but leaves IsAutoRotationEnabled as it was.
    /// </summary>
    public void SaveCurrentScreenSettings()
    {
        this.Orientation = Screen.orientation;
        this.AutorotateToLandscapeLeft = Screen.autorotateToLandscapeLeft;
        this.AutorotateToLandscapeRight = Screen.autorotateToLandscapeRight;
        this.AutorotateToPortrait = Screen.autorotateToPortrait;
        this.AutorotateToPortraitUpsideDown = Screen.autorotateToPortraitUpsideDown;
    }

    /// <summary>
    /// Orientation is written before the autorotate flags.
    /// </summary>
    public void ApplySettingsToScreen()
    {
        Screen.orientation = this.Orientation;
        Screen.autorotateToLandscapeLeft = this.AutorotateToLandscapeLeft;
        Screen.autorotateToLandscapeRight = this.AutorotateToLandscapeRight;
        Screen.autorotateToPortrait = this.AutorotateToPortrait;
        Screen.autorotateToPortraitUpsideDown = this.AutorotateToPortraitUpsideDown;
    }
	
	/// <summary>
	/// Changes only Screen.orientation; the four autorotate flags on Screen keep their current
	/// values.
	/// </summary>
	public static void EnableAutoRotation()
	{
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}

	public override string ToString ()
	{
		return string.Format ("[ScreenOrientationSettings: Orientation={0}, AutorotateToLandscapeLeft={1}, AutorotateToLandscapeRight={2}, AutorotateToPortrait={3}, AutorotateToPortraitUpsideDown={4}]", Orientation, AutorotateToLandscapeLeft, AutorotateToLandscapeRight, AutorotateToPortrait, AutorotateToPortraitUpsideDown);
	}

    public float getOrientationAngle()
    {
        float result;

        // LandscapeLeft, AutoRotation and any other unlisted value fall to the default of 0.
        switch (Orientation)
        {
            case ScreenOrientation.Portrait:
                result = 90;
                break;
            case ScreenOrientation.LandscapeRight:
                result = 180;
                break;
            case ScreenOrientation.PortraitUpsideDown:
                result = -90;
                break;
            default:
                result = 0;
                break;
        }

        return result;
    }

    /// <summary>
    ///  calcs Angle between ScreenOrientationSettings, be careful at Landscape to Portrait calculation, only 90 and -90 is allowed
    /// </summary>
    /// <returns>float angle</returns>
    /// <param name="OrientationFrom">Orientation from.</param>
    /// <param name="OrientationTo">Orientation to.</param>
    public static float CalculateAngleBetweenScreenOrientationSettings(ScreenOrientationSettings OrientationFrom, ScreenOrientationSettings OrientationTo)
    {
        float result = 0;
        if (OrientationFrom.Orientation == OrientationTo.Orientation)
        {
            result = 0;
        }
        else
        {
            if (OrientationFrom.Orientation == ScreenOrientation.LandscapeLeft && OrientationTo.Orientation == ScreenOrientation.Portrait)
            {
                result = -90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.LandscapeRight && OrientationTo.Orientation == ScreenOrientation.Portrait)
            {
                result = 90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.Portrait && OrientationTo.Orientation == ScreenOrientation.LandscapeLeft)
            {
                result = 90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.Portrait && OrientationTo.Orientation == ScreenOrientation.LandscapeRight)
            {
                result = -90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.LandscapeLeft && OrientationTo.Orientation == ScreenOrientation.PortraitUpsideDown)
            {
                result = 90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.LandscapeRight && OrientationTo.Orientation == ScreenOrientation.PortraitUpsideDown)
            {
                result = -90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.PortraitUpsideDown && OrientationTo.Orientation == ScreenOrientation.LandscapeLeft)
            {
                result = -90;
            }
            else if (OrientationFrom.Orientation == ScreenOrientation.PortraitUpsideDown && OrientationTo.Orientation == ScreenOrientation.LandscapeRight)
            {
                result = 90;
            }
            else
            {
                result = 180;
            }
        }
        return result;
    }
}
