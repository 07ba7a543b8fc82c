// Stand-in for Unity's UnityEngine.TextAsset: a text or binary file loaded by Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}
}
