using System.Collections.Generic;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.presentation.textblade;
using com.seldelix.reader.utils;
using UnityEngine;
using System;
using com.seldelix.reader.presentation.window;

namespace com.seldelix.reader.presentation.pageflip
{
    /// <summary>
    /// Shared state for one page flip. The cur and next fields describe the outgoing and incoming
    /// pages and must be set before the flip starts.
    /// </summary>
    public class TBPageFlipConfig
    {
        // general vars
        public TBLayout curLayout; // current TBLayout for the current outgoing page
        public TBLayout nextLayout; // current TBLayout for the current incoming page
        public TextbladeController currentTextblade = null; // currently visible textblade
        public TextbladeController nextTextblade = null; // to be shown textblade
        public TBWindowBoxLayout currentWindowBox = null; //currently visible Windowbox
        public TBWindowBoxLayout nextWindowBox = null; // to be shown windowbox
        public Camera readerCam;

        public PageFlipAnimation animation;
        /// <summary>
        /// False reverses the flip direction.
        /// </summary>
        public bool flipForward = true;


        /// <summary>
        /// Callbacks are optional and may be null.
        /// </summary>
        public Action onFlipStart;
        public Action onFlipMiddle;
        public Action onFlipFinish;

        public GameObject windowBox;
        /// <summary>
        /// Objects added here are animated together with the page.
        /// </summary>
        public List<GameObject> gameObjectsIncludedInFlipAnimation = new List<GameObject>();
        public Rect viewPort = TBConst.DEFAULT_VIEW_PORT;

    }
}
