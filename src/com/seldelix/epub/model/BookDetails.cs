/*
 * Abstract base holding the metadata strings read for an EPUB book, its path forms and a BookType
 * classification; the page count is left to subclasses through getPageCount.
 */
using System;
using com.seldelix.epub.model.wrapper;
using com.seldelix.reader.core;
using com.next.utils;
using com.next.errors;
using com.seldelix.epub.model.xml;
using com.seldelix.reader.presentation.localization;
using com.seldelix.epub.model.inner;


namespace com.seldelix.epub.model
{
	public abstract class BookDetails
	{	
		public enum BookType { Textbook, Picturebook, Externalbook, Unknown };
		
		public String BookFullPath 			{ get; set;}	
		public String BookRelativePath 		{ get; set;}	
		public String PathToEpubFolder 		{ get; set;}
		public String BookId 				{ get; set;}
		public String BookTitle 			{ get; set;}
		public String BookCreator 			{ get; set;}
		public String BookDescription 		{ get; set;}
		public String BookPublicationDate 	{ get; set;}
		public String BookLanguage 			{ get; set;}
		public String BookRights 			{ get; set;}
		public String BookMediaDuration 	{ get; set;}
		public String BookMediaNarator 		{ get; set;}
		/// <summary>
		/// Plain field that stays Textbook, the enum's first value, until a subclass assigns it.
		/// </summary>
		public BookType bookType;
		

		/// <summary>
		/// Computed on every read by calling the subclass's getPageCount.
		/// </summary>
		public int BookPageCount {
			get {
				return getPageCount();
			}
		}
		
		protected abstract int getPageCount();
	}
}
