using System;
using System.IO;
using FileInfo = System.IO.FileInfo;
using ImagingShop.Controls;

namespace ImagingShop.Services
{
	/// <summary> Class with necessary information needed by the SearchService </summary>
	public sealed class SearchServiceData : ISearchFilter
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SearchServiceData class.
		/// </summary>
		public SearchServiceData()
		{
			// Each criteria setter stores an index into one of these tables, not the value itself,
			// so the order and length of every table must match the choices offered for that
			// setting. An index past the end throws when Corresponds runs.
			lensApertureValues = new double[]{1, 1.4, 1.8, 2, 2.8, 4, 5.6, 8, 11, 16, 22, 32};
			// Matched by position with exposureTimeNames. Index 3 is 1/60 s, about 0.0167, and is
			// shown as "1/60". Any value added here needs a name at the same position.
			exposureTimeValues = new double[]{0.001, 0.002, 0.004, (1.0/60.0), (1.0/30.0), 0.1, 0.2, 0.5, 1, 2, 5, 10};
			exposureTimeNames = new string[]{"1/1000", "1/500", "1/250", "1/60", "1/30", "1/10", "1/5", "1/2", "1", "2", "5", "10"};
			isoValues = new double[]{50, 64, 80, 100, 125, 160, 200, 400, 800, 1600, 3200};
			// Matched by position with exposureBiasNames. Thirds of a stop are stored as exact
			// fractions, so an Equal comparison against a file value of 0.33 fails.
			exposureBiasValues = new double[]{-3.0, -2.0, -1.0, (-2.0/3.0), (-1.0/3.0), 0, (1.0/3.0), (2.0/3.0), 1, 2, 3};
			exposureBiasNames = new string[]{"-3", "-2", "-1", "-2/3", "-1/3", "0", "+1/3", "+2/3", "1", "2", "3"};
		}
		
