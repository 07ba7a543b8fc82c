using System.Xml;
using System.Xml.Serialization;
using com.next.errors;
using com.next.utils;
using com.seldelix.reader.presentation.localization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// The read behind every root's Parse...FromFilePath, as scene.ParseAnimationSceneFromFilePath
	/// does it: FileReadStream, an XmlReader that fetches no DTD, then XmlSerializer.
	/// </summary>
	internal static class xmlModelFile
	{
		internal static T Parse<T>(string filePath, string method)
		{
			if (filePath == null)
			{
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, method);
			}
			using (FileReadStream fileReadStream = new FileReadStream(filePath))
			{
				XmlReaderSettings xmlReaderSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
				using (XmlReader reader = XmlReader.Create(fileReadStream, xmlReaderSettings))
				{
					return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
				}
			}
		}
	}
}
