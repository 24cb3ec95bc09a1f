/*
 * Builds a fixed table of the tags the program supports, mapping the int value of each TagKey to a
 * display name and a photo-database column type. The constructor registers every tag through Add,
 * which fills a Hashtable for lookup and an ArrayList that keeps the registration order, since the
 * Hashtable keeps none. Callers read the ordered keys through SupportedTags, test a key with
 * ContainsKey and fetch its item with the indexer. Nothing is added, removed or replaced once the
 * constructor returns, and keys are stored as int, so every lookup must pass the int value of a
 * TagKey.
 */
using System;
using System.Collections;

using AppInfo;

namespace ImagingShop.Services
{
	/// <summary>
	/// One tag the program knows: the display name (translated in the "Exif" group) and the
	/// column type it has in the photo database.
	/// </summary>
	public sealed class MetadataTranslationItem
	{
		#region internal state
		/// <summary>
		/// Display names need not be unique: ImageWidth and RelatedImageWidth both carry "Image
		/// Width", so only the key tells two tags apart.
		/// </summary>
		private string name;
		/// <summary>
		/// Set once in the constructor and exposed read-only, so an item cannot change after it is
		/// registered.
		/// </summary>
		private TagDBType dbType;
		#endregion

		#region properties
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public TagDBType DBType
		{
			get
			{
				return this.dbType;
			}
		}
		#endregion

		#region implementation
		/// <summary>
		/// Takes the values as given, with no check; the table's own constructor is where the names
		/// and types are chosen.
		/// </summary>
		public MetadataTranslationItem(string name, TagDBType dbType)
		{
			this.name = name;
			this.dbType = dbType;
		}
		#endregion
	}

	/// <summary>
	/// The tags the program reads from images and keeps in the photo database, keyed by the
	/// TagKey value. Only these tags become metadata tags and database columns.
	/// </summary>
	public sealed class MetadataTranslationTable
	{
		#region internal state
		/// <summary>
		/// Maps the boxed int key to its MetadataTranslationItem; a boxed TagKey would not match a
		/// boxed int here, which is why Add casts before storing.
		/// </summary>
		private Hashtable items = new Hashtable();
		/// <summary>
		/// Same keys as items, in the order Add was called, because enumerating the Hashtable gives
		/// no defined order.
		/// </summary>
		private ArrayList keys = new ArrayList();
		#endregion

		#region properties
		/// <summary>
		/// The keys of all supported tags, in the order they were added.
		/// </summary>
		public int[] SupportedTags
		{
			get
			{
				// ArrayList.ToArray builds a new array on each call, so a caller may change the
				// result without touching the table.
				return (int[])this.keys.ToArray(typeof(int));
			}
		}

		/// <summary>
		/// The item of a key, or null for a key that is not supported.
		/// </summary>
		public object this[int key]
		{
			get
			{
				// Hashtable gives null for a missing key, so an unsupported key yields null rather
				// than an exception; callers cast the result to MetadataTranslationItem.
				return this.items[key];
			}
		}
		#endregion

