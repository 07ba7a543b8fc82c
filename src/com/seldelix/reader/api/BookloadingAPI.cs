/*
 * Forwards book loading and orientation height updates to the Reader singleton. Unlike the other
 * API events, these accessors add without removing first, so a handler subscribed twice runs
 * twice.
 */
using System;
using com.next.errors;
using com.seldelix.reader.core;

namespace com.seldelix.reader.api
{
	public class BookloadingAPI {

		public event Action FinishedLoadingBook {
			add {Reader.Instance.FinishedLoadingBook += value;}
			remove {Reader.Instance.FinishedLoadingBook -= value;}
		}
		public event Action<NMError> ErrorLoadingBook {
			add {Reader.Instance.ErrorLoadingBook += value;}
			remove {Reader.Instance.ErrorLoadingBook -= value;}
		}

		public void LoadBook(string path, string imprint){
			Reader.Instance.LoadBook(path, imprint);
		}
		
		public void UpdateManualHeightByCurrentOrientation(){
			Reader.Instance.OrientationChangeHandler.UpdateManualHeightByCurrentOrientation();
		}

	}
}
