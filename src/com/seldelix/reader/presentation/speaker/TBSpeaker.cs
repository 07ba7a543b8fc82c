/*
 * Plays a speaker scene's narration clips one after another through one AudioSource and highlights
 * the spoken words in the scene's labels. LoadSpeakerSceneAndStartSpeaker unloads the previous
 * scene, picks the sound items for a language, and splits them into a clip queue and a list of
 * highlight items. It then waits for animation preloading and loads the first clip. Update plays
 * or pauses the loaded clip according to SpeakerEnabled, schedules the next clip shortly before
 * the current one ends, and highlights the word whose time span contains the playback position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.next.utils;
using com.seldelix.epub.model;
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.animation;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.presentation.utils;
using UnityEngine;

namespace com.seldelix.reader.presentation.speaker {
	public class TBSpeaker : MonoSingleton<TBSpeaker> {
		public bool SpeakerEnabled {
			get;
			set;
		}
		
		public Action SpeakerDidFinish = null;

		private TBSpeakerScene scene;
		private Queue<TBSpeakerSoundItem> clips = new Queue<TBSpeakerSoundItem>();
		
		private AudioSource audioSource;
		
		private List<TBSpeakerSoundItem> textHighlightItems = new List<TBSpeakerSoundItem>();
		private Dictionary<string, TBLabel> labels;
		private TBLabel currentWordHighlightingLabel; 
		/// <summary>
		/// Set while the next clip is scheduled, so Update neither schedules it again nor restarts
		/// the ending clip.
		/// </summary>
		private bool willPlayNextClipShortly = false;
		private List<TBSpeakerSoundItem> soundItemsOfCurrentLanguage;
		private TBSpeakerSoundItem currentClip;
		
		public void TogglePlayPause() {
			SpeakerEnabled = !SpeakerEnabled;
		}

		/// <summary>
		/// Restarts from the first clip only when every clip has played and shouldRestartClips is
		/// set; otherwise Update resumes the current clip.
		/// </summary>
		public void Play(bool shouldRestartClips)
		{
			TBLog.LogInfo ("TBSpeaker.Play");
			
			if(hasPlayedAllClips() && shouldRestartClips)
			{
				resetSpeakerToFirstClip();
			}
			
			SpeakerEnabled = true;
		}
		
		public void Pause()
		{
			SpeakerEnabled = false;
		}
		
		/// <summary>
		/// Unlike Pause, this rebuilds the clip queue and starts loading the first clip, which
		/// stays paused until SpeakerEnabled is set again.
		/// </summary>
		public void Stop()
		{
			SpeakerEnabled = false;
			resetSpeakerToFirstClip();
		}
		
		public void UnloadSpeaker()
		{
			labels = null;
			scene = null;
			soundItemsOfCurrentLanguage = null;
			currentClip = null;
			unhighlightText();
			currentWordHighlightingLabel = null;
			
			// The clip was created at runtime from a download, so it is destroyed explicitly.
			UnityEngine.Object.Destroy(audioSource.clip);
			audioSource.clip = null;
		}
		
		public void LoadSpeakerSceneAndStartSpeaker(TBSpeakerScene currentScene, Dictionary<string, TBLabel> currentLabels, string currentLanguageCode) {
			// Cancels any pending preload wait, download or delayed clip change from the previous
			// scene before any state is replaced.
			StopAllCoroutines ();
			TBLog.LogInfo ("TBSpeaker.LoadSpeakerSceneAndStartSpeaker");
			
			UnloadSpeaker();
			
			labels = currentLabels;
			scene = currentScene;
			soundItemsOfCurrentLanguage = getSoundItemsByLanguageCode(currentLanguageCode);
			
			// Clearing first keeps the previous scene's highlight items out of the list that
			// initializeSpeaker appends to.
			resetSpeakerToInitialState();
			initializeSpeaker();
			StartSpeakerWhenReady ();
		}

		public bool IsTextHighlightingEnabled {
			get;
			set;
		}

		public void StartSpeakerWhenReady() {
			StartCoroutine (Co_WaitForReady ());
		}
		
		private IEnumerator Co_WaitForReady() {
			// Waits until the animation core has no preloads left, plus one more frame, before
			// loading the first clip.
			while (TBAnimationCore.Instance.ARAnimationCore.preload.Count > 0) {
				yield return null;
			}
			yield return null;
			tryToLoadNextClip();
		}

		protected override void Init() {
			getOrAddAudioSource();
			configureAudioSource();
		}

		private void getOrAddAudioSource() {
			audioSource = gameObject.GetComponent<AudioSource>();
			if(audioSource == null)
			{
				audioSource = gameObject.AddComponent<AudioSource>();
			}
		}
		
		private void configureAudioSource() {
			// panLevel 0 plays narration as 2D sound. Looping is off so each clip reaches its end
			// and the next one can follow.
			audioSource.panLevel = 0;
			audioSource.loop = false;
		}

		void OnDestroy() {
			clips = null;
			textHighlightItems = null;
			UnloadSpeaker();
		}
		
		/// <summary>
		/// Falls back to all sound items when the scene has none for the language; with no scene,
		/// the result is an empty list.
		/// </summary>
		private List<TBSpeakerSoundItem> getSoundItemsByLanguageCode(string languageCode) {
			List<TBSpeakerSoundItem> selectedSoundItems = new List<TBSpeakerSoundItem>();
			
			if(scene != null) {
				if(scene.HasSoundItemsForLangCode(languageCode)) {
					selectedSoundItems = scene.SoundItems[languageCode];
				}
				else {
					selectedSoundItems = scene.GetAllSpeakerSoundItems();
				}
			}

			if (selectedSoundItems != null) {
				TBLog.LogInfo ("getSoundItemsByLanguageCode: " + languageCode + " : " + selectedSoundItems.Count + " HasSoundItemsForLangCode: " + (scene != null && scene.HasSoundItemsForLangCode(languageCode)));

			} else {
				TBLog.LogError ("getSoundItemsByLanguageCode: selectedSoundItems is null: " + languageCode + " : selectedSoundItems = null!  HasSoundItemsForLangCode: " + scene.HasSoundItemsForLangCode(languageCode));
			}
			
			return selectedSoundItems;
		}
		
		private void initializeSpeaker() {
			// Nothing is queued when the scene has no sound items, and item types other than Clip
			// and TextHighlight are skipped.
			if(scene != null && scene.SoundItems != null && scene.SoundItems.Count > 0) {
				clips = new Queue<TBSpeakerSoundItem>();

				TBLog.LogInfo ("soundItemsOfCurrentLanguage: " + soundItemsOfCurrentLanguage.Count);

				foreach(TBSpeakerSoundItem soundItem in soundItemsOfCurrentLanguage)
				{
					if(soundItem.Type == TBSpeakerSoundItem.SoundItemType.Clip)
					{
						clips.Enqueue(soundItem);
					}
					else if(soundItem.Type == TBSpeakerSoundItem.SoundItemType.TextHighlight)
					{
						textHighlightItems.Add(soundItem);
					}
				}
			}
		}
		
		private void resetSpeakerToFirstClip() {
			resetSpeakerToInitialState();
			initializeSpeaker();
			tryToLoadNextClip();
		}
		
		private void resetSpeakerToInitialState() {
			currentClip = null;
			unhighlightText();
			currentWordHighlightingLabel = null;
			clips.Clear();
			textHighlightItems.Clear();
		}

		private IEnumerator tryToLoadNextClipDelayed(float delay) {
			yield return new WaitForSeconds(delay);
			tryToLoadNextClip();
		}
		
		private void tryToLoadNextClip() {
			currentClip = null;
			willPlayNextClipShortly = false;
			
			unhighlightText();
			
			if(hasPlayedAllClips()) {
				if(SpeakerDidFinish != null) {
					SpeakerDidFinish();
				}
			}
			else {
				loadNextClip();
			}
		}
		
		private void unhighlightText() {
			if(currentWordHighlightingLabel != null) {
				currentWordHighlightingLabel.UnhighlightAllWords();
			}
		}
		
		private bool hasPlayedAllClips() {
			// True only when no clip is current and nothing is left to dequeue, so a clip still
			// loaded counts as unfinished.
			return currentClip == null && clips.Count == 0;
		}
		
		private void loadNextClip() {
			// Clearing the clip first stops Update's checks until the new file has downloaded.
			audioSource.clip = null;
			currentClip = clips.Dequeue();
			StartCoroutine(loadSoundClipFile()); 
		}
		
		private IEnumerator loadSoundClipFile() {
			var www = new WWW(TBUtils.prepareFilePath(currentClip.AudioPath));
			yield return www;
			// On a download error, audioSource.clip stays null, so Update does nothing for this
			// clip and the queue does not advance.
			if(string.IsNullOrEmpty(www.error)) {
				audioSource.clip = www.GetAudioClip(false, false, AudioType.MPEG);
			}
			else {
				TBLog.LogError("TBSpeaker: Error: "  + www.error + " loading sound file at path: " + currentClip.AudioPath);
			}
		}
		
		private void Update() {
			if (currentClip != null && audioSource.clip != null)
			{
				if (!willPlayNextClipShortly) {
					shouldPlayClip();
					shouldPauseClip();
					shouldPlayNextClip(); 
				}
					
				shouldHighlightWord();
			}
		}
		
		private void shouldPlayNextClip() {
			float minTimeBetweenClips = 0.2f;

			// Schedules the next clip when less than 0.2 s remain, then waits those 0.2 s. For a
			// 3.0 s clip at 2.85 s, 2.85 + 0.2 > 3.0, so the next clip loads about 0.2 s later.
			if(audioSource.time + minTimeBetweenClips > audioSource.clip.length) {
				willPlayNextClipShortly = true;
				StartCoroutine(tryToLoadNextClipDelayed(minTimeBetweenClips));
			}
		}

		private void shouldPauseClip() {
			if(!SpeakerEnabled && audioSource.isPlaying) {
				audioSource.Pause();
			}
		}
		
		private void shouldPlayClip() {
			if(SpeakerEnabled && !audioSource.isPlaying && audioSource.clip.isReadyToPlay) {
				audioSource.Play();
			}
		}
		
		private void shouldHighlightWord() {
			// With highlighting off, every label that still has a highlighted word is cleared each
			// frame.
			if (!IsTextHighlightingEnabled) {
				if (labels != null && labels.Count > 0) {
					foreach(var tbLabel in labels.Values) {
						if (tbLabel.hasHighlightedWord) {
							tbLabel.UnhighlightAllWords();
						}
					}
				}

				return;
			}

			if(audioSource.isPlaying && textHighlightItems.Count > 0)
			{
                foreach(TBSpeakerSoundItem speakerSoundItem in textHighlightItems) {
                    // The first item whose span strictly contains the playback time and whose
                    // audio path matches the current clip wins, and the loop then stops.
                    if(speakerSoundItem.ClipBegin < audioSource.time && audioSource.time < speakerSoundItem.ClipEnd 
                        && currentClip != null && speakerSoundItem.AudioPath == currentClip.AudioPath) {
                        if(speakerSoundItem != null) {
							// TextPath must contain '#'. The part after it is passed whole to the
							// label, and its text before the first '_' picks the label: for
							// 'page#p1_w3', label 'p1' highlights 'p1_w3'.
							var partsOfTextPath = speakerSoundItem.TextPath.Split('#');
							var textPath = partsOfTextPath[1];
							
								var partIDParts = textPath.Split('_');
								//need to find appropriate label 
								if(labels.ContainsKey(partIDParts[0])) {
									currentWordHighlightingLabel = labels[partIDParts[0]];
								
									currentWordHighlightingLabel.HighlightWordInText(textPath);
								}
		            		}
	            		
	            		break;
	        		}
				}
			}
		}
	}
}
