/*
 * Holds a predefined obstacle's ID and event name, built from its XML element by
 * GetModelObjectFromXMLObject, which trims the ID, keeps a null ID as null and copies the event as
 * is.
 */
using com.seldelix.epub.model.wrapper;

using com.seldelix.epub.model.xml;

using com.next.errors;

using com.seldelix.reader.presentation.localization;

using com.seldelix.reader.utils;

using com.next.utils;



namespace com.seldelix.epub.model.inner

{
	public class TBPredefinedObstacle

	{

		public TBPredefinedObstacle ()

		{

		}



		public string ObstacleID { get; set; }



		public string ObstacleEvent { get; set; }





		public static TBPredefinedObstacle GetModelObjectFromXMLObject(logicPredefinedObjObstacle xmlObstacles)

		{

			return new TBPredefinedObstacle()

			{

				ObstacleID = xmlObstacles.id != null ? xmlObstacles.id.Trim() : null,

				ObstacleEvent = xmlObstacles.@event

			};

		}

	}

}
