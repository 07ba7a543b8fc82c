// Stand-in for Wrench's GroupResolve delegate: a LanguageSet hook that answers codes of groups it has not got.
namespace Wrench
{
	/// <summary>Given the dotted code split at the dots, and the whole code; returns the text.</summary>
	public delegate string GroupResolve(string[] pieces, string code);
}
