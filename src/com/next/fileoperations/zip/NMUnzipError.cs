using com.next.errors;

namespace com.next.fileoperations.zip
{
	/// <summary>
	/// Carries the task's Entity so the error callback can tell which item failed.
	/// </summary>
	public class NMUnzipError : NMError
	{
		public object UnzipedEntity;

		public NMUnzipError(object entity, ERR_TYPE errorType, string errorDescription, string errorTag) : base(errorType, errorDescription, errorTag)
		{
			this.UnzipedEntity = entity;
		}
	}
}
