/*
 * Fills a label's text, an input's default text or a sprite's name with the localized string for a
 * stored key, replacing {name} placeholders from LocaParams. Localize runs from Awake, Start and
 * OnEnable whenever a key is present, on every LocaKey or LocaParams assignment, and from
 * OnLocalize when the current language differs from the one last recorded. PostLocalize fires
 * after each run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attaching this script to a widget (sprite, or label) will automatically translate the widget's value
/// based on the current language of LocalizationX.
/// </summary>

#region Modified Version of NGUI - UILocalize.cs

[AddComponentMenu("NGUI/UI/LocalizeX")]
[RequireComponent(typeof(UIWidget))]
public class UILocalizeX : MonoBehaviour
{
    #region Fields & Properties

    #region Public members

    public bool Underlined;

    public event Action PostLocalize;

    #endregion

    #region LocaKey

    [SerializeField]
    private string locaKeyValue;

    public LocaKey LocaKey
    {
        get
        {
            if (!string.IsNullOrEmpty(locaKeyValue))
            {
                // A failed lookup is only logged, and the previously cached _locaKey is returned.
                try
                {
                    Loca.Keys.TryGetValue(locaKeyValue, out _locaKey);
                }
                catch
                {
                TBLog.LogWarning("No Codeside LocaKey defined for the value " + locaKeyValue);
                }
            }
            return _locaKey;
        }
        set
        {
            // The serialized string is kept in step with the key, empty for null, and the widget
            // is refreshed immediately.
            _locaKey = value;
            if (_locaKey != null)
            {
                locaKeyValue = _locaKey.Value;
            } else
            {
                locaKeyValue = string.Empty;
            }
            Localize();
        }
    }
    private LocaKey _locaKey;

    private string key
    {
        // Prefers the resolved key's value but falls back to the raw serialized string, so an
        // unresolved key is still looked up.
        get
        {
            if (LocaKey != null)
                return LocaKey.Value;
            return locaKeyValue;
        }
    }


    #endregion

    #region LocaParams

    [SerializeField]
    private List<KeyValue> locaParamsData;

    public LocaParams LocaParams
    {
        get
        {
            return _locaParams;
        }
        set
        {
            _locaParams = value;
            if (locaParamsData == null) locaParamsData = new List<KeyValue>();
            Localize();
        }
    }
    private LocaParams _locaParams;

    [Serializable]
    private class KeyValue
    {
        public string Key;
        public string Value;
    }

    #endregion

    #endregion

    string mLanguage;

    void OnLocalize(LocalizationX loc)
    {
        // Skipped while disabled or when the recorded language already matches.
        if (enabled && mLanguage != loc.currentLanguage) Localize();
    }

    void OnEnable()
    {
        if (shouldLocalize)
            Localize();
    }

    void Start()
    {
        if (shouldLocalize) Localize();
    }

    void Awake()
    {
        if (shouldLocalize)
            Localize();
    }
    private bool shouldLocalize
    {
        get { return !string.IsNullOrEmpty(key); }
    }

    public void Localize()
    {
        LocalizationX loc = LocalizationX.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel label = w as UILabel;
        UISprite sprite = w as UISprite;
        #region Value Retrieval

        // An empty key yields an empty string without calling loc.Get.
        string value = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);
        if (LocaParams != null)
        {
            // Each {Key} token is replaced; "{count} left" with count=3 becomes "3 left".
            foreach (KeyValuePair<string, string> kv in LocaParams)
                value = value.Replace("{" + kv.Key + "}", kv.Value);
        }
        #endregion

        #region Value display

        if (label != null)
        {
            UIInput input = NGUITools.FindInParents<UIInput>(label.gameObject);
            // When the label belongs to an input, the text becomes the input's default text
            // instead of the label text.
            if (input != null && input.label == label)
            {
                input.defaultText = value;
            }
            else
            {
                label.text = Underlined
                   ? "[u]" + value + "[/u]"
                   : value;
            }
        }
        else if (sprite != null)
        {
            // For sprites the localized value is a sprite name, and the sprite is resized to its
            // pixel size.
            sprite.spriteName = value;
            sprite.MakePixelPerfect();
        }
        #endregion

        #region localization state setup

        if (LocaKey != null)
        {
            mLanguage = loc.currentLanguage;
        }
        else
        {
            // With no resolved LocaKey this marker never matches a language, so every OnLocalize
            // call localizes again.
            mLanguage = "[N/A]";
        }

        #endregion

        #region PostLocalize event

        if (PostLocalize != null)
            PostLocalize();

        #endregion
    }
}

#endregion
