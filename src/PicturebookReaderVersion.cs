/*
 * Holds the build's version text in one public static string field.
 */
using System;

public class PicturebookReaderVersion
{
    public static String VERSION_STRING = "2.0.14-rc.3499";
}
