/*
 * Holds one event action read from XML: image, sound, target anchor or chapter, looping flag and
 * animation. GetModelObjectFromXmlObject copies the XML fields and converts the chapter and the
 * loop flag from strings.
 */
using System;
using UnityEngine;
using com.next.utils;
using com.next.errors;
using com.seldelix.reader.presentation.localization;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.xml;

namespace com.seldelix.epub.model.inner {
	public class TBAction {
        public String Image;
        public String Sound;
        public String ToAnchor;
        public int ToChapter;
        public bool LoopSound;

        public String Animation;

        public TBAction() {
            // -1 marks no target chapter and is also the fallback passed when converting
            // to_chapter.
            ToChapter = -1;
        }

        public override string ToString() {
            return string.Format("[TBAction(base): Image={0}, Sound={1}, ToAnchor={2}, ToChapter={3}, LoopSound={4}, Animation={5}]", Image, Sound, ToAnchor, ToChapter, LoopSound, Animation);
        }

        public static TBAction GetModelObjectFromXmlObject(logicObjEventAction xmlAction) {
            // LoopSound falls back to false through ConvertStrToBool; the other strings are copied
            // unchanged, nulls included.
            TBAction action = new TBAction() {
                Image = xmlAction.image,
                Sound = xmlAction.sound,
                ToAnchor = xmlAction.to_anchor,
                ToChapter = XMLUtils.ConvertStrToInt(xmlAction.to_chapter, -1),
                LoopSound = XMLUtils.ConvertStrToBool(xmlAction.loop_sound, false),
                Animation = xmlAction.animation
            };

            return action;
        }
	}
}
