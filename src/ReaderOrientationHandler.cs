/*
 * Tracks screen orientation for the reader and resizes the NGUI root when the orientation changes.
 * Update polls Screen.height each frame; a change in height stores the new orientation and, if
 * ChangeScreenOrientation has just applied new portrait or landscape settings, recomputes the
 * root's manual height and the fixed target width, then fires the caller's callback once. When no
 * settings are applied, ChangeScreenOrientation invokes its callback at once.
 */
using System;
using com.next.utils;
using com.seldelix.reader.core;
using com.seldelix.reader.utils;
using UnityEngine;

public class ReaderOrientationHandler : MonoBehaviour
{
   private Action onDidUpdateManualHeight;
   private bool ShouldUpdateManualHeight;
   private int currentScreenHeight;
   private UIRoot readerRoot;
   private ScreenOrientation currentScreenOrientation;

   void Awake()
   {
      saveCurrentOrientation();
   }
		
   void Update()
   {
      updateOrientation();
   }

   private void saveCurrentOrientation()
   {
      currentScreenOrientation = Screen.orientation;
   }
	
   /// <summary>
   /// The order matters: forceReaderOrientation sets ShouldUpdateManualHeight first, and only when
   /// it is true is the callback parked until Update sees the height change; a second call before
   /// then replaces the parked callback.
   /// </summary>
   public void ChangeScreenOrientation(ScreenOrientationSettings newOrientation, Action orientationChangedAction)
   {
      forceReaderOrientation(newOrientation);

      if (ShouldUpdateManualHeight)
      {
         onDidUpdateManualHeight = orientationChangedAction;
      }
      else
      {
         orientationChangedAction.Invoke();
      }
   }
	
   private void forceReaderOrientation(ScreenOrientationSettings newOrientationSettings)
   {
      ScreenOrientationSettings oldOrientationSettings = new ScreenOrientationSettings();

      // Applies the settings and arms the height update only when the new settings are landscape
      // and the comparison object is not, or portrait and it is not; otherwise nothing is applied
      // and the flag is cleared.
      if ((newOrientationSettings.IsLandscape() && oldOrientationSettings.IsLandscape() == false) ||
          (newOrientationSettings.IsPortrait() && oldOrientationSettings.IsPortrait() == false))
      {
         Reader.Instance.CallBeforeReaderOrientationChange();
         newOrientationSettings.ApplySettingsToScreen();
         ShouldUpdateManualHeight = true;
      }
      else
      {
         ShouldUpdateManualHeight = false;
      }
   }
	
   public bool IsOrientationPortrait()
   {
      return IsOrientationPortrait(currentScreenOrientation);
   }
	
   public bool IsOrientationLandscape()
   {
      return IsOrientationLandscape(currentScreenOrientation);
   }
	
   public static bool IsOrientationPortrait(ScreenOrientation orientationToCheck)
   {
      return (orientationToCheck == ScreenOrientation.Portrait ||
              orientationToCheck == ScreenOrientation.PortraitUpsideDown);
   }
	
   public static bool IsOrientationLandscape(ScreenOrientation orientationToCheck)
   {
      return (orientationToCheck == ScreenOrientation.Landscape ||
              orientationToCheck == ScreenOrientation.LandscapeLeft ||
              orientationToCheck == ScreenOrientation.LandscapeRight);
   }

   public void UpdateManualHeightByCurrentOrientation()
   {
      if (IsOrientationPortrait())
      {
         ReaderRoot.manualHeight = getPortraitManualHeight();
         FixedWidth.TargetWidth = 768;
      }
      else
      {
         ReaderRoot.manualHeight = TBConst.NGUI_MANUAL_HEIGHT_LANDSCAPE;
         FixedWidth.TargetWidth = 1024;
      }
   }

   /// <summary>
   /// Scales the shorter screen side to 768 virtual pixels and returns the longer side at that
   /// scale, whichever way the screen is held; e.g. 1536x2048 and 2048x1536 both give 768/1536*2048
   /// = 1024.
   /// </summary>
   private int getPortraitManualHeight()
   {
      if (Screen.height > Screen.width)
      {
         return Mathf.RoundToInt((768.0f / (float) Screen.width) * (float) Screen.height);
      }
      else
      {
         return Mathf.RoundToInt((768.0f / (float) Screen.height) * (float) Screen.width);
      }
   }

   private UIRoot ReaderRoot
   {
      get
      {
         if (readerRoot == null)
         {
            readerRoot = NGUITools.GetRoot(gameObject).GetComponent<UIRoot>();
         }

         return readerRoot;
      }
      set { readerRoot = value; }
   }

   private void updateOrientation()
   {
      // currentScreenHeight starts at 0, so the first Update always takes this branch, which only
      // refreshes the stored orientation unless a height update is pending.
      if (currentScreenHeight != Screen.height)
      {
         saveCurrentOrientation();
         currentScreenHeight = Screen.height;
         onOrientationChanged();
      }
   }

   private void onOrientationChanged()
   {
      CheckIfShouldUpdateManualHeight();
   }

   private void CheckIfShouldUpdateManualHeight()
   {
      if (ShouldUpdateManualHeight)
      {
         UpdateManualHeightByCurrentOrientation();
         if (onDidUpdateManualHeight != null)
         {
            onDidUpdateManualHeight();
            onDidUpdateManualHeight = null;
         }
         ShouldUpdateManualHeight = false;
      }
   }
}
