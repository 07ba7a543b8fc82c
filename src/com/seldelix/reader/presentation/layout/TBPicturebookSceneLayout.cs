/*
 * Builds an NGUI scene for one picturebook frame. The constructor turns the frame size and its
 * region into scene points and scales the scene so the region fits the `gn` rect. It then moves
 * and scales LayoutParent so the region centre sits at the origin, shifting the scene to close
 * gaps at its edges. Load waits for the background and overlay textures, then creates the
 * background sprite, image sprites, scratchable sprites and labels at positions converted from
 * percentages, and raises OnLayoutLoaded. Localized and non-localized overlays are kept in
 * separate dictionaries so Co_ResetLayout can reapply their attributes and
 * DestroyLocalizedOverlays can remove the language-specific ones alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.next.utils;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.reader.utils;
using com.seldelix.reader.core;

namespace com.seldelix.reader.presentation.layout
{
    /// <summary>
    /// The layout's own coordinates put (0,0) at the scene centre with y growing upward. Overlay
    /// positions are converted into that space from percentages of the scene size, measured from
    /// the top-left corner.
    /// </summary>
    public class TBPicturebookSceneLayout : TBLayout
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is read only while the constructor runs,
        /// so it must be set before a layout is built for the debug region overlay to appear.
        /// </summary>
        public static bool ShowRegion = false;

        private TBSprite layoutBackground;

        /// <summary>
        /// Non-localized image sprites keyed by sprite ID. loadAllImages replaces the whole
        /// dictionary, and scratchable overlays never land here.
        /// </summary>
        private Dictionary<string, TBSprite> layoutImages = new Dictionary<string, TBSprite>();
        /// <summary>
        /// Same as layoutImages, but for overlays of the selected language.
        /// </summary>
        private Dictionary<string, TBSprite> localizedLayoutImages = new Dictionary<string, TBSprite>();

        /// <summary>
        /// Label dictionaries are filled by loadAllLabels even for a textblade scene, where the
        /// labels are created but not added to the layout.
        /// </summary>
        private Dictionary<string,TBLabel> layoutLabels = new Dictionary<string,TBLabel>();
        private Dictionary<string,TBLabel> localizedLayoutLabels = new Dictionary<string, TBLabel>();

        /// <summary>
        /// Scratchable sprites keyed by ID, from both localized and non-localized overlays. Because
        /// they are kept apart from the image dictionaries, the reset and merge methods skip them.
        /// </summary>
        private Dictionary<string, TBScratchableSprite> scratchableTextures = new Dictionary<string, TBScratchableSprite>();
        /// <summary>
        /// One entry per free image that has a non-empty ID, in creation order.
        /// </summary>
        private List<PhysicsProperties> freeSpritesPhysicalProperties = new List<PhysicsProperties>();

        /// <summary>
        /// Taken from the book details and looked up by sprite ID to read physics values for free
        /// images.
        /// </summary>
        private Dictionary<string, TBUserDefinedLogicObject> actionObjects;

        private TBPicturebookFrame sceneFrame;

        private string selectedLanguageCode;
        /// <summary>
        /// True only when the book is a textblade book and this frame shows its textblade. When
        /// true, labels are not added to the layout.
        /// </summary>
        private bool isTextbladeScene;
        /// <summary>
        /// Frame size converted to NGUI points. Its width and height are the reference for every
        /// percentage conversion and for the cursor collider.
        /// </summary>
        private Rect scene;
        /// <summary>
        /// The frame region scaled into scene points. Its x and y are replaced by the offset that
        /// moves the region centre onto the scene centre.
        /// </summary>
        private Rect region;
        /// <summary>
        /// Scene size after fitting to `gn`; its x and y become the local position of LayoutParent.
        /// </summary>
        private Rect scaledScene;
        /// <summary>
        /// region multiplied by scaleFactor; centerRegion copies its x and y into scaledScene.
        /// </summary>
        private Rect scaledRegion;
        /// <summary>
        /// Top-left based rect of the part of `gn` covered by the placed scene.
        /// </summary>
        private Rect viewPort;

        /// <summary>
        /// Uniform scale applied to LayoutParent, equal to scaledScene.width / scene.width.
        /// </summary>
        private float scaleFactor;
        /// <summary>
        /// Ratio of the NGUI manual height to the original frame height. It is used only to bring
        /// animation positions into layout points.
        /// </summary>
        private float scaleFactorOriginalSceneToNGUIManualHeight;

        /// <summary>
        /// Gaps between the scaled scene and `gn` after centring. A positive value means free
        /// space; a negative value means the scene overhangs.
        /// </summary>
        private Spaces spacesAroundScene;

        /// <summary>
        /// All geometry is computed here through initLayout, so the rects, scale factor and
        /// LayoutParent transform are ready before Load runs.
        /// </summary>
        public TBPicturebookSceneLayout(TBPicturebookScene scene, GameObject parent,
                                        string selectedLanguageCode, ExtendedBookDetails bookDetails) :
            base(scene.SceneID + "[PicturebookScene]", parent)
        {
            sceneFrame = scene.SceneFrame;

            this.selectedLanguageCode = selectedLanguageCode;
            isTextbladeScene = bookDetails.BookReaderConfig.IsTextbladeBook && scene.SceneFrame.TextbladeIsVisible;

            actionObjects = bookDetails.userDefinedActionObjects;

            initLayout(scene);
        }

        /// <summary>
        /// Reapplies position, size, anchor, rotation, opacity and scale from the frame's overlays
        /// to the existing image sprites. Non-localized sprites are handled in one frame and
        /// localized ones in the next. Labels, the background and scratchable sprites are left as
        /// they are, and nothing happens when there is no frame.
        /// </summary>
        public override IEnumerator Co_ResetLayout()
        {
            if (sceneFrame != null)
            {
                resetLayoutImagesAttributes();
                yield return null;

                resetLocalizedLayoutImagesAttributes();
                yield return null;
            }
        }

        private void resetLayoutImagesAttributes()
        {
            // Non-localized sprites are matched against the overlays returned for the literal code
            // "XX", not the selected language.
            var overlays = sceneFrame.getLocalizedFrameOverlaysByLanguageCode("XX");

            foreach (KeyValuePair<string, TBSprite> kvp in layoutImages)
            {
                string key = kvp.Key;
                TBSprite sprite = kvp.Value;
                applyAttributesForImageWithKey(key, sprite, overlays);
            }
        }

        private void resetLocalizedLayoutImagesAttributes()
        {
            var overlays = sceneFrame.getLocalizedFrameOverlaysByLanguageCode(selectedLanguageCode);

            foreach (KeyValuePair<string, TBSprite> kvp in localizedLayoutImages)
            {
                string key = kvp.Key;
                TBSprite sprite = kvp.Value;
                applyAttributesForImageWithKey(key, sprite, overlays);
            }
        }

        /// <summary>
        /// A sprite keeps its current attributes when its key has no overlay or when that overlay
        /// is not an image overlay.
        /// </summary>
        private void applyAttributesForImageWithKey(string key, TBSprite sprite, Dictionary<string, TBPicturebookOverlay> overlays)
        {
            if (overlays != null && overlays.ContainsKey(key))
            {
                TBPicturebookOverlay overlay = overlays[key];
                if (overlay is TBPicturebookImageOverlay)
                {
                    applyOverlayAttributesToSprite((TBPicturebookImageOverlay)overlay, sprite);
                }
            }
        }

        /// <summary>
        /// Each texture is loaded and awaited in turn before any sprite or label exists. Then the
        /// cursor collider, background, images and labels are built in that order.
        /// </summary>
        public override IEnumerator Load()
        {
            // load background and store it in inner cache
            yield return TBTextureLoader.Instance.StartCoroutine(
                TBTextureLoader.Instance.Co_LoadTexture(
                    sceneFrame.FrameId, sceneFrame.FrameBackgroundFilePath, false));

            // load all image overlays and store them in inner cache
            foreach (KeyValuePair<string, TBPicturebookOverlay> keyValue in sceneFrame.getAllFrameOverlaysByLanguage(selectedLanguageCode))
            {
                TBPicturebookOverlay overlay = keyValue.Value;
                if (overlay != null && overlay is TBPicturebookImageOverlay)
                {
                    TBPicturebookImageOverlay imageOverlay = (TBPicturebookImageOverlay)overlay;
                    yield return TBTextureLoader.Instance.StartCoroutine(
                        TBTextureLoader.Instance.Co_LoadTexture(
                            imageOverlay.OverlayID, imageOverlay.OverlayImagePath, false));
                }
            }

            setupAttachedObjectsCursor();

            loadBackground();
            loadAllImages();
            loadAllLabels();

            // Waits one frame before announcing the load.
            yield return null;

            // invoke layout loaded
            if (OnLayoutLoaded != null)
            {
                OnLayoutLoaded();
            }
        }

        /// <summary>
        /// Which entry wins on a shared ID depends on DictionaryHelper.Merge. TextLabelsForLayout
        /// passes the two dictionaries in the opposite order.
        /// </summary>
        public List<TBLabel> GetAllLabels()
        {
            var mergedLabels = DictionaryHelper.Merge(localizedLayoutLabels, layoutLabels);
            return DictionaryHelper.GetListFromDictionary(mergedLabels);
        }

        /// <summary>
        /// Scratchable sprites and the background are not part of this result.
        /// </summary>
        public Dictionary<string, TBSprite> GetAllLayoutImages()
        {
            return DictionaryHelper.Merge(localizedLayoutImages, layoutImages);
        }

        #region Layout Utility Functions

        /// <summary>
        /// Order matters. initRects fills scene and region, initScaledRects needs both to compute
        /// scaledScene, scaleFactor and scaledRegion, and adjustSceneToRegion places the parent
        /// from those.
        /// </summary>
        private void initLayout(TBPicturebookScene scene)
        {
            scaleFactorOriginalSceneToNGUIManualHeight = getScaleFactorOriginalSceneToNGUIManualHeight(scene);

            Rect sceneFrameSize = new Rect(0f, 0f, scene.SceneFrame.FrameSize.x, scene.SceneFrame.FrameSize.y);

            initRects(sceneFrameSize, scene.SceneFrame.FrameRegion);
            initScaledRects();

            adjustSceneToRegion();

            if (ShowRegion)
            {
                makeRegionVisible();
            }
        }

        /// <summary>
        /// Example: a manual height of 768 and a frame height of 1536 give 0.5.
        /// </summary>
        private float getScaleFactorOriginalSceneToNGUIManualHeight(TBPicturebookScene originalScene)
        {
            return TBUIUtils.getCurrentNGUIManualHeight(gameObject) / originalScene.SceneFrame.FrameSize.y;
        }

        /// <summary>
        /// Adds a child with a BoxCollider the size of the scene in NGUI points. It relies on
        /// initRects having already set the scene rect.
        /// </summary>
        private void setupAttachedObjectsCursor()
        {
            GameObject _ATTACHED_OBJECTS_CURSOR = NGUITools.AddChild(gameObject);
            _ATTACHED_OBJECTS_CURSOR.name = "ATTACHED_OBJECTS_CURSOR";

            BoxCollider boxCol = _ATTACHED_OBJECTS_CURSOR.AddComponent<BoxCollider>();
            boxCol.size = new Vector2(scene.width, scene.height);
        }
        #endregion

        #region Load All Layout Overlays

        /// <summary>
        /// Wraps the frame background in an image overlay so it goes through the same sprite
        /// creation and attribute path as other images.
        /// </summary>
        private void loadBackground()
        {
            TBPicturebookImageOverlay backgroundOverlay =
                new TBPicturebookImageOverlay(sceneFrame.FrameId, sceneFrame.FrameBackgroundFilePath);

            layoutBackground = createAndAddSpriteFromImageOverlay(backgroundOverlay);
        }

        /// <summary>
        /// Localized sprites are created and added to the layout before non-localized ones. Each
        /// call returns a new dictionary that replaces the field.
        /// </summary>
        private void loadAllImages()
        {
            localizedLayoutImages = loadAndAddImagesToLayout(sceneFrame.getLocalizedFrameOverlaysByLanguageCode(selectedLanguageCode));
            layoutImages = loadAndAddImagesToLayout(sceneFrame.getNonLocalizedFrameOverlays());
        }

        /// <summary>
        /// Scratchable overlays go only into scratchableTextures and are not returned. Free images
        /// are returned and also get a physics entry, and all other image types are returned as
        /// plain sprites. Text overlays and null entries are skipped, and a repeated sprite ID
        /// within one call makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, TBSprite> loadAndAddImagesToLayout(Dictionary<string, TBPicturebookOverlay> overlayDict)
        {
            Dictionary<string, TBSprite> loadedSprites = new Dictionary<string, TBSprite>();

            foreach (KeyValuePair<string, TBPicturebookOverlay> keyValue in overlayDict)
            {
                TBPicturebookOverlay overlay = keyValue.Value;
                if (overlay != null && overlay is TBPicturebookImageOverlay)
                {
                    TBPicturebookImageOverlay imageOverlay = (TBPicturebookImageOverlay)overlay;

                    if (imageOverlay.OverlayType == IMAGE_OVERLAY_TYPE.SCRATCHABLE_IMAGE)
                    {
                        createAndAddScratchableTextureFromImageOverlay(imageOverlay);
                    }
                    else if (imageOverlay.OverlayType == IMAGE_OVERLAY_TYPE.FREE_IMAGE)
                    {
                        TBSprite sprite = createAndAddSpriteFromImageOverlay(imageOverlay);
                        loadedSprites.Add(sprite.SpriteID, sprite);
                        createAndAddFreeSpritePhysicalPropertyFromSpriteID(sprite.SpriteID);
                    }
                    else
                    {
                        TBSprite sprite = createAndAddSpriteFromImageOverlay(imageOverlay);
                        loadedSprites.Add(sprite.SpriteID, sprite);
                    }
                }
            }

            return loadedSprites;
        }

        /// <summary>
        /// Placement works as for a plain sprite, except that opacity is not applied. The sprite
        /// joins the layout before its attributes are set, and a repeated ID makes the Add into
        /// scratchableTextures throw.
        /// </summary>
        private TBScratchableSprite createAndAddScratchableTextureFromImageOverlay(TBPicturebookImageOverlay scratchOverlay)
        {
            TBScratchableSprite scratchSprite = new TBScratchableSprite(scratchOverlay.SortCounter, 
                                                                        scratchOverlay.OverlayID, scratchOverlay.OverlayImagePath);
            AddScratchableSprite(scratchSprite);

            Vector4 convertedPositionAndSize =
                convertPositionAndSizePercentagesToPixels(scratchOverlay.OverlayPosition, scratchOverlay.OverlayDimensions);
            Vector2 convertedAnchorPoint =
                convertAnchorPositionPercentagesToPixels(scratchOverlay.OverlayPosition, scratchOverlay.OverlayDimensions, scratchOverlay.OverlayAnchorPoint);

            scratchSprite.Position = new Vector2(convertedPositionAndSize.x, convertedPositionAndSize.y);
            scratchSprite.Size = new Vector2(convertedPositionAndSize.z, convertedPositionAndSize.w);
            scratchSprite.AnchorPoint = new Vector2(convertedAnchorPoint.x, convertedAnchorPoint.y);
            scratchSprite.Rotation = scratchOverlay.OverlayRotation;
            scratchSprite.Scale = scratchOverlay.OverlayScale;

            scratchableTextures.Add(scratchSprite.ID, scratchSprite);

            return scratchSprite;
        }

        /// <summary>
        /// When isTextbladeScene is true, labels are still created and stored but not added to the
        /// layout.
        /// </summary>
        private void loadAllLabels()
        {
            localizedLayoutLabels = loadLabelsAndOptionalAdd(
                sceneFrame.getLocalizedFrameOverlaysByLanguageCode(selectedLanguageCode),
                !isTextbladeScene);

            layoutLabels = loadLabelsAndOptionalAdd(sceneFrame.getNonLocalizedFrameOverlays(), !isTextbladeScene);
        }

        /// <summary>
        /// Only text overlays become labels. optionalAdd is passed through and decides whether each
        /// label joins the layout.
        /// </summary>
        private Dictionary<string, TBLabel> loadLabelsAndOptionalAdd(
                Dictionary<string, TBPicturebookOverlay> overlayDict, bool optionalAdd)
        {
            Dictionary<string,TBLabel> loadedLabels = new Dictionary<string, TBLabel>();

            foreach (KeyValuePair<string, TBPicturebookOverlay> keyValue in overlayDict)
            {
                TBPicturebookOverlay overlay = keyValue.Value;
                if (overlay != null && overlay is TBPicturebookTextOverlay)
                {
                    TBPicturebookTextOverlay textOverlay = (TBPicturebookTextOverlay)overlay;
                    TBLabel label = createLabelAndOptionalAddFromTextOverlay(textOverlay, optionalAdd);
                    if (label != null)
                    {
                        loadedLabels.Add(label.LabelId, label);
                    }
                }
            }

            return loadedLabels;
        }

        /// <summary>
        /// Adds each label through AddLabel, the step that loadLabelsAndOptionalAdd skips when its
        /// flag is false.
        /// </summary>
        private void addLabelsToLayout(Dictionary<string, TBLabel> allLabels)
        {
            foreach (TBLabel label in allLabels.Values)
            {
                AddLabel(label);
            }
        }
        #endregion

        #region Single overlay load functions

        /// <summary>
        /// The sprite is added to the layout with the overlay's sort counter before its attributes
        /// are applied.
        /// </summary>
        private TBSprite createAndAddSpriteFromImageOverlay(TBPicturebookImageOverlay overlay)
        {
            TBSprite sprite = new TBSprite(overlay.SortCounter, overlay.OverlayID);
            AddSprite(sprite);

            applyOverlayAttributesToSprite(overlay, sprite);
            return sprite;
        }

        /// <summary>
        /// Position is the overlay centre and the anchor is an offset from that centre, both in
        /// scene points.
        /// </summary>
        private void applyOverlayAttributesToSprite(TBPicturebookImageOverlay overlay, TBSprite sprite)
        {
            Vector4 convertedPositionAndSize =
                convertPositionAndSizePercentagesToPixels(overlay.OverlayPosition, overlay.OverlayDimensions);
            Vector2 convertedAnchorPoint =
                convertAnchorPositionPercentagesToPixels(overlay.OverlayPosition, overlay.OverlayDimensions, overlay.OverlayAnchorPoint);

            sprite.Position = new Vector2(convertedPositionAndSize.x, convertedPositionAndSize.y);
            sprite.Size = new Vector2(convertedPositionAndSize.z, convertedPositionAndSize.w);
            sprite.AnchorPoint = new Vector2(convertedAnchorPoint.x, convertedAnchorPoint.y);
            sprite.Rotation = overlay.OverlayRotation;
            sprite.Alpha = overlay.OverlayOpacity;
            sprite.Scale = overlay.OverlayScale;
        }

        /// <summary>
        /// Physics values come only from the first action of the first event of the matching logic
        /// object, and only when that action is a TBUserDefinedAction. Otherwise the entry keeps
        /// the values PhysicsProperties starts with. A null or empty ID adds nothing.
        /// </summary>
        private void createAndAddFreeSpritePhysicalPropertyFromSpriteID(string spriteID)
        {
            PhysicsProperties physicalProperty = null;

            if (!string.IsNullOrEmpty(spriteID))
            {
                physicalProperty = new PhysicsProperties(spriteID);

                if (actionObjects.ContainsKey(spriteID))
                {
                    TBUserDefinedLogicObject logicObject = actionObjects[spriteID];
                    if (logicObject != null && logicObject.Events.Count > 0)
                    {
                        TBEvent eventObject = logicObject.Events[0];
                        if (eventObject.Actions.Count > 0)
                        {
                            TBAction action = eventObject.Actions[0];
                            if (action is TBUserDefinedAction)
                            {
                                TBUserDefinedAction udaction = (TBUserDefinedAction)action;
                                physicalProperty.BecomeFree = udaction.BecomeFree;
                                physicalProperty.Gravity = udaction.Gravity;
                                physicalProperty.Elasticity = udaction.Elasticity;
                                physicalProperty.Friction = udaction.Friction;
                            }
                        }
                    }
                }
            }

            if (physicalProperty != null)
            {
                freeSpritesPhysicalProperties.Add(physicalProperty);
            }
        }

        /// <summary>
        /// Only the first text entry is used. The negated flag and the reader's shift-text option
        /// are also handed to the TBLabel constructor, and attributes are applied whether or not
        /// the label was added.
        /// </summary>
        private TBLabel createLabelAndOptionalAddFromTextOverlay(TBPicturebookTextOverlay overlay, bool addLabel)
        {
            TBLabel label = new TBLabel(overlay.SortCounter, overlay.OverlayID, overlay.TextEntries[0], !addLabel, 
                                                        Reader.Instance.PicturebookReader.ShiftTextOption);
            if (addLabel)
            {
                AddLabel(label);
            }

            applyOverlayAttributesToLabel(overlay, label);
            return label;
        }

        /// <summary>
        /// Unlike sprites, the position is the overlay's top-left corner rather than its centre.
        /// The anchor point is passed on as the overlay gives it, without conversion to points.
        /// </summary>
        private void applyOverlayAttributesToLabel(TBPicturebookTextOverlay overlay, TBLabel label)
        {
            Vector4 convertedPositionAndSize =
                convertPositionAndSizePercentagesToPixelsLabel(overlay.OverlayPosition, overlay.OverlayDimensions);

            label.Position = new Vector2(convertedPositionAndSize.x, convertedPositionAndSize.y);
            label.Size = new Vector2(convertedPositionAndSize.z, convertedPositionAndSize.w);
            label.AnchorPoint = overlay.OverlayAnchorPoint;
            label.Rotation = overlay.OverlayRotation;
            label.Alpha = overlay.OverlayOpacity;
            label.Scale = overlay.OverlayScale;
        }
        #endregion

        #region Init Layout based on region concept

        /// <summary>
        /// The parameter `scene` hides the field. The field receives the NGUI-point version, and
        /// the region is scaled by the smaller axis ratio between the two sizes. Region x and y are
        /// then replaced by the centre-origin offset, and the viewport set here from the
        /// unconverted size is recomputed in adjustSceneToRegion.
        /// </summary>
        private void initRects(Rect scene, Rect region)
        {
            this.scene = TBUIUtils.convertRectToNGUIPoints(scene, this.gameObject);
            this.region = scaleRegionByFactor(region, getScaleFactorFromRects(scene, this.scene));
            this.viewPort = getViewPortForScene(scene);
            Vector2 centerPivotRegion = convertFromTopLeftOriginToCenterOrigin(this.region, new Vector2(this.scene.width, this.scene.height));
            this.region.x = centerPivotRegion.x;
            this.region.y = centerPivotRegion.y;
        }

        /// <summary>
        /// Example: 2048x1536 to 1024x768 gives 0.5 on both axes. With unequal ratios the smaller
        /// one is used, so the region keeps its proportions.
        /// </summary>
        private float getScaleFactorFromRects(Rect rectOne, Rect rectTwo)
        {
            float scaleWidth = rectTwo.width / rectOne.width;
            float scaleHeight = rectTwo.height / rectOne.height;

            return (Math.Min(scaleWidth, scaleHeight));
        }

        private Rect scaleRegionByFactor(Rect region, float factor)
        {
            return new Rect(region.x * factor, region.y * factor, region.width * factor, region.height * factor);
        }

        private float calculateRatio(float width, float height)
        {
            return width / height;
        }

        /// <summary>
        /// scaleFactor must be computed after scaledScene, and scaledRegion after scaleFactor.
        /// </summary>
        private void initScaledRects()
        {
            this.scaledScene = getScaledScene();
            this.scaleFactor = getScaleFactor();
            this.scaledRegion = getScaledRegion();
        }

        /// <summary>
        /// Example: `gn` 1024x768 has ratio 1.33, scene 2048x1536 has 1.33, and region 1600x1536
        /// about 1.04. Both outer and inner ratios exceed the region ratio, so height is 768 and
        /// width 768 × 1.33 = 1024, giving a scale factor of 0.5. Only width and height are set
        /// here; x and y stay 0 until centerRegion.
        /// </summary>
        private Rect getScaledScene()
        {
            float outsideRatio = calculateRatio(gn.width, gn.height);
            float insideRatio = calculateRatio(scene.width, scene.height);
            float regionRatio = calculateRatio(region.width, region.height);

            Rect scaledScene = new Rect();

            if (outsideRatio > regionRatio)
            {
                if (insideRatio > regionRatio)
                {
                    // FIT HEIGHT, SCALE WIDTH
                    scaledScene.height = gn.height;
                    scaledScene.width = scaledScene.height * insideRatio;
                }
                else
                {
                    // FIT WIDTH
                    scaledScene.width = gn.height * regionRatio;
                    scaledScene.height = scaledScene.width / insideRatio;
                }
            }
            else
            {
                if (insideRatio > regionRatio)
                {
                    // FIT WIDTH, SCALE HEIGHT
                    scaledScene.height = gn.width / regionRatio;
                    scaledScene.width = scaledScene.height * insideRatio;
                }
                else
                {
                    // FIT HEIGHT
                    scaledScene.width = gn.width;
                    scaledScene.height = scaledScene.width / insideRatio;
                }
            }

            return scaledScene;
        }

        private float getScaleFactor()
        {
            return scaledScene.width / scene.width;
        }

        private Rect getScaledRegion()
        {
            return scaleRegionByFactor(this.region, this.scaleFactor);
        }

        /// <summary>
        /// Runs in order: move the scene so the region centre is at the origin, measure gaps
        /// against `gn`, and shift to close gaps where allowed. Then it computes the viewport from
        /// the final position and applies it to LayoutParent.
        /// </summary>
        private void adjustSceneToRegion()
        {
            centerRegion();

            this.spacesAroundScene = calculateSpacesBetweenRects(this.scaledScene, gn);

            tryToOptimizeScenePosition();

            this.viewPort = getViewPortForScene(scaledScene);

            applyPositionAndSizeToGameObject();
        }

        /// <summary>
        /// Region x and y hold the offset that moves the region centre to the scene centre. Copying
        /// the scaled values therefore puts the region centre at the layout origin.
        /// </summary>
        private void centerRegion()
        {
            this.scaledScene.x = this.scaledRegion.x;
            this.scaledScene.y = this.scaledRegion.y;
        }

        /// <summary>
        /// Inside x and y are treated as centre offsets. Example: inside 1200x700 at (0,0), outside
        /// 1024x768. Top and Bottom are 384 − 350 = 34, and Right and Left are 512 − 600 = −88.
        /// That is a 34-point gap above and below and an 88-point overhang on each side.
        /// </summary>
        private Spaces calculateSpacesBetweenRects(Rect inside, Rect outside)
        {
            Spaces spacesAroundInsideRect = new Spaces();
            float insideY = (inside.height / 2.0f) + inside.y;
            float outsideY = outside.height / 2.0f;
            spacesAroundInsideRect.Top = outsideY - insideY;
            float insideX = (inside.width / 2.0f) - inside.x;
            float outsideX = outside.width / 2.0f;
            spacesAroundInsideRect.Right = outsideX - insideX;
            float insideMinusY = (-(inside.height / 2.0f)) + inside.y;
            float outsideMinusY = (-(outside.height / 2.0f));
            spacesAroundInsideRect.Bottom = insideMinusY - outsideMinusY;
            float insideMinusX = -((inside.width / 2.0f) + inside.x);
            float outsideMinusX = (-(outside.width / 2.0f));
            spacesAroundInsideRect.Left = insideMinusX - outsideMinusX;
            return spacesAroundInsideRect;
        }

        private void tryToOptimizeScenePosition()
        {
            if (hasSpacesAroundScene())
            {
                optimizeScenePosition();
            }
        }

        /// <summary>
        /// True when any side has a positive gap; overhangs alone leave the centred position
        /// unchanged.
        /// </summary>
        private bool hasSpacesAroundScene()
        {
            return this.spacesAroundScene.Top > 0 || this.spacesAroundScene.Right > 0 ||
                this.spacesAroundScene.Bottom > 0 || this.spacesAroundScene.Left > 0;
        }

        /// <summary>
        /// Each axis is adjusted only when the unscaled region is smaller than `gn` on that axis.
        /// Both axes use the gaps measured before any shift.
        /// </summary>
        private void optimizeScenePosition()
        {
            if (canOptimizeVerticalPosition())
            {
                optimizedVerticalPosition();
            }

            if (canOptimizeHorizontalPosition())
            {
                optimizedHorizontalPosition();
            }
        }

        private bool canOptimizeVerticalPosition()
        {
            return this.region.height < gn.height;
        }

        private bool canOptimizeHorizontalPosition()
        {
            return this.region.width < gn.width;
        }

        /// <summary>
        /// With gaps on both sides, or a scene shorter than `gn`, y is reset to 0. Otherwise the
        /// scene moves by the single gap so that edge becomes flush: up for a top gap, down for a
        /// bottom gap.
        /// </summary>
        private void optimizedVerticalPosition()
        {
            if ((hasSpaceOnTop() && hasSpaceOnBottom()) || screenIsHigherThanScene())
            {
                this.scaledScene.y = 0;
            }
            else
            {
                if (hasSpaceOnTop())
                {
                    this.scaledScene.y = this.scaledScene.y + this.spacesAroundScene.Top;
                }

                if (hasSpaceOnBottom())
                {
                    this.scaledScene.y = this.scaledScene.y - this.spacesAroundScene.Bottom;
                }
            }
        }

        private bool hasSpaceOnTop()
        {
            return this.spacesAroundScene.Top > 0;
        }

        private bool hasSpaceOnBottom()
        {
            return this.spacesAroundScene.Bottom > 0;
        }

        private bool screenIsHigherThanScene()
        {
            return this.scene.height < gn.height;
        }

        /// <summary>
        /// Same rule horizontally: x is 0 when both sides have gaps or the scene is narrower than
        /// `gn`. Otherwise x is reduced by a right gap or increased by a left gap.
        /// </summary>
        private void optimizedHorizontalPosition()
        {
            if ((hasSpaceOnRight() && hasSpaceOnLeft()) || screenIsWiderThanScene())
            {
                this.scaledScene.x = 0;
            }
            else
            {
                if (hasSpaceOnRight())
                {
                    this.scaledScene.x = this.scaledScene.x - this.spacesAroundScene.Right;
                }

                if (hasSpaceOnLeft())
                {
                    this.scaledScene.x = this.scaledScene.x + this.spacesAroundScene.Left;
                }
            }
        }

        private bool hasSpaceOnRight()
        {
            return this.spacesAroundScene.Right > 0;
        }

        private bool hasSpaceOnLeft()
        {
            return this.spacesAroundScene.Left > 0;
        }

        private bool screenIsWiderThanScene()
        {
            return this.scene.width < gn.width;
        }

        /// <summary>
        /// Keeps the current z and applies scaleFactor on all three axes.
        /// </summary>
        private void applyPositionAndSizeToGameObject()
        {
            this.LayoutParent.transform.localPosition
                    = new Vector3(this.scaledScene.x, this.scaledScene.y, this.LayoutParent.transform.localPosition.z);

            this.LayoutParent.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        }

        /// <summary>
        /// Negative gaps are clamped to zero, so the viewport never extends past `gn`. With the
        /// Spaces example, gaps 34, −88, 34, −88 become 34, 0, 34, 0, and the viewport is (0, 34,
        /// 1024, 700). The local Spaces hides the field of the same name and leaves it unchanged.
        /// </summary>
        private Rect getViewPortForScene(Rect scene)
        {
            Spaces spacesAroundScene = calculateSpacesBetweenRects(scene, gn);
            Spaces nonOverlappingSpacesAroundScene = removeOverlappingValuesFromSpaces(spacesAroundScene);

            float sceneX = nonOverlappingSpacesAroundScene.Left;
            float sceneY = nonOverlappingSpacesAroundScene.Top;

            float sceneWidth = gn.width - (nonOverlappingSpacesAroundScene.Right + nonOverlappingSpacesAroundScene.Left);
            float sceneHeight = gn.height - (nonOverlappingSpacesAroundScene.Top + nonOverlappingSpacesAroundScene.Bottom);

            return new Rect(sceneX, sceneY, sceneWidth, sceneHeight);
        }

        /// <summary>
        /// Spaces is a struct, so this edits and returns a copy without touching the caller's
        /// value.
        /// </summary>
        private Spaces removeOverlappingValuesFromSpaces(Spaces spaces)
        {
            spaces.Top = spaces.Top < 0 ? 0 : spaces.Top;
            spaces.Right = spaces.Right < 0 ? 0 : spaces.Right;
            spaces.Bottom = spaces.Bottom < 0 ? 0 : spaces.Bottom;
            spaces.Left = spaces.Left < 0 ? 0 : spaces.Left;
            return spaces;
        }

        /// <summary>
        /// Draws a half-transparent texture at depth 499 under LayoutParent. Negating region x and
        /// y turns the stored offset back into the region centre's position. The unscaled region
        /// size is used because the parent already carries scaleFactor.
        /// </summary>
        private void makeRegionVisible()
        {
            GameObject regionRectGameObject = new GameObject("REGION");
            regionRectGameObject.transform.parent = this.LayoutParent.transform;
            regionRectGameObject.transform.localScale = Vector3.one;
            regionRectGameObject.transform.localPosition = Vector3.zero;

            UITexture uiTexture = NGUITools.AddWidget<UITexture>(regionRectGameObject);
            uiTexture.mainTexture = (Texture)Resources.Load("Images/Debug/region", typeof(Texture));
            uiTexture.transform.localPosition = new Vector3(-this.region.x, -this.region.y, 0);
            uiTexture.width = (int)this.region.width;
            uiTexture.height = (int)this.region.height;

            uiTexture.depth = 499;
            uiTexture.alpha = 0.5f;

            uiTexture.shader = Shader.Find("Unlit/Transparent Colored");
        }

        /// <summary>
        /// Returns the translation that moves the object's centre onto the container's centre, y
        /// upward. Example: container 1000x800 and object at (100, 50) sized 400x300 give x = 300 −
        /// 100 = 200 and y = 50 − 250 = −200. The object centre lies at (−200, 200) from the
        /// container centre, so the result is its negation.
        /// </summary>
        private Vector2 convertFromTopLeftOriginToCenterOrigin(Rect objectToBeTransformed, Vector2 sizeOfContainerObject)
        {
            float xCoordinateOnCenterOrigin = ((sizeOfContainerObject.x - objectToBeTransformed.width) / 2) - objectToBeTransformed.x;
            float yCoordinateOnCenterOrigin = objectToBeTransformed.y - ((sizeOfContainerObject.y - objectToBeTransformed.height) / 2);

            return new Vector2(xCoordinateOnCenterOrigin, yCoordinateOnCenterOrigin);
        }

        /// <summary>
        /// Maps percentages from the top-left corner to scene points from the centre, y upward.
        /// Example: scene 1000x800 and (25, 25) give (−250, 200).
        /// </summary>
        private Vector2 convertPercentagesToPixels(Vector2 position)
        {
            float xCoordinate = ((this.scene.width * position.x) / 100) - (this.scene.width / 2);
            float yCoordinate = (this.scene.height / 2) - ((this.scene.height * position.y) / 100);

            return new Vector2(xCoordinate, yCoordinate);
        }

        /// <summary>
        /// Anchor percentages are relative to the overlay's own size and become an offset from its
        /// centre. Example: size 200x100 with anchor (0, 0) gives (−100, 50), the top-left corner,
        /// and anchor (50, 50) gives (0, 0).
        /// </summary>
        private Vector2 convertAnchorPositionPercentagesToPixels(Vector2 position, Vector2 size, Vector2 anchor)
        {
            float sizeX = (this.scene.width * size.x) / 100;
            float sizeY = (this.scene.height * size.y) / 100;

            float anchorX = (sizeX * anchor.x) / 100 - (sizeX / 2);
            float anchorY = (sizeY / 2) - ((sizeY * anchor.y) / 100);

            return new Vector2(anchorX, anchorY);
        }

        /// <summary>
        /// Position percentages mark the overlay's top-left corner; the result is the overlay
        /// centre plus its size in points. Example: scene 1000x800, position (10, 20), size (20,
        /// 25) gives size 200x200, x = 100 − 500 + 100 = −300 and y = 400 − (160 + 100) = 140.
        /// </summary>
        private Vector4 convertPositionAndSizePercentagesToPixels(Vector2 position, Vector2 size)
        {
            float sizeX = (this.scene.width * size.x) / 100;
            float sizeY = (this.scene.height * size.y) / 100;

            float positionX = ((this.scene.width * position.x) / 100 - this.scene.width / 2) + (sizeX / 2);
            float positionY = (this.scene.height / 2) - ((this.scene.height * position.y) / 100 + (sizeY / 2));

            return new Vector4(positionX, positionY, sizeX, sizeY);
        }

        /// <summary>
        /// Works like the sprite version but without the half-size shift, so the result is the
        /// top-left corner. The same input gives (−400, 240).
        /// </summary>
        private Vector4 convertPositionAndSizePercentagesToPixelsLabel(Vector2 position, Vector2 size)
        {
            float sizeX = (this.scene.width * size.x) / 100;
            float sizeY = (this.scene.height * size.y) / 100;

            float positionX = ((this.scene.width * position.x) / 100 - this.scene.width / 2);
            float positionY = (this.scene.height / 2) - ((this.scene.height * position.y) / 100);

            return new Vector4(positionX, positionY, sizeX, sizeY);
        }

        /// <summary>
        /// Only the position is scaled from original frame pixels; size and anchor are used as
        /// given. The anchor is subtracted to reach the top-left corner, and half the size is added
        /// to reach the centre. Example: scene 1024x768, factor 0.5, position (400, 300), anchor
        /// (0, 0), size (100, 50) gives x = −512 + 200 + 50 = −262 and y = 384 − (150 + 25) = 209.
        /// </summary>
        public Vector2 ConvertAnimationPixelsToLayoutPixels(Vector2 position, Vector2 size, Vector2 anchorPosition)
        {
            Vector2 newPosition = new Vector2();

            position = position * scaleFactorOriginalSceneToNGUIManualHeight;

            float baseXCoordinate = -(this.scene.width / 2);
            float positionXWithPivotConverted = position.x - anchorPosition.x;
            float imageCenterX = positionXWithPivotConverted + size.x / 2;
            newPosition.x = baseXCoordinate + imageCenterX;

            float baseYCoordinate = (this.scene.height / 2);
            float positionYWithPivotConverted = position.y - anchorPosition.y;
            float imageCenterY = positionYWithPivotConverted + size.y / 2;
            newPosition.y = baseYCoordinate - imageCenterY;

            return newPosition;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gaps on each side between an inside and an outside rect, as computed by
        /// calculateSpacesBetweenRects.
        /// </summary>
        private struct Spaces
        {
            public float Top;
            public float Right;
            public float Bottom;
            public float Left;

            public override string ToString()
            {
                return string.Format(Top + ", " + Right + ", " + Bottom + ", " + Left);
            }
        }

        public TBSprite LayoutBackground
        {
            get { return this.layoutBackground; }
            set { this.layoutBackground = value; }
        }

        public Dictionary<string, TBSprite> LocalizedLayoutImages
        {
            get { return localizedLayoutImages; }
            set { localizedLayoutImages = value; }
        }

        public Dictionary<string, TBLabel> LayoutLabels
        {
            get { return this.layoutLabels; }
            set { this.layoutLabels = value; }
        }

        /// <summary>
        /// Read-only; holds one entry per free image with a non-empty ID.
        /// </summary>
        public List<PhysicsProperties> FreeSpritePhysicsProperties
        {
            get { return this.freeSpritesPhysicalProperties; }
        }

        public Dictionary<string, TBLabel> LocalizedLayoutLabels
        {
            get { return localizedLayoutLabels; }
            set { localizedLayoutLabels = value; }
        }

        /// <summary>
        /// Size in NGUI points, not the original frame size.
        /// </summary>
        public Vector2 SceneSize
        {
            get { return new Vector2(this.scene.width, this.scene.height); }
        }

        /// <summary>
        /// x and y hold the centre offset, not a top-left position.
        /// </summary>
        public Rect Region
        {
            get { return this.region; }
        }

        public Rect ViewPort
        {
            get
            {
                // Each component is rounded to the nearest whole point.
                return new Rect(Mathf.RoundToInt(viewPort.x), 
                                Mathf.RoundToInt(viewPort.y), 
                                Mathf.RoundToInt(viewPort.width), 
                                Mathf.RoundToInt(viewPort.height));
            }
        }

        public float ScaleFactor
        {
            get { return this.scaleFactor; }
        }

        /// <summary>
        /// Argument order is the reverse of GetAllLabels.
        /// </summary>
        public Dictionary<string, TBLabel> TextLabelsForLayout
        {
            get { return DictionaryHelper.Merge(this.LayoutLabels, this.LocalizedLayoutLabels); }
        }
        #endregion

        #region Destroy Layout
        /// <summary>
        /// Removes the background, then non-localized sprites and labels, then localized ones,
        /// before the base teardown. The emptied dictionaries remain in place.
        /// </summary>
        public override void Destroy()
        {
            destroyBackground();
            destroyNonLocalizedOverlays();

            DestroyLocalizedOverlays();

            base.Destroy();
        }

        private void destroyBackground()
        {
            if (this.layoutBackground != null)
            {
                this.layoutBackground.Destroy();
            }
        }

        private void destroyNonLocalizedOverlays()
        {
            destroySprites(this.layoutImages);
            destroyLabels(this.layoutLabels);
        }

        /// <summary>
        /// Can be called alone to remove only the selected language's sprites and labels, leaving
        /// the background and non-localized overlays.
        /// </summary>
        public void DestroyLocalizedOverlays()
        {
            destroySprites(this.localizedLayoutImages);
            destroyLabels(this.localizedLayoutLabels);
        }

        /// <summary>
        /// Destroys each entry and then clears the dictionary; a null dictionary is skipped.
        /// </summary>
        private void destroySprites(Dictionary<string, TBSprite> sprites)
        {
            if (sprites != null)
            {
                foreach (KeyValuePair<string, TBSprite> keyValue in sprites)
                {
                    keyValue.Value.Destroy();
                }

                sprites.Clear();
            }
        }

        private void destroyLabels(Dictionary<string, TBLabel> labels)
        {
            if (labels != null)
            {
                foreach (KeyValuePair<string, TBLabel> keyValue in labels)
                {
                    keyValue.Value.Destroy();
                }

                labels.Clear();
            }
        }
        #endregion
    }
}
