/*
 * Extension helpers that get or add a component, attach a click action through NGUI's
 * UIEventListener, and split text into segments at whitespace while keeping words and HTML tags
 * whole.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using com.next.nguiextensions;

public static class TBMethodExtension
{
    public static T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }

    public static void AddOnClickAction(this GameObject gameObject, Action OnClickAction)
    {
        // Each call adds another handler; handlers added earlier stay.
        UIEventListener.Get(gameObject).onClick += (GameObject go) => OnClickAction();
    }

    // split into segments at whitespace, but keep words and HTML tags intact
    public static IEnumerable<string> SplitHTML(this string @this, int segmentLength)
    {
        string currentString = "";
        string currentWord = "";
        bool insideHTMLTag = false;
        foreach (var c in @this)
        {
            // Between '<' and '>', whitespace counts as part of the word, so a tag such as <b
            // class=x> is never split.
            if (c.Equals('<'))
            {
                insideHTMLTag = true;
            }
            if (c.Equals('>'))
            {
                insideHTMLTag = false;
            }

            if (!insideHTMLTag && char.IsWhiteSpace(c))
            {
                // The length check ignores the whitespace appended next, so a segment can exceed
                // segmentLength; e.g. limit 4 with "ab cd ef" yields "ab ", "cd ", "ef".
                if (currentString.Length + currentWord.Length > segmentLength)
                {
                    yield return currentString;
                    currentString = "";
                }
                // The word is stored with the whitespace after it, so words keep their separators.
                currentString += currentWord + c;
                currentWord = "";
            }
            else
            {
                currentWord += c;
            }
        }
        // The last word is split off only when the segment already has content.
        if (currentString.Length > 0 && currentString.Length + currentWord.Length > segmentLength)
        {
            yield return currentString;
            currentString = "";
        }
        // Always yields this final piece, so empty input gives one empty string.
        yield return currentString + currentWord;
    }
}
