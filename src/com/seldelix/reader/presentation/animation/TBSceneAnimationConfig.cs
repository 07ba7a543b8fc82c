/*
 * Bundles one scene's animations, sprites, layout and user-defined action logic, together with the
 * reader version the scene was tuned for.
 */
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.layout;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.seldelix.reader.presentation.animation
{
    public class TBSceneAnimationConfig
    {
        public float OptimizedForReaderVersion = -1; //we set it to -1 per default if it was not optiized for a reader version it will play anyway
        /// <summary>
        /// Reads through AnimationScene, so AnimationScene must be assigned first or this throws.
        /// </summary>
        public Dictionary<String, TBAnimation> SceneAnimations
        {
            get
            {
                return AnimationScene.Animations;
            }
        }

        public TBAnimationScene AnimationScene;
        public Dictionary<String, TBSprite> SceneSprites;
        public TBPicturebookSceneLayout SceneLayout;


        public Dictionary<String, TBUserDefinedLogicObject> UserDefinedAnimationActionLogic;

        /// <summary>
        /// Logs each sprite key with a DUMP: prefix; SceneSprites must be non-null.
        /// </summary>
        public void DumpSceneSpriteIds()
        {
            foreach (KeyValuePair<string, TBSprite> spritePair in SceneSprites)
            {
                TBLog.LogInfo("DUMP:" + spritePair.Key);
            }
        }
    }
}
