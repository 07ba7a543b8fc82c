using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// All localization keys by their string, so a key string serialized in a prefab resolves to its LocaKey.
/// </summary>
public static class Loca {
	public static readonly Dictionary<string, LocaKey> Keys = new Dictionary<string, LocaKey>();

	static Loca() {
		// The keys are static fields of ReaderLoca; make them before the first lookup.
		RuntimeHelpers.RunClassConstructor(typeof(ReaderLoca).TypeHandle);
	}
}
