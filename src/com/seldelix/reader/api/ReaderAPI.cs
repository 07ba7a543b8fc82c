/*
 * Entry point for the reader API. It is a lazily created singleton whose first Instance access
 * builds one of each sub-API, and each sub-API forwards to Reader.Instance.
 */
using System;
using com.seldelix.epub.model;
using com.seldelix.reader.core;

namespace com.seldelix.reader.api
{
	public class ReaderAPI
	{
		private static ReaderAPI instance;

		public BookloadingAPI Bookloading;
		public NavigationAPI Navigation;
		public BookFeaturesAPI BookFeatures;
		public AudioRecorderAPI AudioRecorder;
		public GameAPI Games;
		public ConfigurationAPI Configuration;
		public BookDetails.BookType BookType;
		
		/// <summary>
		/// Remove-then-add keeps each ReaderWillClose handler registered only once.
		/// </summary>
		public event Action ReaderWillClose {
			add {
				Reader.Instance.ReaderWillClose -= value;
				Reader.Instance.ReaderWillClose += value;
			}
			remove {
				Reader.Instance.ReaderWillClose -= value;
			}
		}
		
		public static ReaderAPI Instance {
			get {
				if( instance == null ){
					instance = new ReaderAPI();
					instance.InitReaderAPI();
				}
				return instance;
			}
		}
		
		/// <summary>
		/// Protected, so outside code reaches the API only through Instance or through a subclass.
		/// </summary>
		protected ReaderAPI()
		{
		}

		private void InitReaderAPI(){
			Bookloading = new BookloadingAPI();
			Navigation = new NavigationAPI();
			BookFeatures = new BookFeaturesAPI();
			AudioRecorder = new AudioRecorderAPI();
			Games = new GameAPI();
			Configuration = new ConfigurationAPI();
		}

		public Reader ReaderInstance {get;set;}
	}
}
