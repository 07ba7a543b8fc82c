/*
 * Parses text taken from XML into bools, numbers and two-dimensional sizes, returning a caller's
 * default or a sentinel instead of throwing. Failed regex lookups leave INVALID_DIMENSION_VECTOR,
 * whose float.MinValue components FloatIsValid and VectorIsValid test for, so callers check
 * results with those methods.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace com.next.utils {
	public class XMLUtils {
		public XMLUtils () {}

		/// <summary>
		/// float.MinValue, the most negative float, marks a dimension that was not found.
		/// </summary>
		public static float INVALID_DIMENSION_FLOAT = float.MinValue;
		public static Vector2 INVALID_DIMENSION_VECTOR  = new Vector2(INVALID_DIMENSION_FLOAT, INVALID_DIMENSION_FLOAT);

		public static bool GetBoolFromString(string content,bool defaultValue) {
			if(content!=null&&content.Length>0) {
				// Only the exact lowercase strings yes, true or 1 are true; other non-empty text
				// is false, and null or empty gives the default.
				if(content.Equals("yes") || content.Equals("true") || content.Equals("1")) {
					return true;
				} else {
					return false;
				}
			} else {
				return defaultValue;
			}
		}
		
		public static float GetFloatFromString(string containingString, string regExToMatch, float defaultValue) {
			float ret = defaultValue;
			if(containingString != null && regExToMatch != null) {
				MatchCollection matches = Regex.Matches(containingString,regExToMatch);
				// Exactly one match is required, and the whole match is parsed; zero or several
				// matches keep defaultValue. float.Parse uses the invariant culture, so a dot is the
				// decimal separator.
				if(matches!=null&&matches.Count==1) {
					try {
						ret = float.Parse(matches[0].Groups[0].Value.ToString(), CultureInfo.InvariantCulture);
					} catch(Exception e) {
						UnityEngine.Debug.LogException(e);
					}
				} 
			}
			return ret;
		}
		public static Vector2 GetVector2FromString(string containingString, string regExToMatch) {
			Vector2 ret = INVALID_DIMENSION_VECTOR;
			if(containingString != null && regExToMatch != null) {
				MatchCollection matches = Regex.Matches(containingString,regExToMatch);
				// Needs exactly two matches, taken as x then y: "10.5 x 20" with a pattern for
				// numbers gives (10.5, 20). With any other count, or when parsing fails partway,
				// each component not parsed keeps the invalid value.
				if(matches!=null&&matches.Count==2) {
					try {
						ret.x = float.Parse(matches[0].Groups[0].Value.ToString(), CultureInfo.InvariantCulture);
						ret.y = Convert.ToSingle(matches[1].Groups[0].Value.ToString(), CultureInfo.InvariantCulture);
					} catch(Exception e) {
						UnityEngine.Debug.LogException(e);
					}
				}
			}
			return ret;
		}
		
		public static bool ConvertStrToBool(string str, bool defaultValue) {
			if(str!=null&&str.Length>0) {
				if(str.Equals("yes") || str.Equals("true") || str.Equals("1")) {
					return true;
				} else {
					return false;
				}
			} else {
				return defaultValue;
			}
		}

		public static decimal ConvertStrToDecimal(string str, decimal defaultValue) {
			decimal ret = defaultValue;		
			try {
				if(str!=null&&str.Length>0) {
					// decimal.Parse and int.Parse use the current culture, unlike the invariant
					// float parsing here, so separators depend on device settings; any failure,
					// including overflow, logs a warning and returns the default.
					ret = decimal.Parse(str);
				}
			} catch(Exception e) {
				TBLog.LogWarning("Couldn't parse decimal value from String: " + str + ":" + e.Message);
			}
			return ret;
		}

		public static float ConvertStrToFloat(string str, float defaultValue) {
			float ret = defaultValue;		
			try {
				if(str!=null&&str.Length>0) {
					ret = float.Parse(str, CultureInfo.InvariantCulture);
				}
			} catch(Exception e) {
				TBLog.LogWarning("Couldn't parse float value from String: " + str + ":" + e.Message);
			}
			return ret;
		}
		
		public static int ConvertStrToInt(string str, int defaultValue) {
			int ret = defaultValue;
			try {
				if(str!=null&&str.Length>0) {
					ret = int.Parse(str);
				}
			} catch(Exception e) {
				TBLog.LogWarning("Couldn't parse int value from String: " + str + ":" + e.Message);
			}
			return ret;
		}

		public static string SetDefaultStrIfNeeded(string str, string defaultValue) {
			// Only null or empty falls back; white-space text is returned.
			if(str!=null&&str.Length>0) {
				return str;
			}

			return defaultValue;
		}

		public static bool VectorIsValid(Vector2 vector) {
			return FloatIsValid(vector.x) && FloatIsValid(vector.y);
		}
		public static bool FloatIsValid(float myFloat) {
			return myFloat != INVALID_DIMENSION_FLOAT;
		}
		
		public static string getAttributeValue(string input, string regex) {
			Match match = Regex.Match(input, regex, RegexOptions.IgnoreCase);
			if(match.Success) {
				// Returns the first capture group of the first case-insensitive match, or null
				// when nothing matches.
				return match.Groups[1].Value;
			}
			return null;
		}
	}
}
