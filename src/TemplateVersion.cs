using System;

public class TemplateVersion
{
    /// <summary>
    /// Version string of the app template (ReaderFrontendTemplate and the Finn frame).
    /// </summary>
    public static String VERSION_STRING = "1.0.0";
}
