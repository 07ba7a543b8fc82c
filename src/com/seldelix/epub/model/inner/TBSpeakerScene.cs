/*
 * Builds a per-language model of a SMIL speaker scene: GetModelObjectFromXMLObject copies the
 * header fields, getOscarClips files each Oskar clip under a language code, and getSoundItems
 * turns every par element, at up to four levels of seq nesting, into a TBSpeakerSoundItem.
 * addSoundItemsToDict decides which language list each sound item joins, either by matching the
 * end of its text path against the supported codes or by using "XX" or the single code.
 * getSoundItems then reorders each language list to follow the text entries of that language's
 * overlays, borrowing another language's overlays through getLangCodeForTextOverlays when needed.
 * Callers read the result through HasSoundItemsForLangCode and GetAllSpeakerSoundItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using com.seldelix.epub.model.xml;
using com.seldelix.epub.model.wrapper;

namespace com.seldelix.epub.model.inner {
    public class TBSpeakerScene {
        
        /// <summary>
        /// Starts both dictionaries empty so HasSoundItemsForLangCode and GetAllSpeakerSoundItems
        /// work on a scene built without the factory; GetModelObjectFromXMLObject replaces them.
        /// </summary>
        public TBSpeakerScene() {
            OskarClips = new Dictionary<string, List<TBSpeakerOskarClip>>();
            SoundItems = new Dictionary<string, List<TBSpeakerSoundItem>>();
        }

        // .... P R o P E R T I e S ....................................................................

        public object Head
        {
            get;
            set;
        }

        /// <summary>
        /// Clips keyed by language code; when supportedLanguages is null or has one entry,
        /// getOscarClips files all of them under "XX" rather than under the language itself.
        /// </summary>
        public Dictionary<string, List<TBSpeakerOskarClip>> OskarClips
        {
            get;
            set;
        }

        /// <summary>
        /// Sound items keyed by language code, with "XX" only when supportedLanguages is null; a
        /// single-language book keys them by its one code. Each list holds the items matched to
        /// overlay text entries, in text order, followed by the word clips.
        /// </summary>
        public Dictionary<string, List<TBSpeakerSoundItem>> SoundItems
        {
            get;
            set;
        }

        public decimal Version
        {
            get;
            set;
        }

        public string Profile
        {
            get;
            set;
        }

        // .... M e T H o D S ..........................................................................

        public bool HasSoundItemsForLangCode(string langCode) {
            // A null code returns false here instead of reaching ContainsKey, which would throw
            // ArgumentNullException.
            return (langCode != null && SoundItems != null && SoundItems.ContainsKey(langCode));
        }

        /// <summary>
        /// Flattens every language list in dictionary enumeration order and drops null entries. An
        /// item that addSoundItemsToDict filed under two languages is the same instance in both
        /// lists, so it appears twice in the result.
        /// </summary>
        public List<TBSpeakerSoundItem> GetAllSpeakerSoundItems() {
            List<TBSpeakerSoundItem> allSpeakerSoundItems = new List<TBSpeakerSoundItem>();

            foreach (List<TBSpeakerSoundItem> items in SoundItems.Values) {
                foreach (TBSpeakerSoundItem item in items) {
                    if (item != null) {
                        allSpeakerSoundItems.Add(item);
                    }
                }
            }

            return allSpeakerSoundItems;
        }

        // .... O V E R R I D E .........................................................................

        /// <summary>
        /// Converts the speaker scene object to string.
        /// </summary>
        /// <returns>The speaker scene object as string.</returns>
        public override string ToString() {
            // The dictionaries print through their default ToString, which gives the type name
            // rather than the contents.
            return string.Format("[TBSpeakerScene: Head={0}, OskarClips={1}, SoundItems={2}, Version={3}, Profile={4}]", 
                Head, OskarClips, SoundItems, Version, Profile);
        }

        /// <summary>
        /// Gets the model object from the SMIL XML object.
        /// </summary>
        /// <returns>The model object from the SMIL XML object.</returns>
        /// <param name="fullBookPath">Full book path.</param>
        /// <param name="smilXML">SMIL xml.</param>
        /// <param name="supportedLanguages">Supported languages.</param>
        /// <param name="textOverlays">Text overlays per language.</param>
        public static TBSpeakerScene GetModelObjectFromXMLObject(
            string fullBookPath,
            smil smilXML,
            string[] supportedLanguages, 
            Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> textOverlays) 
        {
            // The initializer replaces the empty dictionaries made by the constructor.
            // smilXML.body must be present, because getSoundItems reads body.par and body.seq from
            // it.
            TBSpeakerScene speakerModelObject = new TBSpeakerScene() {
                	Head = smilXML.head,
                    Version = smilXML.version,
                    Profile = smilXML.profile,
                    OskarClips = getOscarClips(smilXML, supportedLanguages),
                    SoundItems = getSoundItems(smilXML, fullBookPath, supportedLanguages, textOverlays)
            };
            return speakerModelObject;
        }
        
        /// <summary>
        /// Converts every oskar_clips entry with TBSpeakerOskarClip.GetModelObjectFromXMLObject. An
        /// absent or empty oskar_clips gives an empty dictionary in either branch, so no "XX" key
        /// is created.
        /// </summary>
        private static Dictionary<string, List<TBSpeakerOskarClip>> getOscarClips(smil smilXML, string[] supportedLanguages){

			Dictionary<string, List<TBSpeakerOskarClip>> oskarClips = new Dictionary<string, List<TBSpeakerOskarClip>>();

			// A null supportedLanguages also files every clip under "XX", as sound items do.
			if (supportedLanguages == null || supportedLanguages.Length == 1) {
				if (smilXML.oskar_clips != null && smilXML.oskar_clips.Length > 0) {
					List < TBSpeakerOskarClip > oskarClipsTmp = new List<TBSpeakerOskarClip>();
						foreach (smilOskar_clip item in smilXML.oskar_clips) {
							TBSpeakerOskarClip tmpOskarClip = TBSpeakerOskarClip.GetModelObjectFromXMLObject(item);
							oskarClipsTmp.Add(tmpOskarClip);
						}
						// A single supported language still files clips under "XX", not under that
						// code, so a lookup by the real code finds nothing here; sound items
						// differ and use the code itself.
						oskarClips.Add("XX", oskarClipsTmp);
				}
			} else {
				if (smilXML.oskar_clips != null && smilXML.oskar_clips.Length > 0) {
					foreach (smilOskar_clip item in smilXML.oskar_clips) {
						TBSpeakerOskarClip tmpOskarClip = TBSpeakerOskarClip.GetModelObjectFromXMLObject(item);
						// A clip joins each language whose code ends its content_id, sharing one
						// instance if several codes match: with "en" and "de", content_id
						// "intro_de" goes only under "de", and one ending in neither is dropped.
						// An empty supportedLanguages array reaches this branch and files nothing.
						foreach (string lang in supportedLanguages) {
							if (item.content_id.EndsWith(lang)) {
								if (oskarClips.ContainsKey(lang)) {
									oskarClips[lang].Add(tmpOskarClip);
								} else {
									List < TBSpeakerOskarClip > oskarClipsTmp = new List<TBSpeakerOskarClip>();
									oskarClipsTmp.Add(tmpOskarClip);
									oskarClips.Add(lang, oskarClipsTmp);
								}
							}
						}
					}
				}
			}
            
            return oskarClips;
        }
        
        /// <summary>
        /// Works in two phases: first every par, nested or not, goes through addSoundItemsToDict,
        /// then each language list is rebuilt to follow its text overlay order. Item paths are
        /// already combined with fullBookPath at this point.
        /// </summary>
        private static Dictionary<string, List<TBSpeakerSoundItem>> getSoundItems(
            smil smilXML, 
            string fullBookPath, 
            string[] supportedLanguages, 
            Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> textOverlays)
        {
            Dictionary<string, List<TBSpeakerSoundItem>> localizedSoundItemsDict = new Dictionary<string, List<TBSpeakerSoundItem>>();
            
            // All top-level par elements are added before any seq content, because the body keeps
            // them in separate arrays.
            if (smilXML.body.par != null && smilXML.body.par.Length > 0) {
                foreach (smilBodyPar item in smilXML.body.par) {
					TBSpeakerSoundItem tmpParSoundItem = TBSpeakerSoundItem.GetModelObjectFromParXMLObject(fullBookPath, item);
                    addSoundItemsToDict(localizedSoundItemsDict, supportedLanguages, tmpParSoundItem);
				}
			}

			if (smilXML.body.seq != null && smilXML.body.seq.Length > 0) {
				foreach (smilBodySeq item in smilXML.body.seq) {
					// Items is an object array holding both par and seq children, so each loop picks
					// the children of its own element type.
					if(item.Items != null && item.Items.Length > 0) {
						// Within each seq, its direct par children are all added before anything
						// from its nested seq children, so list order follows element type and
						// depth rather than document position.
						foreach (smilBodySeqPar boyParSeqItem in item.Items.OfType<smilBodySeqPar>()) {
							TBSpeakerSoundItem tmpBodySeqParSoundItem = TBSpeakerSoundItem.GetModelObjectFromSeqParXMLObject(fullBookPath, boyParSeqItem);
							addSoundItemsToDict(localizedSoundItemsDict, supportedLanguages, tmpBodySeqParSoundItem);
						}
						foreach (smilBodySeqSeq bodySeqSeqItem in item.Items.OfType<smilBodySeqSeq>()) {
							if(bodySeqSeqItem.Items != null && bodySeqSeqItem.Items.Length > 0) {
								// Inside a nested seq the order is its own par children, then the
								// par arrays of its seq children, then children of the deepest par
								// type held directly in Items.
								foreach (smilBodySeqSeqPar bodySeqSeqParItem in bodySeqSeqItem.Items.OfType<smilBodySeqSeqPar>()) {
									TBSpeakerSoundItem tmpBodySeqSeqParSoundItem = TBSpeakerSoundItem.GetModelObjectFromSeqSeqParXMLObject(fullBookPath, bodySeqSeqParItem);
									addSoundItemsToDict(localizedSoundItemsDict, supportedLanguages, tmpBodySeqSeqParSoundItem);
								}
								foreach (smilBodySeqSeqSeq bodySeqSeqSeqParItem in bodySeqSeqItem.Items.OfType<smilBodySeqSeqSeq>()) {
									foreach(smilBodySeqSeqSeqPar seqSeqSeqPar in bodySeqSeqSeqParItem.par) {
										TBSpeakerSoundItem tmpBodySeqSeqSeqParSoundItem = TBSpeakerSoundItem.GetModelObjectFromSeqSeqSeqParXMLObject(fullBookPath, seqSeqSeqPar);
										addSoundItemsToDict(localizedSoundItemsDict, supportedLanguages, tmpBodySeqSeqSeqParSoundItem);
									}
								}

								// This second loop reads the same Items array as a different
								// element type than the loop above, so it only visits the children
								// of that type.
								foreach (smilBodySeqSeqSeqPar bodySeqSeqSeqParItem in bodySeqSeqItem.Items.OfType<smilBodySeqSeqSeqPar>()) {
									TBSpeakerSoundItem tmpBodySeqSeqSeqParSoundItem = TBSpeakerSoundItem.GetModelObjectFromSeqSeqSeqParXMLObject(fullBookPath, bodySeqSeqSeqParItem);
									addSoundItemsToDict(localizedSoundItemsDict, supportedLanguages, tmpBodySeqSeqSeqParSoundItem);
								}
							}
						}
					}
				}
			}

			#region Creating new dictionary with sound item to be in the same order as text overlays

			// This phase runs once per language key produced above; a language that got no sound
			// items gets no entry here either.
			Dictionary<string, List<TBSpeakerSoundItem>> reorganizedLocalizedSoundItemsDict = new Dictionary<string, List<TBSpeakerSoundItem>>();

			foreach (KeyValuePair<string, List<TBSpeakerSoundItem>> kvp in localizedSoundItemsDict) {
				List<TBSpeakerSoundItem> soundItems      = kvp.Value;
				List<TBSpeakerSoundItem> newSoundItems   = new List<TBSpeakerSoundItem>();

				// A language that has no overlays of its own borrows the first overlay language.
				// The rebuilt list stays under the language's own code. With no overlays at all,
				// the items keep their source order.
				string langCode = getLangCodeForTextOverlays(textOverlays, kvp.Key);
				if (langCode == null) {
					reorganizedLocalizedSoundItemsDict.Add (kvp.Key, soundItems);
					continue;
				}
				Dictionary<string, TBPicturebookTextOverlay> overlaysForLangCode = textOverlays[langCode];

				List<TBTextEntry>        allTextEntriesSortedByIndex = new List<TBTextEntry>();

				// Entries are collected overlay by overlay, in the order the inner dictionary
				// enumerates its values, and within an overlay in TextEntries order; this sequence
				// sets the final order of the matched items.
				foreach (TBPicturebookTextOverlay overlay in overlaysForLangCode.Values) {
					foreach (TBTextEntry textEntry in overlay.TextEntries) {
						allTextEntriesSortedByIndex.Add(textEntry);
					}
				}

				foreach (TBTextEntry textEntry in allTextEntriesSortedByIndex) {
					// Takes the first sound item whose TextPath ends with the entry ID, so for ID
					// "p1_en" a path ending "#p1_en" qualifies, and first-phase order decides
					// which of several matches wins.
					TBSpeakerSoundItem newSoundItemObj = soundItems.Find (soundItem => soundItem.TextPath.EndsWith (textEntry.ID));
					newSoundItems.Add (newSoundItemObj);
				}

				// add the word clips

				foreach (TBSpeakerSoundItem soundItemObj in soundItems) {
					// Word clips are appended after all matched items, in first-phase order; any
					// TextPath containing "word" anywhere counts.
					if (soundItemObj.TextPath.Contains ("word")) {
						newSoundItems.Add (soundItemObj);
					}
				}

				reorganizedLocalizedSoundItemsDict.Add (kvp.Key, newSoundItems);
			}

			#endregion
            
            return reorganizedLocalizedSoundItemsDict;
        }

		/// <summary>
		/// Returns langCode when overlays exist for it, otherwise the first key the dictionary
		/// enumerates. For an empty dictionary MoveNext returns false and Current is the default
		/// pair, whose Key is null, which is the null getSoundItems checks for.
		/// </summary>
		private static string getLangCodeForTextOverlays(Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> textOverlays, string langCode) {
			if (textOverlays.ContainsKey (langCode)) {
				return langCode;
			}

			var enumerator = textOverlays.GetEnumerator ();
			enumerator.MoveNext ();
			return enumerator.Current.Key;			
		}

        /// <summary>
        /// 
        /// IMPORTANT NOTE:
        /// 
        /// If supportedLanguages is null, then the sound items will be added to localizedSoundItemsDict
        /// under a fictitious language 'XX'
        /// 
        /// If supportedLanguages has length one, then sound items will be added to localizedSoundItemsDict
        /// under that single language
        /// 
        /// </summary>
        /// <param name="localizedSoundItemsDict"></param>
        /// <param name="supportedLanguages"></param>
        /// <param name="soundItem"></param>
        private static void addSoundItemsToDict(
            Dictionary<string, List<TBSpeakerSoundItem>> localizedSoundItemsDict, 
            string[] supportedLanguages, 
            TBSpeakerSoundItem soundItem)
        {
            
            // A null sound item is ignored, so callers pass factory results without checking them.
            if (soundItem != null) {
			
                // non-localized picturebook with one or more sound items
                if (supportedLanguages == null ) {
				
                    if (localizedSoundItemsDict.ContainsKey("XX")) {
                        localizedSoundItemsDict["XX"].Add(soundItem);
                    } else {
                        List<TBSpeakerSoundItem> tmpList = new List<TBSpeakerSoundItem>();
                        tmpList.Add(soundItem);
                        localizedSoundItemsDict.Add("XX", tmpList);
                    }
				
                } 
                // picturebook with a single language
                else if (supportedLanguages != null && supportedLanguages.Length == 1) {
                
                    // Here only the item's presence matters; its TextPath is not compared with the
                    // language code.
                    if (localizedSoundItemsDict.ContainsKey(supportedLanguages[0])) {
                        localizedSoundItemsDict[supportedLanguages[0]].Add(soundItem);
                    } else {
                        List<TBSpeakerSoundItem> tmpList = new List<TBSpeakerSoundItem>();
                        tmpList.Add(soundItem);
                        localizedSoundItemsDict.Add(supportedLanguages[0], tmpList);
                    }
                
                } else {
				
                    // An empty supportedLanguages array falls through to this loop and files
                    // nothing.
                    foreach (string lang in supportedLanguages) {
					
                        // Matching is by text path: with languages "en" and "de", a TextPath
                        // ending "..._de" is a sentence item for "de", and one containing
                        // "en_word" is a word clip for "en". An item matching several codes joins
                        // each of their lists.
                        bool isSentenceHighlight = soundItem.TextPath.EndsWith(lang);
                        bool isWordClip = soundItem.TextPath.Contains(lang + "_word");
                        
                        if(isSentenceHighlight || isWordClip) {
                            if (localizedSoundItemsDict.ContainsKey(lang)) {
                                localizedSoundItemsDict[lang].Add(soundItem);
                            } else {
                                List<TBSpeakerSoundItem> tmpList = new List<TBSpeakerSoundItem>();
                                tmpList.Add(soundItem);
                                localizedSoundItemsDict.Add(lang, tmpList);
                            }
                        }
                        
                    }
                }
			
            }
		
        }
        
    }
	
}