		#region implementation
		/// <summary>
		/// The order of these calls is the order of SupportedTags; registering the same TagKey
		/// twice makes Hashtable.Add throw, so the constructor itself would fail.
		/// </summary>
		public MetadataTranslationTable()
		{
			// With this first call, SupportedTags[0] is (int)TagKey.ImageWidth and
			// SupportedTags[1] is (int)TagKey.ImageHeight.
			Add(TagKey.ImageWidth, "Image Width", TagDBType.INTEGER);
			Add(TagKey.ImageHeight, "Image Height", TagDBType.INTEGER);
			Add(TagKey.DocumentName, "Document Name", TagDBType.TEXT);
			Add(TagKey.ImageDescription, "Image Description", TagDBType.TEXT);
			Add(TagKey.Make, "Manufacturer", TagDBType.TEXT);
			Add(TagKey.Model, "Model Name", TagDBType.TEXT);
			Add(TagKey.Orientation, "Orientation", TagDBType.INTEGER);
			Add(TagKey.XResolution, "Horizontal Resolution", TagDBType.REAL);
			Add(TagKey.YResolution, "Vertical Resolution", TagDBType.REAL);
			Add(TagKey.ResolutionUnit, "Resolution Unit", TagDBType.INTEGER);
			Add(TagKey.Software, "Software", TagDBType.TEXT);
			// All date/time tags here are INTEGER columns, not TEXT, while the SubSecTime tags
			// that hold their fractions are TEXT.
			Add(TagKey.DateTime, "Date/Time (creation)", TagDBType.INTEGER);
			Add(TagKey.Artist, "Artist", TagDBType.TEXT);
			Add(TagKey.WhitePoint, "White Point", TagDBType.REAL);
			Add(TagKey.PrimaryChromacities, "Primary Chromacities", TagDBType.REAL);
			Add(TagKey.ReferenceBlackWhite, "Reference Black and White Points", TagDBType.REAL);
			// Binary data goes to a BLOB column, as do GPSVersionID and GPSAltitudeRef further
			// down.
			Add(TagKey.ThumbnailData, "Thumbnail", TagDBType.BLOB);
			Add(TagKey.BatteryLevel, "Battery Level", TagDBType.REAL);
			Add(TagKey.Copyright, "Copyright", TagDBType.TEXT);
			Add(TagKey.ExposureTime, "Exposure Time", TagDBType.REAL);
			Add(TagKey.FNumber, "F Number", TagDBType.REAL);
			Add(TagKey.ExposureProgram, "Exposure Program", TagDBType.INTEGER);
			Add(TagKey.SpectralSensitivity, "Spectral Sensitivity", TagDBType.TEXT);
			Add(TagKey.ISOSpeedRatings, "ISO Speed and ISO Latitude", TagDBType.INTEGER);
			Add(TagKey.DateTimeOriginal, "Date/Time (original)", TagDBType.INTEGER);
			Add(TagKey.DateTimeDigitized, "Date/Time (digitized)", TagDBType.INTEGER);
			Add(TagKey.ShutterSpeedValue, "Shutter Speed", TagDBType.REAL);
			Add(TagKey.ApertureValue, "Lens Aperture", TagDBType.REAL);
			Add(TagKey.BrightnessValue, "Brightness", TagDBType.REAL);
			Add(TagKey.ExposureBiasValue, "Exposure Bias", TagDBType.REAL);
			Add(TagKey.MaxApertureValue, "Maximum Aperture", TagDBType.REAL);
			Add(TagKey.SubjectDistance, "Subject Distance", TagDBType.REAL);
			Add(TagKey.MeteringMode, "Metering Mode", TagDBType.INTEGER);
			Add(TagKey.LightSource, "Light Source", TagDBType.INTEGER);
			Add(TagKey.Flash, "Flash", TagDBType.INTEGER);
			Add(TagKey.FocalLength, "Focal Length", TagDBType.REAL);
			Add(TagKey.SubjectArea, "Subject Area", TagDBType.INTEGER);
			Add(TagKey.UserComment, "User Comment", TagDBType.TEXT);
			Add(TagKey.SubSecTime, "Fraction of Seconds of Date/Time", TagDBType.TEXT);
			Add(TagKey.SubSecTimeOriginal, "Fraction of Seconds of Date/Time (original)", TagDBType.TEXT);
			Add(TagKey.SubSecTimeDigitized, "Fraction of Seconds of Date/Time (digitized)", TagDBType.TEXT);
			Add(TagKey.RelatedSoundFile, "Related Sound File", TagDBType.TEXT);
			Add(TagKey.FlashEnergy, "Strobe Energy", TagDBType.REAL);
			Add(TagKey.FocalPlaneXResolution, "Focal Plane Horizontal Resolution", TagDBType.REAL);
			Add(TagKey.FocalPlaneYResolution, "Focal Plane Vertical Resolution", TagDBType.REAL);
			Add(TagKey.FocalPlaceResolutionUnit, "Focal Plane Resolution Unit", TagDBType.INTEGER);
			Add(TagKey.SubjectLocation, "Subject Location", TagDBType.INTEGER);
			Add(TagKey.ExposureIndex, "Exposure Index", TagDBType.REAL);
			Add(TagKey.SensingMethod, "Sensor Type", TagDBType.INTEGER);
			Add(TagKey.ExposureMode, "Exposure Mode", TagDBType.INTEGER);
			Add(TagKey.WhiteBalance, "White Balance", TagDBType.INTEGER);
			Add(TagKey.DigitalZoomRatio, "Digital Zoom", TagDBType.REAL);
			Add(TagKey.FocalLengthIn35mmFilm, "Focal Length (35mm film)", TagDBType.INTEGER);
			Add(TagKey.SceneCaptureType, "Scene Type", TagDBType.INTEGER);
			Add(TagKey.GainControl, "Overall Image Gain Adjustment", TagDBType.INTEGER);
			Add(TagKey.Contrast, "Direction of Contrast Processing", TagDBType.INTEGER);
			Add(TagKey.Saturation, "Direction of Saturation Processing", TagDBType.INTEGER);
			Add(TagKey.Sharpness, "Direction of Sharpness Processing", TagDBType.INTEGER);
			Add(TagKey.SubjectDistanceRange, "Distance to the Subject", TagDBType.INTEGER);
			Add(TagKey.ImageUniqueID, "Unique ID", TagDBType.TEXT);
			Add(TagKey.RelatedImageFormat, "File Format", TagDBType.TEXT);
			Add(TagKey.RelatedImageWidth, "Image Width", TagDBType.INTEGER);
			Add(TagKey.RelatedImageLength, "Image Height", TagDBType.INTEGER);
			Add(TagKey.GPSVersionID, "Version ID", TagDBType.BLOB);
			Add(TagKey.GPSLatitudeRef, "Reference Latitude", TagDBType.TEXT);
			Add(TagKey.GPSLatitude, "Latitude", TagDBType.REAL);
			Add(TagKey.GPSLongitudeRef, "Reference Longitude", TagDBType.TEXT);
			Add(TagKey.GPSLongitude, "Longitude", TagDBType.REAL);
			// Unlike the other GPS reference tags, which are TEXT, this one is registered as a
			// BLOB column.
			Add(TagKey.GPSAltitudeRef, "Reference Altitude", TagDBType.BLOB);
			Add(TagKey.GPSAltitude, "Altitude", TagDBType.REAL);
			Add(TagKey.GPSTimeStamp, "Time Stamp", TagDBType.REAL);
			Add(TagKey.GPSSatellites, "Satellites", TagDBType.TEXT);
			Add(TagKey.GPSStatus, "Receiver Status", TagDBType.TEXT);
			Add(TagKey.GPSMeasureMode, "Measurement Mode", TagDBType.TEXT);
			Add(TagKey.GPSDOP, "DOP (data degree of precision)", TagDBType.REAL);
			Add(TagKey.GPSSpeedRef, "Reference Receiver Speed", TagDBType.TEXT);
			Add(TagKey.GPSSpeed, "Receiver Speed", TagDBType.REAL);
			Add(TagKey.GPSTrackRef, "Reference Receiver Direction", TagDBType.TEXT);
			Add(TagKey.GPSTrack, "Receiver Direction", TagDBType.REAL);
			Add(TagKey.GPSImgDirectionRef, "Reference Image Direction", TagDBType.TEXT);
			Add(TagKey.GPSImgDirection, "Image Direction", TagDBType.REAL);
			Add(TagKey.GPSMapDatum, "Survey Data", TagDBType.TEXT);
			Add(TagKey.GPSDestLatitudeRef, "Reference Destination Point Latitude", TagDBType.TEXT);
			Add(TagKey.GPSDestLatitude, "Destination Point Latitude", TagDBType.REAL);
			Add(TagKey.GPSDestLongitudeRef, "Reference Destination Point Longitude", TagDBType.TEXT);
			Add(TagKey.GPSDestLongitude, "Destination Point Longitude", TagDBType.REAL);
			Add(TagKey.GPSDestBearingRef, "Reference Bearing to Destination Point", TagDBType.TEXT);
			Add(TagKey.GPSDestBearing, "Bearing to Destination Point", TagDBType.REAL);
			Add(TagKey.GPSDestDistanceRef, "Reference Distance to Destination Point", TagDBType.TEXT);
			Add(TagKey.GPSDestDistance, "Distance to Destination Point", TagDBType.REAL);
			Add(TagKey.GPSDateStamp, "Date Stamp", TagDBType.TEXT);
			Add(TagKey.GPSDifferential, "Differential Correction", TagDBType.INTEGER);
			Add(TagKey.XPTitle, "Title", TagDBType.TEXT);
			Add(TagKey.XPComment, "Comment", TagDBType.TEXT);
			Add(TagKey.XPAuthor, "Author", TagDBType.TEXT);
			Add(TagKey.XPKeywords, "Keywords", TagDBType.TEXT);
			Add(TagKey.XPSubject, "Subject", TagDBType.TEXT);
			// These keys go through the same Add as the image tags, so they too become metadata
			// tags and database columns.
			Add(TagKey.VolumeSerialNumber, "Volume Serial Number", TagDBType.INTEGER);
			Add(TagKey.VolumeName, "Volume Name", TagDBType.TEXT);
			Add(TagKey.DirectoryHash, "Directory Hash", TagDBType.TEXT);
			Add(TagKey.FilePath, "Path", TagDBType.TEXT);
			Add(TagKey.FileName, "Filename", TagDBType.TEXT);
			Add(TagKey.FileExtension, "Extension", TagDBType.TEXT);
			Add(TagKey.FileCreationTime, "Date/Time (file created)", TagDBType.INTEGER);
			Add(TagKey.FileWriteTime, "Date/Time (file modified)", TagDBType.INTEGER);
			Add(TagKey.FileSize, "File Size", TagDBType.INTEGER);
			Add(TagKey.ImageFormat, "Image Format", TagDBType.INTEGER);
			Add(TagKey.Raw, "Raw Image", TagDBType.TEXT);
			// Registered last, so (int)TagKey.RowSize is the final element of SupportedTags.
			Add(TagKey.RowSize, "Record Length", TagDBType.INTEGER);
		}

		public bool ContainsKey(int key)
		{
			// Expects the int value of a TagKey; this is the check to use before the indexer when
			// null must be told apart from a registered key.
			return this.items.ContainsKey(key);
		}

		/// <summary>
		/// The key is cast to int for both collections so that lookups by int, as the indexer and
		/// ContainsKey take them, find it.
		/// </summary>
		private void Add(TagKey key, string name, TagDBType dbType)
		{
			// items is written before keys, so a duplicate key throws here before keys gains a
			// second entry.
			this.items.Add((int)key, new MetadataTranslationItem(name, dbType));
			this.keys.Add((int)key);
		}
		#endregion
	}
}
