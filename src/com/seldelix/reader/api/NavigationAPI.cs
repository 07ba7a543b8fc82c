/*
 * Facade over Reader page navigation, scene control and the control panel. Commands forward
 * directly to Reader.Instance or its ControlPanel, and accessors read the live values on every
 * call. Events subscribe directly on Reader using remove-then-add, so each handler is registered
 * at most once and the Reader must exist when subscribing.
 */
using System;
using com.seldelix.epub.model;
using com.seldelix.reader.core;
using UnityEngine;

namespace com.seldelix.reader.api
{
	public class NavigationAPI {

		public NavigationAPI(){}

		public event Action PageTransitionWillStart {
			add {
				Reader.Instance.PageTransitionWillStart -= value;
				Reader.Instance.PageTransitionWillStart += value;
			}
			remove {
				Reader.Instance.PageTransitionWillStart -= value;
			}
		}
		public event Action PageTransitionDidStart {
			add {
				Reader.Instance.PageTransitionDidStart -= value;
				Reader.Instance.PageTransitionDidStart += value;
			}
			remove {Reader.Instance.PageTransitionDidStart -= value;}
		}
		public event Action PageTransitionDidFinish {
			add {
				Reader.Instance.PageTransitionDidFinish -= value;
				Reader.Instance.PageTransitionDidFinish += value;
			}
			remove {
				Reader.Instance.PageTransitionDidFinish -= value;}
		}
		public event Action IsReadyToStartScene {
			add {
				Reader.Instance.IsReadyToStartScene -= value;
				Reader.Instance.IsReadyToStartScene += value;
			}
			remove {Reader.Instance.IsReadyToStartScene -= value;}
		}

		public event Action<int> PageLoaded {
			add {
				Reader.Instance.PageLoaded -= value;
				Reader.Instance.PageLoaded += value;
			}
			remove {
				Reader.Instance.PageLoaded -= value;
			}
		}
		
		public event Action<int> PageUnloaded {
			add {
				Reader.Instance.PageUnloaded -= value;
				Reader.Instance.PageUnloaded += value;
			}
			remove {
				Reader.Instance.PageUnloaded -= value;
			}
		}
		
		/// <summary>
		/// Identical to the three-argument DisplayPageWithLanguage below.
		/// </summary>
		[Obsolete]
		public void DisplayPage(int page, String languageCode, bool animated)
		{
			Reader.Instance.DisplayPageWithLanguage(page, languageCode, animated);
		}

		public void DisplayNextPage(bool animated){
			Reader.Instance.DisplayNextPage(animated);
		}
		
		public void DisplayPreviousPage(bool animated){
			Reader.Instance.DisplayPreviousPage(animated);
		}

		/// <summary>
		/// The overloads differ only in whether startSceneAutomatically is passed; the two-argument
		/// form leaves that choice to Reader.
		/// </summary>
		public void DisplayPage(int page, bool animated){
			Reader.Instance.DisplayPage(page, animated);
		}

		public void DisplayPage(int page, bool startSceneAutomatically, bool animated){
			Reader.Instance.DisplayPage( page, startSceneAutomatically, animated);
		}
		
		public void DisplayPageWithLanguage(int page, String languageCode, bool animated)
		{
			Reader.Instance.DisplayPageWithLanguage(page, languageCode, animated);
		}

		public void DisplayPageWithLanguage(int page, bool startSceneAutomatically, String languageCode, bool animated )
		{
			Reader.Instance.DisplayPageWithLanguage(page, startSceneAutomatically, languageCode, animated);
		}

		/// <summary>
		/// Scene start, pause and resume are forwarded here without any check of page or scene
		/// state.
		/// </summary>
		public void StartScene(){
			Reader.Instance.StartScene();
		}

		public void PauseScene (){
			Reader.Instance.PauseScene();
		}

		public void ResumeScene(){
			Reader.Instance.ResumeScene();
		}

		/// <summary>
		/// Written on one line, but follows the same remove-then-add rule as the events above.
		/// </summary>
		public event Action ControlPanelReaderHomeButtonClicked {
			add {Reader.Instance.ControlPanelReaderHomeButtonClicked -= value; Reader.Instance.ControlPanelReaderHomeButtonClicked += value;}
			remove {Reader.Instance.ControlPanelReaderHomeButtonClicked -= value;}
		}

		public void OpenControlPanelAnimated()
		{
			Reader.Instance.ControlPanel.OpenControlPanelAnimated();
		}

		public void CloseControlPanelAnimated()
		{	
			Reader.Instance.ControlPanel.CloseControlPanelAnimated();
		}

		/// <summary>
		/// Reads IsControlPanelOpen first: a closed panel opens and an open one closes, each with
		/// animation.
		/// </summary>
		public void ToggleControlPanelAnimated()
		{
			if(!IsControlPanelOpen) OpenControlPanelAnimated();
			else CloseControlPanelAnimated();
		}

		// accessors
		public bool HasNextPage {get { return Reader.Instance.HasNextPage; }}
		public bool HasPreviousPage {get { return Reader.Instance.HasPreviousPage; }}
		public int NumberOfPages { get{ return Reader.Instance.NumberOfPages;}}
		/// <summary>
		/// Maps to Reader's NumberOfCurrentPage.
		/// </summary>
		public int DisplayedPage { get{ return Reader.Instance.NumberOfCurrentPage;}}
		public bool IsImprintPage { get{ return Reader.Instance.IsImprintPage;}}
		/// <summary>
		/// Goes through Reader.Instance.ControlPanel, so the Reader must have a control panel.
		/// </summary>
		public bool IsControlPanelOpen { get{ return Reader.Instance.ControlPanel.IsControlPanelOpen;}}
	}
}
