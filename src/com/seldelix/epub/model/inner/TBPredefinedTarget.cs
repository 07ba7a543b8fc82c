/*
 * Holds a predefined target's ID and event name, read from a logicPredefinedObjObstacle1 element.
 * The ID is trimmed, a null ID stays null, and the event is copied as is.
 */
using com.seldelix.epub.model.wrapper;

using com.seldelix.epub.model.xml;

using com.next.errors;

using com.seldelix.reader.presentation.localization;

using com.seldelix.reader.utils;

using com.next.utils;



namespace com.seldelix.epub.model.inner

{
	public class TBPredefinedTarget

	{

		public TBPredefinedTarget ()

		{

		}



		public string TargetID { get; set; }



		public string TargetEvent { get; set; }



		public static TBPredefinedTarget GetModelObjectFromXMLObject(logicPredefinedObjObstacle1 xmlTarget)

		{

			return new TBPredefinedTarget()

			{

				TargetID = xmlTarget.id != null ? xmlTarget.id.Trim() : null,

				TargetEvent = xmlTarget.@event

			};

		}

	}

}
