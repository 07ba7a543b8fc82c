/*
 * Singleton that, in Init, adds the absolute/relative, attach and free-object animation cores as
 * components on its own game object and keeps references to them. It also offers static checks
 * that the other cores run on a scene animation config before using it.
 */
using UnityEngine;

using System;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.next.utils;
using com.seldelix.reader.presentation.animation;

namespace com.seldelix.reader.presentation.animation
{
	public class TBAnimationCore : MonoSingleton <TBAnimationCore>
	{
		public AbsoluteRelativeAnimationCore ARAnimationCore;
		public AttachAnimationCore AttachAnimationCore;
		public FreeObjectAnimationCore FreeObjectAnimationCore;

		protected override void Init ()
		{
			ARAnimationCore = gameObject.AddComponent<AbsoluteRelativeAnimationCore> ();
			AttachAnimationCore = gameObject.AddComponent<AttachAnimationCore> ();
			FreeObjectAnimationCore = gameObject.AddComponent<FreeObjectAnimationCore> ();
		}

		public static Boolean ConfigIsValid(TBSceneAnimationConfig config)
		{
			// Both fields must be set. The config itself is dereferenced, so it must not be null.
			return config.AnimationScene != null && config.SceneSprites != null; 
		}

		public static Boolean ConfigHasAnimations(TBSceneAnimationConfig config)
		{
			// Counts sprites only and reads SceneSprites directly, so ConfigIsValid should pass
			// first.
			return config.SceneSprites.Count > 0;
		}

	}
}
