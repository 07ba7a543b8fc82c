/*
 * Holds one speaker clip copied field by field from a parsed SMIL oskar clip element, keeping the
 * clip times as unparsed strings. ToString gives a one-line form for logging.
 */
using com.seldelix.epub.model.xml;

namespace com.seldelix.epub.model.inner
{
	public class TBSpeakerOskarClip
	{
		public TBSpeakerOskarClip ()
		{
		}
		
		/** A human readable representation of an object.
		 * 
		 * @return The string.
		 */
		public override string ToString ()
		{
			return string.Format ("[TBSMILOskarClip: Id={0}, ContentId={1}, Html={2}, AudioFile={3}, ClipBegin={4}, ClipEnd={5}]", Id, ContentId, Html, AudioFile, ClipBegin, ClipEnd);
		}
		 
		/** <p>Returns a parameterized object.</p>
		 */
		public static TBSpeakerOskarClip GetModelObjectFromXMLObject(smilOskar_clip oskarClip)
		{
			// A null oskarClip throws, since its members are read directly.
			return new TBSpeakerOskarClip(){ Id = oskarClip.id, ContentId = oskarClip.content_id, Html = oskarClip.html, AudioFile = oskarClip.audioFile, ClipBegin = oskarClip.clipBegin, ClipEnd = oskarClip.clipEnd};
		}
		
		public string Id { get; set; }
		public string ContentId { get; set; }
		public string Html { get; set; }
		public string AudioFile { get; set; }
		/// <summary>
		/// The begin and end values are kept as the source text.
		/// </summary>
		public string ClipBegin { get; set; }
		public string ClipEnd { get; set; }
	}
}
