// Stand-in for Wrench's Text helpers: only the variable-modifier suffix that VariableSet looks up.
namespace Wrench
{
	public static class Text
	{
		/// <summary>Appended to a code for the modified lookup that wins over the plain one; empty = none.</summary>
		public static string VariableModifiers = string.Empty;
	}
}
