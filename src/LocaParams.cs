using System.Collections.Generic;

/// <summary>
/// Placeholder name to value, e.g. ReaderLocaParams.CURRENT_SITE to "3".
/// </summary>
public class LocaParams : Dictionary<string, string> {
}
