/*
 * Turns the sprites listed in the layout's free-sprite physics properties into physics-driven free
 * objects inside a walled box. For a valid config with at least one free sprite, it places four
 * walls around the scaled viewport and two bottom corners. For each property whose sprite is
 * found, it creates a FreeObject prefab in the sprite's place and reparents the sprite under that
 * object's core. Any free object raising OnFreed makes BecomeFreeAll free all of them. Destroy
 * removes only the walls and corners.
 */
using UnityEngine;
using System.Collections.Generic;
using com.seldelix.reader.presentation.layout;
using com.next.utils;
using com.seldelix.reader.utils;

namespace com.seldelix.reader.presentation.animation
{
	public class FreeObjectAnimationCore : MonoBehaviour
	{
		/// <summary>
		/// Kept so that Destroy can remove them later.
		/// </summary>
		private GameObject topWall;
		private GameObject bottomWall;
		private GameObject leftWall;
		private GameObject rightWall;
		private GameObject leftBottomCorner;
		private GameObject rightBottomCorner;
		/// <summary>
		/// Counts attached sprites to stagger depth. The third sprite, for example, gets
		/// FREE_OBJECTS_DEPTH + 2 and so draws above the first two.
		/// </summary>
		private int freeObjectCount;
		private List<FreeObject> freeObjects;

		public FreeObjectAnimationCore ()
		{
		}

		public static bool ShowTouchArea = false;

		public void SetupFreeObjectAnimations(TBSceneAnimationConfig config)
		{
			// The list is reset before the validity check, so an invalid config leaves it empty.
			freeObjects = new List<FreeObject>();

			if (TBAnimationCore.ConfigIsValid(config)) 
			{
				setupFreeObjects (config);
			}
		}

		private void setupFreeObjects(TBSceneAnimationConfig config)
		{
			freeObjectCount = 0;
			List<PhysicsProperties> freeSprites = config.SceneLayout.FreeSpritePhysicsProperties;
			// Walls and corners are built only when there is at least one free sprite.
			if(freeSprites.Count > 0)
			{
	    		setupWalls (config);
	    		setupCorners (config);

				foreach(PhysicsProperties physicsProperties in freeSprites)
				{
					TBSprite freeObjectView = null;
					// A property whose sprite ID is not in the scene is skipped silently.
					if (config.SceneSprites.TryGetValue (physicsProperties.SpriteReferenceId, out freeObjectView))
					{
						setupFreeObject (freeObjectView, physicsProperties);
					}
				}
			}
		}

		private void setupFreeObject(TBSprite sprite, PhysicsProperties physicsProperties)
		{
			// The prefab becomes a sibling of the sprite under the same parent, keeping its layer.
			// The sprite's local transform is then copied so the free object takes the sprite's
			// place.
			GameObject freeObjectGO = NGUITools.AddChildWithoutLayerChange (sprite.SpriteTexture.transform.parent.gameObject, Resources.Load ("Prefabs/FreeObjects/FreeObject") as GameObject);
			FreeObject freeObject = freeObjectGO.GetComponent<FreeObject> ();
			freeObject.PhysicsProperties = physicsProperties;

			freeObject.transform.localPosition = sprite.SpriteTexture.transform.localPosition;
			freeObject.transform.localRotation = sprite.SpriteTexture.transform.localRotation;
			freeObject.transform.localScale = sprite.SpriteTexture.transform.localScale;
			freeObjects.Add (freeObject);
			// Every free object shares this handler, so freeing any one frees the whole set.
			freeObject.OnFreed += BecomeFreeAll;

			// Must follow the transform copy, because this reparents the sprite and resets its
			// local transform.
			attachSpriteToFreeObject (sprite, freeObject);
		}

		private void BecomeFreeAll()
		{
			// Covers the whole list, including the object that raised the event. Objects without a
			// drag script only get the physics call.
			foreach(FreeObject freeObject in freeObjects)
			{
				freeObject.CoreObjectHelper.DisableCoreObjectPhysics (false);
				PhysicsDragObject dragScript = freeObject.DragScript;
				if(dragScript != null)
				{
					dragScript.BecomeFree ();
				}
			}
		}

		private void attachSpriteToFreeObject(TBSprite sprite, FreeObject freeObject)
		{
			// Clearing the NGUI anchor targets stops anchoring from pulling the reparented sprite
			// back to its layout position.
			sprite.SpriteTexture.leftAnchor.target = null;
			sprite.SpriteTexture.rightAnchor.target = null;
			sprite.SpriteTexture.topAnchor.target = null;
			sprite.SpriteTexture.bottomAnchor.target = null;

			sprite.depth = TBConst.FREE_OBJECTS_DEPTH + freeObjectCount;
			freeObject.DragHelperDepth = sprite.depth;

			// With an identity local transform under the core object, the sprite follows the
			// physics body exactly.
			sprite.SpriteTexture.transform.parent = freeObject.CoreObject.transform;
			sprite.SpriteTexture.transform.localPosition = Vector3.zero;
			sprite.SpriteTexture.transform.localRotation = Quaternion.identity;
			sprite.SpriteTexture.transform.localScale = Vector3.one;

			if(ShowTouchArea)
			{
				GameObject gameObjectWithTexture = new GameObject("DEBUG_FreeObject");
				gameObjectWithTexture.transform.parent = freeObject.CoreObject.transform;
				gameObjectWithTexture.gameObject.transform.localPosition = Vector3.zero;
				gameObjectWithTexture.gameObject.transform.localRotation = Quaternion.identity;
				gameObjectWithTexture.gameObject.transform.localScale = Vector3.one;

				UITexture texture = TBUIUtils.AddTextureToGameObject("DEBUG_FreeObject", gameObjectWithTexture);
				texture.mainTexture = Resources.Load("Images/Debug/freeObject", typeof(Texture)) as Texture;
				texture.alpha = 0.5f;
				texture.width = sprite.SpriteTexture.width;
				texture.height = sprite.SpriteTexture.height;
				texture.depth = sprite.depth + 1;
			}

			// Incremented after use, so the first object gets offset 0.
			freeObjectCount++;
		}

