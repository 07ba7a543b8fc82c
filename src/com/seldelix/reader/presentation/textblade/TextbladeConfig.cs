/*
 * Carries everything a textblade needs to be built or to change state: labels, layout, size
 * limits, animation timing, and the callbacks raised around opening and closing. The constructor
 * fills in defaults: a closed, visible blade with a 0.3 s ease-in-out transition, a height cap of
 * 50 percent and the default view port. Callers then only override what differs.
 * MaxHeightInPercentage is the one property with logic: it caps stored values at 75.
 */
using System.Collections.Generic;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.utils;
using UnityEngine;
using System;

namespace com.seldelix.reader.presentation.textblade
{
    // This class contains all information needed to construct a Texblade or change its state
    public class TextbladeConfig
    {
        /// <summary>
        /// Backing field for MaxHeightInPercentage. It is written only through that setter, so it
        /// never exceeds 75.
        /// </summary>
        private float _maxHeightInPercentage;

        public enum TextbladeStatus
        {
            opened,
            closed,
        }

        /// <summary>
        /// The constructor sets none of the four callbacks, so each stays null until assigned; the
        /// will-open and will-close callbacks take a float argument, and the other two take none.
        /// </summary>
        public Action<float> OnTextbladeWillOpenWithDuration;
        public Action<float> OnTextbladeWillCloseWithDuration;
        public Action OnTextbladeDidOpen;
        public Action OnTextbladeDidClose;

        public TextbladeConfig()
        {
            Textlabels = new List<TBLabel>();
            Layout = null;
            MaxHeightInPercentage = 50;
            SceneCenterInPercentage = 50;
            Status = TextbladeStatus.closed;
            // EaseInOut(0,0,1,1) runs from value 0 at time 0 to value 1 at time 1, with flat
            // tangents at both ends.
            AnimCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            TransitionDuration = .3f;
            SceneViewPort = TBConst.DEFAULT_VIEW_PORT;
            TextBorderLeftRightInPixel = 100;
            TextBorderTopBottomInPixel = 50;
            ZOrderInScene = -1;
            MinTextbladeHeightInPixel = 200;
            IsVisible = true;
        }



        public List<TBLabel> Textlabels { get; set; }

        public TBLayout Layout { get; set; }

        public float MaxHeightInPercentage
        {
            get
            {
                return _maxHeightInPercentage;
            }
            // Only an upper cap applies: 90 is stored as 75 and 60 stays 60, and values below zero
            // pass through unchanged.
            set
            {
                if (value > 75f)
                    _maxHeightInPercentage = 75f;
                else
                    _maxHeightInPercentage = value;
            }
        }

        public float SceneCenterInPercentage { get; set; }
        public TextbladeStatus Status { get; set; }
        public AnimationCurve AnimCurve { get; set; }
        public float TransitionDuration { get; set; }
        public Rect SceneViewPort { get; set; }
        public float TextBorderLeftRightInPixel { get; set; } //limits the textbox in x-direction
        public float TextBorderTopBottomInPixel { get; set; } //limits the textbox in y-direction
        public float ZOrderInScene { get; set; }
        public float MinTextbladeHeightInPixel { get; set; } //sets the minimum height of the textblade textbox
        public bool IsVisible { get; set; }

        public override string ToString()
        {
            // Prints both the backing field and the property, which always hold the same value;
            // the delegates, the curve and the list print through their own ToString.
            return string.Format("[TextbladeConfig: _maxHeightInPercentage={0}, OnTextbladeWillOpenWithDuration={1}, OnTextbladeWillCloseWithDuration={2}, OnTextbladeDidOpen={3}, OnTextbladeDidClose={4}, Textlabels={5}, Layout={6}, SceneCenterInPercentage={7}, Status={8}, AnimCurve={9}, TransitionDuration={10}, SceneViewPort={11}, TextBorderLeftRightInPixel={12}, TextBorderTopBottomInPixel={13}, ZOrderInScene={14}, MinTextbladeHeightInPixel={15}, IsVisible={16}, MaxHeightInPercentage={17}]", _maxHeightInPercentage, OnTextbladeWillOpenWithDuration, OnTextbladeWillCloseWithDuration, OnTextbladeDidOpen, OnTextbladeDidClose, Textlabels, Layout, SceneCenterInPercentage, Status, AnimCurve, TransitionDuration, SceneViewPort, TextBorderLeftRightInPixel, TextBorderTopBottomInPixel, ZOrderInScene, MinTextbladeHeightInPixel, IsVisible, MaxHeightInPercentage);
        }
    }
}