		/// <summary>
		/// Initializes a new instance of the SearchServiceData class.
		/// </summary>
		/// <param name="path">Initial path to start search (required)</param>
		/// <param name="allowSubdirectories">Flag indicating whether to search into subdirectories (required)</param>
		public SearchServiceData(string path, bool allowSubdirectories):this()
		{
			this.path=path;
			this.allowSubdirectories=allowSubdirectories;
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Sets the criteria needed to match file names
		/// </summary>
		/// <param name="filename">Searched part of the file name</param>
		/// <param name="filenameCase">Flag indicating whether to search case sensitive</param>
		/// <param name="extension">Searched part of the extension</param>
		/// <param name="extensionCase">Flag indicating whether to search case sensitive</param>
		/// <param name="formats">Array of image formats to consider</param>
		public void SetFilesCriteria(string filename, bool filenameCase, string extension, bool extensionCase, AppInfo.SupportedImageFormat[] formats)
		{
			criteriaFiles=true;
			// The query is lower-cased once here when the match ignores case. Corresponds then
			// lowers only the file name. A null filename or extension throws at this point.
			this.filename=filenameCase?filename:filename.ToLower();
			this.filenameCase=filenameCase;
			this.extension=extensionCase?extension:extension.ToLower();
			this.extensionCase=extensionCase;
			this.formats=formats;
			if (formats!=null)
			{
				// The format list is sorted in place, and it is the caller's array, not a copy.
				// Corresponds looks formats up with Array.BinarySearch, which is only correct on a
				// sorted array.
				Array.Sort(this.formats);
			}
		}
		
		/// <summary>
		/// Sets the criteria needed to match file properties
		/// </summary>
		/// <param name="fileDate">Flag indicating whether to search by creation/last write date</param>
		/// <param name="lastWriteDate">Flag indicating whether to use Last Write date</param>
		/// <param name="dateFrom">Starting date</param>
		/// <param name="dateTo">End date</param>
		/// <param name="fileSize">Whether to serach by file size too</param>
		/// <param name="sizeFrom">Starting size</param>
		/// <param name="sizeTo">End size</param>
		public void SetFilePropertiesCriteria(bool fileDate, bool lastWriteDate, DateTime dateFrom, DateTime dateTo, bool fileSize, long sizeFrom, long sizeTo)
		{
			criteriaFileProperties=true;
			this.fileDate=fileDate;
			this.lastWriteDate=lastWriteDate;
			this.dateFrom=dateFrom;
			this.dateTo=dateTo;
			this.fileSize=fileSize;
			this.sizeFrom=sizeFrom;
			this.sizeTo=sizeTo;
		}

		/// <summary>
		/// Sets the criteria neede to match notes 
		/// </summary>
		/// <param name="cmpTitle">Flag indicating whether to match title</param>
		/// <param name="title">Title to search</param>
		/// <param name="titleCase">Flag indicating whether to search case sensitive</param>
		/// <param name="cmpSubject">Flag indicating whether to match subject</param>
		/// <param name="subject">Subject to search</param>
		/// <param name="subjectCase">Flag indicating whether to search case sensitive</param>
		/// <param name="cmpAuthor">Flag indicating whether to match author</param>
		/// <param name="author">Author to search</param>
		/// <param name="authorCase">Flag indicating whether to search case sensitive</param>
		/// <param name="cmpKeywords">Flag indicating wehther to match keywords</param>
		/// <param name="keywords">Keywords to search</param>
		/// <param name="keywordCmpType">Flag indicating how to comapare keywords</param>
		/// <param name="cmpComment">Flag indicating whether to match comment</param>
		/// <param name="comment">Comment to search</param>
		/// <param name="commentCase">Flag indicating whether to search case sensitive</param>
		public void SetNotesCriteria(bool cmpTitle, string title, bool titleCase, 
			bool cmpSubject, string subject, bool subjectCase, 
			bool cmpAuthor, string author, bool authorCase, 
			bool cmpKeywords, string keywords, KeywordComparationType keywordCmpType, 
			bool cmpComment, string comment, bool commentCase
			)
		{
			criteriaNotes=true;
			this.cmpTitle=cmpTitle;
			this.title=title;
			this.titleCase=titleCase;
			this.cmpSubject=cmpSubject;
			this.subject=subject;
			this.subjectCase=subjectCase;
			this.cmpAuthor=cmpAuthor;
			this.author=author;
			this.authorCase=authorCase;
			this.cmpKeywords=cmpKeywords;
			// Keywords are split, trimmed, lower-cased and sorted so they can be binary searched
			// against the file's keywords, which go through the same parsing. A null keywords
			// string throws inside ParseKeywords.
			this.keywords=ParseKeywords(keywords);
			this.keywordCmpType=keywordCmpType;
			this.cmpComment=cmpComment;
			this.comment=comment;
			this.commentCase=commentCase;
		}

		/// <summary>
		/// Sets the criteria needed to match metadata
		/// </summary>
		/// <param name="cmpLensAperture">Flag indicating whether to match Lens Aperture</param>
		/// <param name="lensAperture">Lens Aperture index in the permitted values</param>
		/// <param name="lensApertureType">Type of comparation with the Lens Aperture</param>
		/// <param name="cmpExposureTime">Flag indicating whether to match Exposure Time</param>
		/// <param name="exposureTime">Exposure Time index in the premitted values</param>
		/// <param name="exposureTimeType">Type of comparation with the Exposure Time</param>
		/// <param name="cmpISO">Flag indicating whether to match ISO</param>
		/// <param name="iso">ISO index in the permitted values</param>
		/// <param name="isoType">Type of comparation with the ISO</param>
		/// <param name="cmpExposureBias">Flag indicating whether to match Exposure Bias</param>
		/// <param name="exposureBias">Buss index in the premitted values</param>
		/// <param name="exposureBiasType">Type of comparation with the Exposure Bias</param>
		/// <param name="cmpFlash">Flag indicating whether to match Flash</param>
		/// <param name="flash">Flash value</param>
		/// <param name="cmpFocalLength">Flag indicating whether to match Focal Length</param>
		/// <param name="focalLength">Focal Length index in the premitted values</param>
		/// <param name="focalLengthType">Tyupe of comparation with the Focal Length</param>
		public void SetMetadataCriteria(
			bool cmpLensAperture, int lensAperture, NumberComparationType lensApertureType,
			bool cmpExposureTime, int exposureTime, NumberComparationType exposureTimeType,
			bool cmpISO, int iso, NumberComparationType isoType,
			bool cmpExposureBias, int exposureBias, NumberComparationType exposureBiasType,
			bool cmpFlash, FlashValue flash,
			bool cmpFocalLength, double focalLength, NumberComparationType focalLengthType
			)
		{
			criteriaMetadata=true;
			this.cmpLensAperture=cmpLensAperture;
			this.lensAperture=lensAperture;
			this.lensApertureType=lensApertureType;
			this.cmpExposureTime=cmpExposureTime;
			this.exposureTime=exposureTime;
			this.exposureTimeType=exposureTimeType;
			this.cmpISO=cmpISO;
			this.iso=iso;
			this.isoType=isoType;
			this.cmpExposureBias=cmpExposureBias;
			this.exposureBias=exposureBias;
			this.exposureBiasType=exposureBiasType;
			this.cmpFlash=cmpFlash;
			this.flash=flash;
			this.cmpFocalLength=cmpFocalLength;
			this.focalLength=focalLength;
			this.focalLengthType=focalLengthType;
		}

		#endregion Public Methods

		#region ISearchFilter Members
		
		/// <summary> Begin to thumbnail from group </summary>
		public string Path
		{
			get{return path;}
		}
		
		/// <summary> Allow look in subdirectories </summary>
		public bool AllowSubdirectories
		{
			get{return allowSubdirectories;}
		}

		/// <summary> Search criteria for Lens Aperture values </summary>
		public double[] LensApertureValues
		{
			get{return lensApertureValues;}
		}

		/// <summary> Search criteria for Exposure Time names </summary>
		public string[] ExposureTimeNames
		{
			get{return exposureTimeNames;}
		}

		/// <summary> Search criteria for ISO values </summary>
		public double[] ISOValues
		{
			get{return isoValues;}
		}

		/// <summary> Search criteria for Exposure Bias names </summary>
		public string[] ExposureBiasNames
		{
			get{return exposureBiasNames;}
		}

		/// <summary> Information needed to load a thumbnail </summary>
		public Controls.ThumbnailCollection thumbnails = new ImagingShop.Controls.ThumbnailCollection();
		
		/// <summary>
		/// Decide whether the criteria are matched with the file properties
		/// </summary>
		/// <param name="metadata">File metadata</param>
		/// <param name="fileInfo">File properties</param>
		/// <returns>True, if the criteria are matched</returns>
		public bool Corresponds(MetadataCollection metadata, FileInfo fileInfo)
		{
			//Files criteria
			if (criteriaFiles)
			{
				if (!filename.Equals(string.Empty))
				{
					if (filenameCase)
					{
						// The filename check is a substring test, so "cat" matches "concatenate".
						// The FILE_NAME tag is assumed to be present and to hold a string.
						int index = ((string)metadata.GetTag(AppInfo.TagKey.FileName).Data).IndexOf(filename);
						if (index.Equals(-1))
						{
							return false;
						}
					}
					else
					{
						int index = ((string)metadata.GetTag(AppInfo.TagKey.FileName).Data).ToLower().IndexOf(filename);
						if (index.Equals(-1))
						{
							return false;
						}
					}
				}

				if (!extension.Equals(string.Empty))
				{
					if (extensionCase)
					{
						int index = ((string)metadata.GetTag(AppInfo.TagKey.FileExtension).Data).IndexOf(extension);
						if (index.Equals(-1))
						{
							return false;
						}
					}
					else
					{
						int index = ((string)metadata.GetTag(AppInfo.TagKey.FileExtension).Data).ToLower().IndexOf(extension);
						if (index.Equals(-1))
						{
							return false;
						}
					}
				}

				if (formats!=null)
				{
					// Formats are checked on the file's actual content through SafeLoader, not on
					// its extension.
					AppInfo.SupportedImageFormat fileFormat = ViewerControls.SafeLoader.GetImageFormat(fileInfo.FullName);
					int index = Array.BinarySearch(formats, fileFormat);
					// BinarySearch returns a negative complement when the item is missing. The
					// upper bound check is extra, because a found index is always within the
					// array.
					if (index<0 || index>=formats.Length)
					{
						return false;
					}
				}
			}
			
			//File Properties criteria
			if (criteriaFileProperties)
			{
				if (fileDate)
				{
					DateTime fileDate = lastWriteDate?fileInfo.LastWriteTime:fileInfo.CreationTime;
					// Both ends of the range are inclusive. The comparison uses the full time of
					// day, so a dateTo at midnight leaves out files written later that same day.
					if (fileDate<dateFrom || fileDate>dateTo)
					{
						return false;
					}
				}
				if (fileSize)
				{
					long fileLength = fileInfo.Length;
					if (fileLength<sizeFrom || fileLength>sizeTo)
					{
						return false;
					}
				}
			}
			
			//Notes criteria
			if (criteriaNotes)
			{
				if (cmpTitle)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.XPTitle) ||	
						 !CompareStrings((string)metadata.GetTag(AppInfo.TagKey.XPTitle).Data, title, titleCase) )
					{
						return false;
					}
				}
				if (cmpSubject)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.XPSubject) ||	
						 !CompareStrings((string)metadata.GetTag(AppInfo.TagKey.XPSubject).Data, subject, subjectCase) )
					{
						return false;
					}
				}
				if (cmpAuthor)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.XPAuthor) ||	
						 !CompareStrings((string)metadata.GetTag(AppInfo.TagKey.XPAuthor).Data, author, authorCase) )
					{
						return false;
					}
				}
				if (cmpKeywords)
				{
					// When the file has no KEYWORDS tag, only the NO mode matches. When the tag is
					// present but empty, ParseKeywords returns an empty array, so AND and OR fail
					// and NOT passes.
					if (metadata.ContainsTag(AppInfo.TagKey.XPKeywords))
					{
						string[] fileKeywords = ParseKeywords((string)metadata.GetTag(AppInfo.TagKey.XPKeywords).Data);
						switch (keywordCmpType)
						{
							// AND requires every query keyword to be in the file. An empty query
							// list passes.
							case KeywordComparationType.AND:
								foreach (string kw in keywords)
								{
									int index = Array.BinarySearch(fileKeywords, kw);
									if (index<0 || index>=fileKeywords.Length)
									{
										return false;
									}
								}
								break;
							// OR requires at least one query keyword to be in the file, so an
							// empty query list never matches.
							case KeywordComparationType.OR:
								bool ok = false;
								foreach (string kw in keywords)
								{
									int index = Array.BinarySearch(fileKeywords, kw);
									if (index>=0 && index<fileKeywords.Length)
									{
										ok = true;
										break;
									}
								}
								if (!ok)
								{
									return false;
								}
								break;
							// NOT rejects a file that holds any of the query keywords.
							case KeywordComparationType.NOT:
								foreach (string kw in keywords)
								{
									int index = Array.BinarySearch(fileKeywords, kw);
									if (index>=0 && index<fileKeywords.Length)
									{
										return false;
									}
								}
								break;
							case KeywordComparationType.NO:
								// NO matches only files that have no keywords at all, whatever the
								// query list holds.
								if (fileKeywords!=null && fileKeywords.Length!=0)
								{
									return false;
								}
								break;
						}
					}
					else
					{
						// A file with no keywords tag counts as having no keywords.
						if (!keywordCmpType.Equals(KeywordComparationType.NO))
						{
							return false;
						}
					}
				}
				if (cmpComment)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.XPComment) ||	
						 !CompareStrings((string)metadata.GetTag(AppInfo.TagKey.XPComment).Data, comment, commentCase) )
					{
						return false;
					}
				}
			}

			//Metadata criteria
			if (criteriaMetadata)
			{
				if (cmpLensAperture)
				{
					// File values and table values are compared as plain doubles. With Equal, only
					// an exact binary match passes.
					if ( !metadata.ContainsTag(AppInfo.TagKey.MaxApertureValue) ||	
						 !CompareNumbers((double)metadata.GetTag(AppInfo.TagKey.MaxApertureValue).Data, lensApertureValues[lensAperture], lensApertureType) )
					{
						return false;
					}
				}
				if (cmpExposureTime)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.ExposureTime) ||	
						 !CompareNumbers((double)metadata.GetTag(AppInfo.TagKey.ExposureTime).Data, exposureTimeValues[exposureTime], exposureTimeType) )
					{
						return false;
					}
				}
				if (cmpISO)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.ISOSpeedRatings) ||	
						!CompareNumbers(System.Convert.ToDouble(metadata.GetTag(AppInfo.TagKey.ISOSpeedRatings).Data), isoValues[iso], isoType) )
					{
						return false;
					}
				}
				if (cmpExposureBias)
				{
					if ( !metadata.ContainsTag(AppInfo.TagKey.ExposureBiasValue) ||	
						 !CompareNumbers((double)metadata.GetTag(AppInfo.TagKey.ExposureBiasValue).Data, exposureBiasValues[exposureBias], exposureBiasType) )
					{
						return false;
					}
				}
				if (cmpFlash)
				{
					// The flash value must be exactly equal to the enum's integer value. No bits
					// are masked out.
					if ( !metadata.ContainsTag(AppInfo.TagKey.Flash) ||	
						 !( ((int)flash).Equals(System.Convert.ToInt32(metadata.GetTag(AppInfo.TagKey.Flash).Data)) ) )
					{
						return false;
					}
				}
				if (cmpFocalLength)
				{
					// The focal length is the value typed by the user, not an index.
					if ( !metadata.ContainsTag(AppInfo.TagKey.FocalLength) ||
						 !CompareNumbers((double)metadata.GetTag(AppInfo.TagKey.FocalLength).Data, focalLength, focalLengthType) )
					{
						return false;
					}
				}
			}

			// A criteria group that was never set is skipped, so with no criteria every file
			// matches.
			return true;
		}

		#endregion ISearchFilter Members

		#region Private Methods
		
		private string[] ParseKeywords(string strKeywords)
		{
			// Blank or whitespace-only input gives an empty array, not a single empty keyword.
			// Splitting "a,,b" still produces an empty entry between the two commas.
			if (strKeywords.Trim().Length==0)
			{
				return new string[0];
			}
			string[] words = strKeywords.Split(new Char[] {',', ';'});
			for (int i=0; i<words.Length; i++)
			{
				words[i]=words[i].Trim().ToLower();
			}
			// The sort uses the current culture's string ordering. Both the query keywords and the
			// file keywords are sorted this way, which the binary searches in Corresponds depend
			// on.
			Array.Sort(words);
			return words;
		}

		private bool CompareStrings(string strMeta, string strQuery, bool caseSensitive)
		{
			if (caseSensitive)
			{
				return (strMeta.IndexOf(strQuery)>=0);
			}
			else
			{
				// Without case sensitivity both sides are lower-cased here. An empty query matches
				// any value.
				return (strMeta.ToLower().IndexOf(strQuery.ToLower())>=0);
			}
		}

		private bool CompareNumbers(double numMeta, double numQuery, NumberComparationType cmpType)
		{
			switch (cmpType)
			{
				case NumberComparationType.Less:
					return (numMeta<numQuery);
				case NumberComparationType.LessOrEqual:
					return (numMeta<=numQuery);
				case NumberComparationType.Equal:
					return (numMeta==numQuery);
				case NumberComparationType.MoreOrEqual:
					return (numMeta>=numQuery);
				case NumberComparationType.More:
					return (numMeta>numQuery);
				default:
					// Any comparison type not listed above is treated as not-equal.
					return (numMeta!=numQuery);
			}
		}
		
		#endregion Private Methods
		
		#region Private Fields
		
		/// <summary> Starting path </summary>
		private string path=string.Empty;
		
		/// <summary> Flag indicating whether search in subdirectories </summary>
		private bool allowSubdirectories;

		/// <summary> Flag needed to perform search based on the filename and extension </summary>
		private bool criteriaFiles;
		public string filename=string.Empty;
		public bool filenameCase;
		public string extension=string.Empty;
		public bool extensionCase;
		public AppInfo.SupportedImageFormat[] formats;
		
		/// <summary> Flag needed to perform search based on the file properties</summary>
		private bool criteriaFileProperties;
		public bool fileDate;
		public bool lastWriteDate;
		public DateTime dateFrom;
		public DateTime dateTo;
		public bool fileSize;
		public long sizeFrom;
		public long sizeTo;

		/// <summary> Flag needed to perform search based on the notes </summary>
		private bool criteriaNotes;
		public bool cmpTitle;
		public string title;
		public bool titleCase;
		public bool cmpSubject;
		public string subject;
		public bool subjectCase;
		public bool cmpAuthor;
		public string author;
		public bool authorCase;
		public bool cmpKeywords;
		public string[] keywords;
		public KeywordComparationType keywordCmpType;
		public bool cmpComment;
		public string comment;
		public bool commentCase;
		
		/// <summary> Flag needed to perform search based on the metadata </summary>
		private bool criteriaMetadata;
		public bool cmpLensAperture;
		public int lensAperture;
		private double[] lensApertureValues;
		public NumberComparationType lensApertureType;
		public bool cmpExposureTime;
		public int exposureTime;
		private double[] exposureTimeValues;
		private string[] exposureTimeNames;
		public NumberComparationType exposureTimeType;
		public bool cmpISO;
		public int iso;
		private double[] isoValues;
		public NumberComparationType isoType;
		public bool cmpExposureBias;
		public int exposureBias;
		private double[] exposureBiasValues;
		private string[] exposureBiasNames;
		public NumberComparationType exposureBiasType;
		public bool cmpFlash;
		public FlashValue flash;
		public bool cmpFocalLength;
		public double focalLength;
		public NumberComparationType focalLengthType;

		#endregion Private Fields
	}
}