		private void setupWalls(TBSceneAnimationConfig config)
		{
    		GameObject parent = config.SceneLayout.LayoutParent;
    		// Only width and height are divided by the scale factor. For example, a 2048-wide
    		// viewport at scale 2 gives 1024 local units, while x and y stay unscaled.
    		Rect parentRect = new Rect(
    			config.SceneLayout.ViewPort.x, 
    			config.SceneLayout.ViewPort.y,
    			config.SceneLayout.ViewPort.width / config.SceneLayout.ScaleFactor,
    			config.SceneLayout.ViewPort.height / config.SceneLayout.ScaleFactor);
    		setupTopBottomWalls (parent, parentRect);
    		setupLeftRightWalls (parent, parentRect);
		}

		private void setupTopBottomWalls (GameObject parent, Rect parentRect)
		{
			topWall = NGUITools.AddChildWithoutLayerChange (parent, Resources.Load ("Prefabs/FreeObjects/TopBottomWall") as GameObject);
			bottomWall = NGUITools.AddChildWithoutLayerChange (parent, Resources.Load ("Prefabs/FreeObjects/TopBottomWall") as GameObject);

			// Intentionally Inverting
			Vector3 vector = topWall.transform.localPosition;
			// Each wall's centre is offset by half the rect height plus half the wall thickness,
			// so its inner face lies on the rect edge. With a height of 768 and a thickness of
			// 100, the offset is 434.
			topWall.transform.localPosition = new Vector3 (vector.x, vector.y - parentRect.height / 2f - TBConst.TOP_BOTTOM_WALL_SCALE.y / 2f, vector.z);
			topWall.transform.localScale = TBConst.TOP_BOTTOM_WALL_SCALE;
			vector = bottomWall.transform.localPosition;
			bottomWall.transform.localPosition = new Vector3 (vector.x, vector.y + parentRect.height / 2f + TBConst.TOP_BOTTOM_WALL_SCALE.y / 2f, vector.z);
			bottomWall.transform.localScale = TBConst.TOP_BOTTOM_WALL_SCALE;
		}

		private void setupLeftRightWalls (GameObject parent, Rect parentRect)
		{
			leftWall = NGUITools.AddChildWithoutLayerChange (parent, Resources.Load ("Prefabs/FreeObjects/LeftRightWall") as GameObject);
			rightWall = NGUITools.AddChildWithoutLayerChange (parent, Resources.Load ("Prefabs/FreeObjects/LeftRightWall") as GameObject);

			// Intentionally Inverting
			Vector3 vector = leftWall.transform.localPosition;
			// Same placement horizontally, using half the rect width plus half the wall thickness.
			leftWall.transform.localPosition = new Vector3 (vector.x - parentRect.width / 2f - TBConst.LEFT_RIGHT_WALL_SCALE.x / 2f, vector.y, vector.z);
			leftWall.transform.localScale = TBConst.LEFT_RIGHT_WALL_SCALE;
			vector = rightWall.transform.localPosition;
			rightWall.transform.localPosition = new Vector3 (vector.x + parentRect.width / 2f + TBConst.LEFT_RIGHT_WALL_SCALE.x / 2f, vector.y, vector.z);
			rightWall.transform.localScale = TBConst.LEFT_RIGHT_WALL_SCALE;
		}

		private void setupCorners(TBSceneAnimationConfig config)
		{
			GameObject parent = config.SceneLayout.LayoutParent;
			Rect parentRect = new Rect(
				config.SceneLayout.ViewPort.x, 
				config.SceneLayout.ViewPort.y,
				config.SceneLayout.ViewPort.width / config.SceneLayout.ScaleFactor,
				config.SceneLayout.ViewPort.height / config.SceneLayout.ScaleFactor);

			setupBottomCorners (parent, parentRect);
		}

		private void setupBottomCorners (GameObject parent, Rect parentRect)
		{
			leftBottomCorner = NGUITools.AddChildWithoutLayerChange (parent, Resources.Load ("Prefabs/FreeObjects/Corner") as GameObject);
			rightBottomCorner = NGUITools.AddChildWithoutLayerChange (parent, Resources.Load ("Prefabs/FreeObjects/Corner") as GameObject);

			Vector3 vector = leftBottomCorner.transform.localPosition;
			// Unlike the walls, the corners ignore the prefab's x and y. They sit at plus and
			// minus half the width, and at rect.y minus half the height.
			leftBottomCorner.transform.localPosition = new Vector3 (-parentRect.width / 2f, parentRect.y - parentRect.height / 2f, vector.z);
			leftBottomCorner.transform.localScale = TBConst.CORNER_SCALE;
			vector = rightBottomCorner.transform.localPosition;
			rightBottomCorner.transform.localPosition = new Vector3 (parentRect.width / 2f, parentRect.y - parentRect.height / 2f, vector.z);
			rightBottomCorner.transform.localScale = TBConst.CORNER_SCALE;
		}

		/// <summary>
		/// The calls inside resolve to UnityEngine.Object.Destroy because they pass a GameObject.
		/// The fields are not cleared and the free objects are left in place.
		/// </summary>
		public void Destroy() {
			Destroy (topWall);
			Destroy (bottomWall);
			Destroy (leftWall);
			Destroy (rightWall);
			Destroy (leftBottomCorner);
			Destroy (rightBottomCorner);
		}
	}
}
