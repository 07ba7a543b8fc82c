/*
 * Declares the calls a book reader must answer, without implementing any of them. It covers set-up
 * from ExtendedBookDetails, teardown, showing a page by step or by number (with or without a
 * language code), turning user interaction on and off, and queries on page count and position. It
 * also declares events: PageLoaded and PageUnloaded pass an int, ReaderInitFailed passes a string,
 * and the rest pass nothing.
 */
using System;
using com.seldelix.epub.model.inner;

namespace com.seldelix.reader.core
{
	/// <summary>
	/// What the Reader asks of the reader for one book type (PicturebookReader for picture books).
	/// </summary>
	public interface IReader
	{
		event Action EnabledUserInteraction;
		event Action DisabledUserInteraction;
		event Action IsReadyToStartScene;
		event Action<int> PageLoaded;
		event Action<int> PageUnloaded;
		event Action PageTransitionWillStart;
		event Action PageTransitionDidStart;
		event Action PageTransitionDidFinish;
		event Action ReaderWillChangeLanguage;
		event Action<string> ReaderInitFailed;

		void Initialize(ExtendedBookDetails bookDetails);
		void FinishInitialization();
		void CloseUI();
		void Unload();

		void DisplayNextPage(bool animated);
		void DisplayPreviousPage(bool animated);
		void DisplayPage(int pageNumber, bool animated);
		void DisplayPage(int pageNumber, string languageCode, bool animated);

		void EnableUserInteraction();
		void DisableUserInteraction();

		int NumberOfPages { get; }
		int NumberOfCurrentPage { get; }
		bool HasImprint { get; }
		bool HasNextPage { get; }
		bool HasPreviousPage { get; }
		bool IsImprintPage { get; }
	}
}
