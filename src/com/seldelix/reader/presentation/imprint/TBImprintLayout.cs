/*
 * Builds the imprint screen as a reader layout. The constructors only store the imprint text and
 * options, and Load is what creates the screen: it instantiates a prefab under the layout's
 * GameObject and passes the stored values and a readiness callback to its view controller. When
 * the controller reports ready, the layout raises OnLayoutLoaded and shows the imprint according
 * to the last visibility it was told about. Controller button events are wired to handlers that
 * open fixed web addresses, and Destroy hides the imprint before the base class tears the layout
 * down.
 */
using com.next.utils;
using System;
using System.Collections;
using UnityEngine;
using com.seldelix.reader.presentation.layout;
using System.Collections.Generic;

namespace com.seldelix.reader.presentation.imprint
{
    public class TBImprintLayout: TBLayout
    {   
		private string imprintText;
		private bool sharingOptionsEnabled;
        private bool hideImprintTitle = true;
    	private TBImprintViewControllerBase imprintViewController;
        private bool IsFullyVisible = true;

        public TBImprintLayout(string imprintText, bool sharingOptionsEnabled, GameObject parent) :base("Imprint", parent)
		{        
			this.imprintText = imprintText;
			this.sharingOptionsEnabled = sharingOptionsEnabled;

            // This overload always hides the imprint title, which matches the field's default.
            this.hideImprintTitle = true;
        }

        public TBImprintLayout(string imprintText, bool sharingOptionsEnabled, bool hideImprintTitle, GameObject parent) : base("Imprint", parent)
        {
            this.imprintText = imprintText;
            this.sharingOptionsEnabled = sharingOptionsEnabled;

            this.hideImprintTitle = hideImprintTitle;
        }

        /// <summary>
        /// Resources-relative path of the prefab that loadImprintViewController instantiates.
        /// </summary>
        private static string IMPRINT_PREFAB = "Prefabs/Reader/TBImprintPowerUI";

        /// <summary>
        /// Passed to the controller's Init, so it runs whenever the controller reports ready. It
        /// stands in for the base Load, which raises OnLayoutLoaded immediately but is overridden
        /// here.
        /// </summary>
        private void OnControllerReady()
        {
            if (OnLayoutLoaded != null)
            {
                OnLayoutLoaded();
            }
            // Uses the stored flag, so a LayoutFullyVisible call made before the controller
            // existed still takes effect here.
            imprintViewController.ShowImprint(IsFullyVisible);
        }

        public override void LayoutFullyVisible(bool visible)
        {
            // The flag is stored even when no controller exists yet, and OnControllerReady applies
            // it later.
            IsFullyVisible = visible;
            if (imprintViewController != null)
            {
                imprintViewController.ShowImprint(IsFullyVisible);
            }
        }

        /// <summary>
        /// Does not call the base Load, so OnLayoutLoaded is raised only from OnControllerReady.
        /// </summary>
        public override IEnumerator Load () {
            loadImprintViewController();
            // The button handlers are attached one frame after the controller is created and
            // initialised.
            yield return null;

            imprintViewController.OnStoreButtonClicked += new Action(OnStoreButtonClicked);
            imprintViewController.OnGoogleButtonClicked += new Action(OnGoogleButtonClicked);
            imprintViewController.OnTwitterButtonClicked += new Action(OnTwitterButtonClicked);
            imprintViewController.OnFacebookButtonClicked += new Action(OnFacebookButtonClicked);
        }

        private void OnStoreButtonClicked()
        {
            Application.OpenURL("http://www.bookstore.example/");
        }

        private void OnGoogleButtonClicked()
        {
            Application.OpenURL("http://www.google.com/");
        }

        private void OnTwitterButtonClicked()
        {           
            Application.OpenURL("http://www.twitter.com/");
        }

        private void OnFacebookButtonClicked()
        {
            Application.OpenURL("http://www.facebook.com/");
        }

        private void loadImprintViewController()
		{
            GameObject imprintPrefab = Resources.Load(IMPRINT_PREFAB, typeof(GameObject)) as GameObject;
            // The prefab instance becomes a child of the layout's GameObject, so destroying the
            // layout also destroys the controller.
            imprintViewController = NGUITools.AddChild(LayoutParent, imprintPrefab).GetComponent<TBImprintViewControllerBase>();
            
            imprintViewController.Init(imprintText, sharingOptionsEnabled, hideImprintTitle, new Action(OnControllerReady));

        }

        public override void Destroy()
        {
            // The controller exists only after Load has run; without one there is nothing to hide.
            if (imprintViewController != null)
            {
                imprintViewController.ShowImprint(false);
            }
            // Destroys the layout GameObject together with the controller that was added beneath
            // it.
            base.Destroy();
        }
    }
}
