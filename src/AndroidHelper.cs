/*
 * Reads the Android API level from the operating system description with a regex, and returns -1
 * when nothing matches.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public static class AndroidHelper
{
    public static int APILevel()
    {
        int api = -1;
        Match regex_match = Regex.Match(SystemInfo.operatingSystem, @"Android.*API-([0-9]+).*", RegexOptions.IgnoreCase);
        if (regex_match.Success)
        {
            api = int.Parse(regex_match.Groups[1].Value);
        }
        return api;
    }
}
