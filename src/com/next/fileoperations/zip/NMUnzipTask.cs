/*
 * Holds one extraction job for NMUnzipManager: zip path, output folder, optional password, an
 * entity copied into errors, and the callbacks given to NMTask. Two tasks are equal when their zip
 * path and output folder match, and the manager uses this to detect duplicates.
 */
using System;
using System.IO;
using com.next.errors;
using com.next.threading;

namespace com.next.fileoperations.zip
{
	public class NMUnzipTask : NMTask
	{
		public NMUnzipTask(object entity, string zipFilePath, string outFolder, string password, Action<NMTask> onFinish, Action<NMError> onError) : base(onFinish, onError)
		{
			this.ZipFilePath = zipFilePath;
			this.OutFolder = outFolder;
			
			this.FileName = Path.GetFileName(zipFilePath);
			this.Password = password;
			this.Entity = entity;
		}

		public string ZipFilePath{ get; private set; }
		
		public string OutFolder{ get; private set; }
		
		public string FileName{ get; private set; }
		
		public string Password{ get; private set; }

		public object Entity { get; private set; }
				
		public override bool Equals(object obj)
		{
			bool equals = false;
			
			if (null != obj && obj is NMUnzipTask)
			{
				NMUnzipTask other = obj as NMUnzipTask;
				// Password, entity and callbacks are ignored. Both paths must be non-null, because
				// this method and GetHashCode call methods on them.
				equals = (this.ZipFilePath.Equals(other.ZipFilePath) && this.OutFolder.Equals(other.OutFolder));
			}
			
			return equals;
		}
		
		public override int GetHashCode()
		{
			int hash = 13;
			
			// Hashes the same two fields that Equals compares, so equal tasks hash alike: 13*7 =
			// 91, plus the zip path hash, times 7, plus the folder hash.
			hash = (hash * 7) + this.ZipFilePath.GetHashCode();
			hash = (hash * 7) + this.OutFolder.GetHashCode();
			
			return hash;
		}
	}
}
