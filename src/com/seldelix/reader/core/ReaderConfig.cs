/*
 * Carries the unzipped EPUB folder path, the book imprint, and callbacks for finishing and for
 * reporting an NMError.
 */
using System;
using com.next.utils;
using UnityEngine;
using com.next.errors;
using com.seldelix.epub.model.xml;
using com.seldelix.reader.presentation.localization;

namespace com.seldelix.reader.core
{
	public class ReaderConfig
	{	
		public string UnzippedEPubFolder;	
		public string BookImprint;	
		public Action OnFinish;
		public Action<NMError> OnError;
	}
}
