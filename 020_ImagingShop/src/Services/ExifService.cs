/*
 * Turns the Exif metadata of a picture into readable strings. ExifService takes a GDI+
 * PropertyItem array, passed in directly, read from a Bitmap, or loaded from a file by
 * GetExifProperties. BuildDB then decodes each item by its Exif data type into a Hashtable of
 * display strings keyed by tag id. Only tags registered in the Translation table are kept, and
 * some photo tags (aperture, shutter speed, f-number and others) are turned from raw rationals
 * into photographic notation. Translation holds that table of tag ids to ExifItem entries, and its
 * GetValue method turns coded values such as orientation or metering mode into text through
 * MainClass.Language. The static helpers decode little-endian integers and rationals, write a
 * two-decimal rational back into an item, and parse Exif date strings.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImagingShop.Services
{
	/// <summary>
	/// Advanced class for handling Exif information in a picture taken with a digital camera.
	/// </summary>
	public sealed class ExifService
	{
		#region Fields
		/// <summary>
		/// 0x0132 is 306, the id the Translation table registers as DateTime. Since properties is
		/// keyed by boxed int ids, properties[TAG_DATETIME] finds that entry.
		/// </summary>
		public const int TAG_DATETIME = 0x0132;

		/// <summary>
		/// These are the TIFF/Exif data type codes. Types 6, 8, 11 and 12 have no constant here, so
		/// BuildDB stores an empty string for tags of those types.
		/// </summary>
		private const short TYPE_BYTE = 1;
		private const short TYPE_ASCII = 2;
		private const short TYPE_SHORT = 3;
		private const short TYPE_LONG = 4;
		private const short TYPE_RATIONAL = 5;
		private const short TYPE_UNDEFINED = 7;
		private const short TYPE_SLONG = 9;
		private const short TYPE_SRATIONAL = 10;

		/// <summary>
		/// Set only by the two Bitmap constructors; the array and file constructors leave it null.
		/// </summary>
		private Bitmap bitmap;
		/// <summary>
		/// Built as a field initializer, so its tag table exists before any constructor body calls
		/// BuildDB. Building it calls MainClass.Language.Translate once for every registered tag.
		/// </summary>
		private Translation translation = new Translation();
		/// <summary>
		/// Keys are boxed int tag ids and values are display strings, with at most one entry per
		/// id.
		/// </summary>
		private Hashtable properties = new Hashtable();
		private string sp = string.Empty;
		private string msp = string.Empty;
		#endregion

		#region Properties
		/// <summary>
		/// Gets English to any translator object.
		/// </summary>
		public Translation Translation
		{
			get
			{
				return translation;
			}
		}

		/// <summary>
		/// Gets exif properties.
		/// </summary>
		public Hashtable Properties
		{
			// Returns the live table rather than a copy, so a caller's changes are seen by Count
			// and by every other holder of this service.
			get
			{
				return properties;
			}
		}

		/// <summary>
		/// Gets properties item count.
		/// </summary>
		internal int Count
		{
			get
			{
				return properties.Count;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Builds an exif service class.
		/// </summary>
		/// <param name="propertyItems">Runtime exif properties for the picture.</param>
		public ExifService(PropertyItem[] propertyItems)
		{
			// A null array returns early from BuildDB and leaves the table empty.
			BuildDB(propertyItems);
		}

		/// <summary>
		/// Builds an exif service class.
		/// </summary>
		/// <param name="bitmap">The picture.</param>
		/// <param name="sp">.IOP Database file name.</param>
		public ExifService(ref Bitmap bitmap, string sp)
		{
			this.bitmap = bitmap;
			this.sp = sp;
			// Reading bitmap.PropertyItems throws NullReferenceException when bitmap is null; the
			// ref parameter is only read, never reassigned.
			BuildDB(bitmap.PropertyItems);
		}

		/// <summary>
		/// Builds an exif service class.
		/// </summary>
		/// <param name="bitmap">The picture.</param>
		/// <param name="sp">.IOP Database file name.</param>
		/// <param name="msp">MicroThumb.bmp file name.</param>
		public ExifService(ref Bitmap bitmap, string sp, string msp)
		{
			this.sp = sp;
			this.msp = msp;
			this.bitmap = bitmap;
			BuildDB(bitmap.PropertyItems);
		}

		/// <summary>
		/// Builds an exif service class.
		/// </summary>
		/// <param name="file">Full pathed file name.</param>
		/// <param name="sp">.IOP Database file name.</param>		
		/// <param name="msp">MicroThumb.bmp file name.</param>
		public ExifService(string file, string sp, string msp)
		{
			this.sp = sp;
			this.msp = msp;
			// GetExifProperties returns null on any failure, so an unreadable file gives an empty
			// table instead of an exception.
			BuildDB(GetExifProperties(file));
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Retrieve exif properties for a picture (file must be in jpg format).
		/// </summary>
		/// <param name="fileName">Full pathed file name.</param>
		/// <returns></returns>
		public static PropertyItem[] GetExifProperties(string fileName)
		{
			Image image = null;
			FileStream fs = null;
			try
			{
				// FileShare.Read lets other readers keep the file open while its metadata is read.
				fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				// With validateImageData false, GDI+ need not check the whole image data up front,
				// which keeps reading metadata cheap. The Image still depends on the stream, so
				// the properties must be read while fs is open.
				image = Image.FromStream(fs, false, false);
				// The return expression is evaluated before the finally block closes the stream,
				// so PropertyItems is read while it is still open.
				return image.PropertyItems;
			}
			catch
			{
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
			// Reached only when opening, decoding or reading the properties threw, and the
			// exception itself is discarded. Any format GDI+ can open works, not only JPEG.
			return null;
		}

		/// <summary>
		/// Gets a rational object.
		/// </summary>
		/// <param name="item">Property item.</param>
		/// <param name="signed"></param>
		/// <returns></returns>
		public static Rational GetRational(PropertyItem item, bool signed)
		{
			// The item type must match the signedness asked for: type 10 when signed, type 5 when
			// unsigned. Any mismatch returns null, and BuildDB skips such an item.
			if ((signed == true && item.Type != TYPE_SRATIONAL) || (signed == false && item.Type != TYPE_RATIONAL))
			{
				return null;
			}

			// The first 4 bytes are the numerator and the next 4 the denominator, each little-endian.
			// This reads the first rational only, so a tag of several (GPS latitude: degrees,
			// minutes, seconds) gives its first.
			byte[] a = new byte[4];
			byte[] b = new byte[4];
			// Value must hold at least 8 bytes, or Array.Copy throws ArgumentException, which is
			// not caught here. For example, bytes 0A 00 00 00 02 00 00 00 give numerator 10 and
			// denominator 2.
			Array.Copy(item.Value, 0, a, 0, 4);
			Array.Copy(item.Value, 4, b, 0, 4);
			Rational val = null;

			// Signed reads keep the two's-complement sign, so FF FF FF FF gives -1. Unsigned reads
			// keep values above Int32.MaxValue positive.
			if (signed == true)
			{
				int num = ConvertToInt32(a);
				int denum = ConvertToInt32(b);
				val = new Rational(num, denum);
			}
			else
			{
				uint num = ConvertToUInt32(a);
				uint denum = ConvertToUInt32(b);
				val = new Rational(num, denum);
			}
			return val;
		}

		/// <summary>
		/// Sets an exif rational value.
		/// </summary>
		/// <param name="val">Value.</param>
		/// <param name="item">The property item to fill.</param>
		public static void SetRational(float val, PropertyItem item)
		{
			// The magnitude is truncated to two decimals and the sign is dropped: 2.456f gives
			// 245/100 and -1.5f gives 150/100. A value whose hundredfold exceeds Int32.MaxValue
			// does not fit the int cast.
			Rational rat = new Rational((int)Math.Floor(Math.Abs(val) * 100), 100);
			item.Type = TYPE_RATIONAL;
			// Length 8 with type 5 describes exactly one unsigned rational made of two 4-byte
			// parts.
			item.Len = 8;
			item.Value = rat.ToByteArray();
		}

		/// <summary>
		/// Converts an exif date time item to .net date time.
		/// </summary>
		/// <param name="pi">Property item.</param>
		/// <param name="dateTime">Converted date time.</param>
		/// <returns>True if succeed or False.</returns>
		public static bool ParseDateTime(PropertyItem pi, ref DateTime dateTime)
		{
			int yr, mth, d, hr, min, sec;

			try
			{
				string data = "";
				// Each byte becomes one char, so ASCII text passes through unchanged and any NUL
				// bytes in Value stay in the string.
				for (int i = 0; i < pi.Value.Length; i++)
				{
					data += (char)pi.Value[i];
				}

				// Exif stores dates as "YYYY:MM:DD HH:MM:SS"; the space separates date from time
				// and colons separate the fields. For example, "2004:06:15 13:45:10" gives 2004,
				// 6, 15, 13, 45 and 10.
				string[] DateTimes = data.Split(' ');
				string[] date = DateTimes[0].Split(':');
				string[] time = null;
				// A value without a space carries only a date, and the time then stays 00:00:00.
				if (DateTimes.Length > 1)
				{
					time = DateTimes[1].Split(':');
				}

				yr = Int32.Parse(date[0]);
				mth = Int32.Parse(date[1]);
				d = Int32.Parse(date[2]);
				hr = 0;
				min = 0;
				sec = 0;
				if (time != null)
				{
					hr = Int32.Parse(time[0]);
					min = Int32.Parse(time[1]);
					sec = Int32.Parse(time[2]);
				}
				// A zero year, month or day, as in an all-zero "0000:00:00 00:00:00" stamp,
				// returns false and leaves dateTime as it was passed in.
				if (yr != 0 && mth != 0 && d != 0)
				{
					dateTime = new DateTime(yr, mth, d, hr, min, sec);
				}
				else
				{
					return false;
				}
			}
			catch
			{
				// Missing fields, non-numeric text and out-of-range values such as month 13 throw
				// inside the try and end here with false. dateTime is left unchanged in that case.
				return false;
			}
			return true;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Builds a database with the exif items.
		/// </summary>
		/// <param name="items">Exif property items.</param>
		private void BuildDB(PropertyItem[] items)
		{
			// A null array returns before Clear, so the table keeps whatever it held before.
			if (items == null)
			{
				return;
			}

			properties.Clear();
			Encoding encoding = Encoding.ASCII;
			foreach (PropertyItem item in items)
			{
				string strVal = "";
				// Tags without an entry in the Translation table are dropped. Lookup compares
				// boxed ints, so the int item.Id matches the int literals registered there.
				if (translation.ExifItems[item.Id] != null)
				{
					if (item.Type == TYPE_BYTE)
					{
						// Only the first byte is shown, so a multi-byte BYTE tag such as
						// GPSVersionID shows only its first element. An empty Value throws
						// IndexOutOfRangeException, which is not caught here.
						strVal = item.Value[0].ToString();
					}
					else if (item.Type == TYPE_ASCII)
					{
						// NUL terminators and padding are removed. Encoding.ASCII turns any byte
						// above 127 into '?'.
						strVal = encoding.GetString(item.Value).Replace("\0", "");
					}
					else if (item.Type == TYPE_SHORT)
					{
						// ConvertToUInt16 needs exactly 2 bytes and returns 0 otherwise, so a tag
						// holding several shorts shows "0".
						strVal = Convert.ToString(ConvertToUInt16(item.Value));
					}
					else if (item.Type == TYPE_LONG)
					{
						// ConvertToUInt32 needs exactly 4 bytes, so a tag with several LONG values
						// shows "0".
						strVal = Convert.ToString(ConvertToUInt32(item.Value));
					}
					else if (item.Type == TYPE_RATIONAL)
					{
						Rational val = GetRational(item, false);
						if (val == null)
						{
							continue;
						}
						switch (item.Id)
						{
							// ApertureValue is an APEX value Av, and the f-number is sqrt(2)^Av.
							// Av 4 gives "F/4", and Av 5 gives "F/5.66" after rounding to two
							// places.
							case 37378: // ApertureValue
								strVal = "F/" + Math.Round(Math.Pow(Math.Sqrt(2), val.ToDouble()), 2).ToString();
								break;
							case 37386: // FocalLength
								// Shown as a plain decimal. double.ToString follows the current
								// culture, so the decimal separator may be a comma.
								double val2 = val.ToDouble();
								strVal = val2.ToString();
								break;
							case 33434: // ExposureTime
								// An exposure of 1/250 is shown as "0.004", not as a fraction.
								double val1 = val.ToDouble();
								strVal = val1.ToString();
								break;
							case 33437: // FNumber
								// An FNumber stored as 28/10 is shown as "F/2.8".
								strVal = "F/" + val.ToDouble().ToString();
								break;
							default:
								// Other unsigned rationals, such as MaxApertureValue, the
								// resolutions or the GPS coordinates, are formatted by
								// Rational.ToString with "/" passed in.
								strVal = val.ToString("/");
								break;
						}
						val = null;
					}
					else if (item.Type == TYPE_UNDEFINED)
					{
						// Undefined-type data, such as UserComment, is not decoded and is shown as
						// "-".
						strVal = "-";
					}
					else if (item.Type == TYPE_SLONG)
					{
						// Same 4-byte rule as for LONG, but the sign is kept, so FF FF FF FF shows
						// "-1".
						strVal = Convert.ToString(ConvertToInt32(item.Value));
					}
					else if (item.Type == TYPE_SRATIONAL)
					{
						Rational val = GetRational(item, true);
						if (val == null)
						{
							continue;
						}
						switch (item.Id)
						{
							case 37377: // ShutterSpeedValue
								// ShutterSpeedValue is an APEX value Tv, and the exposure is
								// 1/2^Tv. Tv 8 gives "1/256", and Tv 6.5 gives "1/90.51".
								strVal = "1/" + Math.Round(Math.Pow(2, val.ToDouble()), 2).ToString();
								break;
							case 37379: // BrightnessValue
								// Rounded to four decimals; a negative brightness keeps its sign.
								strVal = Math.Round(val.ToDouble(), 4).ToString();
								break;
							default:
								strVal = val.ToString("/");
								break;
						}
					}
					// When an id repeats, the first item wins. Hashtable.Add would throw on a
					// second add of the same key.
					if (properties[item.Id] == null)
					{
						properties.Add(item.Id, strVal);
					}
				}
			}
		}

		#region Util
		/// <summary>
		/// Convert
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		private static int ConvertToInt32(byte[] a)
		{
			// Reads little-endian, with a[0] as the low byte, so {0x10, 0x27, 0, 0} gives 10000.
			// Any length other than 4 gives 0, so a single value is read but never a list.
			if (a.Length != 4)
				return 0;
			else
				return (a[3] << 24 | a[2] << 16 | a[1] << 8 | a[0]);
		}

		/// <summary>
		/// Same layout over exactly 2 bytes. The result is at most 65535, so it is never negative.
		/// </summary>
		private static int ConvertToInt16(byte[] a)
		{
			if (a.Length != 2)
				return 0;
			else
				return (a[1] << 8 | a[0]);
		}

		/// <summary>
		/// The shifts run in int, so an a[3] above 127 makes the int negative. The unchecked cast
		/// keeps the same bits, so {0, 0, 0, 0x80} gives 2147483648.
		/// </summary>
		private static uint ConvertToUInt32(byte[] a)
		{
			if (a.Length != 4)
				return 0;
			else
				return unchecked((uint)(a[3] << 24 | a[2] << 16 | a[1] << 8 | a[0]));
		}

		/// <summary>
		/// Two bytes make at most 65535, so Convert.ToUInt16 cannot overflow here.
		/// </summary>
		private static uint ConvertToUInt16(byte[] a)
		{
			if (a.Length != 2)
				return 0;
			else
				return Convert.ToUInt16((a[1] << 8 | a[0]));
		}
		#endregion
		#endregion
	}
	
	/// <summary>
	/// Provide the english to any language translator, feel free to implement any language.
	/// </summary>
	public sealed class Translation
	{
		#region Fields
		private const string GROUP_NAME = "Exif"; // In order to put the exif translation in a special table.
		/// <summary>
		/// Maps each boxed int tag id to an ExifItem. ExifService.BuildDB uses it to decide which
		/// tags it keeps.
		/// </summary>
		private Hashtable exifItems = new Hashtable();
		#endregion

		#region Properties
		/// <summary>
		/// Get exif translation items.
		/// </summary>
		public Hashtable ExifItems
		{
			// Returns the live table rather than a copy.
			get
			{
				return exifItems;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Provides english to any language translator.
		/// </summary>
		public Translation()
		{		
			// Each Add translates its display name through MainClass.Language right away, so that
			// object must be usable before any Translation, and so any ExifService, is created.
			// Hashtable.Add throws on a repeated id, so each id may be registered only once.
			Add(269, ExifScope.Image, "DocumentName", "Document Name");
			Add(270, ExifScope.Image, "ImageDescription", "Image Description");
			Add(271, ExifScope.Image, "Make", "Manufacturer");
			Add(272, ExifScope.Image, "Model", "Model Name");
			Add(274, ExifScope.Image, "Orientation", "Orientation");
			Add(282, ExifScope.Image, "XResolution", "Horizontal Resolution");
			Add(283, ExifScope.Image, "YResolution", "Vertical Resolution");
			Add(296, ExifScope.Image, "ResolutionUnit", "Resolution Unit");
			Add(305, ExifScope.Image, "Software", "Software");
			Add(306, ExifScope.Image, "DateTime", "Date/Time (creation)");
			Add(315, ExifScope.Image, "Artist", "Artist");
			Add(318, ExifScope.Image, "WhitePoint", "White Point");
			Add(319, ExifScope.Image, "PrimaryChromacities", "Primary Chromacities");
			Add(532, ExifScope.Image, "ReferenceBlackWhite", "Reference Black and White Points");
			Add(33423, ExifScope.Image, "BatteryLevel", "Battery Level");
			Add(33432, ExifScope.Image, "Copyright", "Copyright");
			Add(33434, ExifScope.Photo, "ExposureTime", "Exposure Time");
			Add(33437, ExifScope.Photo, "FNumber", "F Number");
			Add(34850, ExifScope.Photo, "ExposureProgram", "Exposure Program");
			Add(34852, ExifScope.Photo, "SpectralSensitivity", "Spectral Sensitivity");
			Add(34855, ExifScope.Photo, "ISOSpeedRatings", "ISO Speed and ISO Latitude");
			Add(36867, ExifScope.Photo, "DateTimeOriginal", "Date/Time (original)");
			Add(36868, ExifScope.Photo, "DateTimeDigitized", "Date/Time (digitized)");
			Add(37377, ExifScope.Photo, "ShutterSpeedValue", "Shutter Speed");
			Add(37378, ExifScope.Photo, "ApertureValue", "Lens Aperture");
			Add(37379, ExifScope.Photo, "BrightnessValue", "Brightness");
			Add(37380, ExifScope.Photo, "ExposureBiasValue", "Exposure Bias");
			Add(37381, ExifScope.Photo, "MaxApertureValue", "Maximum Aperture");
			Add(37382, ExifScope.Photo, "SubjectDistance", "Subject Distance");
			Add(37383, ExifScope.Photo, "MeteringMode", "Metering Mode");
			Add(37384, ExifScope.Photo, "LightSource", "Light Source");
			Add(37385, ExifScope.Photo, "Flash", "Flash");
			Add(37386, ExifScope.Photo, "FocalLength", "Focal Length");
			Add(37396, ExifScope.Photo, "SubjectArea", "Subject Area");
			Add(37510, ExifScope.Photo, "UserComment", "User Comment");
			Add(37520, ExifScope.Photo, "SubSecTime", "Fraction of Seconds of Date/Time");
			Add(37521, ExifScope.Photo, "SubSecTimeOriginal", "Fraction of Seconds of Date/Time (original)");
			Add(37522, ExifScope.Photo, "SubSecTimeDigitized", "Fraction of Seconds of Date/Time (digitized)");
			Add(40964, ExifScope.Photo, "RelatedSoundFile", "Related Sound File");
			Add(41483, ExifScope.Photo, "FlashEnergy", "Strobe Energy");
			Add(41486, ExifScope.Photo, "FocalPlaneXResolution", "Focal Plane Horizontal Resolution");
			Add(41487, ExifScope.Photo, "FocalPlaneYResolution", "Focal Plane Vertical Resolution");
			Add(41488, ExifScope.Photo, "FocalPlaceResolutionUnit", "Focal Plane Resolution Unit");
			Add(41492, ExifScope.Photo, "SubjectLocation", "Subject Location");
			Add(41493, ExifScope.Photo, "ExposureIndex", "Exposure Index");
			Add(41495, ExifScope.Photo, "SensingMethod", "Sensor Type");
			Add(41986, ExifScope.Photo, "ExposureMode", "Exposure Mode");
			Add(41987, ExifScope.Photo, "WhiteBalance", "White Balance");
			Add(41988, ExifScope.Photo, "DigitalZoomRatio", "Digital Zoom");
			Add(41989, ExifScope.Photo, "FocalLengthIn35mmFilm", "Focal Length (35mm film)");
			Add(41990, ExifScope.Photo, "SceneCaptureType", "Scene Type");
			Add(41991, ExifScope.Photo, "GainControl", "Overall Image Gain Adjustment");
			Add(41992, ExifScope.Photo, "Contrast", "Direction of Contrast Processing");
			Add(41993, ExifScope.Photo, "Saturation", "Direction of Saturation Processing");
			Add(41994, ExifScope.Photo, "Sharpness", "Direction of Sharpness Processing");
			Add(41996, ExifScope.Photo, "SubjectDistanceRange", "Distance to the Subject");
			Add(42016, ExifScope.Photo, "ImageUniqueID", "Unique ID");
			// Interoperability ids 4096 to 4098 sit apart from the image and photo ids, so they
			// share one table without collisions.
			Add(4096, ExifScope.Iop, "RelatedImageFormat", "File Format");
			Add(4097, ExifScope.Iop, "RelatedImageWidth", "Image Width");
			Add(4098, ExifScope.Iop, "RelatedImageLength", "Image Height");
			// GPS tags use the small ids 0 to 30, with 27 and 28 not registered. None of them
			// collides with the other ids in this table.
			Add(0, ExifScope.GPSInfo, "GPSVersionID", "Version ID");
			Add(1, ExifScope.GPSInfo, "GPSLatitudeRef", "Reference Latitude");
			Add(2, ExifScope.GPSInfo, "GPSLatitude", "Latitude");
			Add(3, ExifScope.GPSInfo, "GPSLongitudeRef", "Reference Longitude");
			Add(4, ExifScope.GPSInfo, "GPSLongitude", "Longitude");
			Add(5, ExifScope.GPSInfo, "GPSAltitudeRef", "Reference Altitude");
			Add(6, ExifScope.GPSInfo, "GPSAltitude", "Altitude");
			Add(7, ExifScope.GPSInfo, "GPSTimeStamp", "Time Stamp");
			Add(8, ExifScope.GPSInfo, "GPSSatellites", "Satellites");
			Add(9, ExifScope.GPSInfo, "GPSStatus", "Receiver Status");
			Add(10, ExifScope.GPSInfo, "GPSMeasureMode", "Measurement Mode");
			Add(11, ExifScope.GPSInfo, "GPSDOP", "DOP (data degree of precision)");
			Add(12, ExifScope.GPSInfo, "GPSSpeedRef", "Reference Receiver Speed");
			Add(13, ExifScope.GPSInfo, "GPSSpeed", "Receiver Speed");
			Add(14, ExifScope.GPSInfo, "GPSTrackRef", "Reference Receiver Direction");
			Add(15, ExifScope.GPSInfo, "GPSTrack", "Receiver Direction");
			Add(16, ExifScope.GPSInfo, "GPSImgDirectionRef", "Reference Image Direction");
			Add(17, ExifScope.GPSInfo, "GPSImgDirection", "Image Direction");
			Add(18, ExifScope.GPSInfo, "GPSMapDatum", "Survey Data");
			Add(19, ExifScope.GPSInfo, "GPSDestLatitudeRef", "Reference Destination Point Latitude");
			Add(20, ExifScope.GPSInfo, "GPSDestLatitude", "Destination Point Latitude");
			Add(21, ExifScope.GPSInfo, "GPSDestLongitudeRef", "Reference Destination Point Longitude");
			Add(22, ExifScope.GPSInfo, "GPSDestLongitude", "Destination Point Longitude");
			Add(23, ExifScope.GPSInfo, "GPSDestBearingRef", "Reference Bearing to Destination Point");
			Add(24, ExifScope.GPSInfo, "GPSDestBearing", "Bearing to Destination Point");
			Add(25, ExifScope.GPSInfo, "GPSDestDistanceRef", "Reference Distance to Destination Point");
			Add(26, ExifScope.GPSInfo, "GPSDestDistance", "Distance to Destination Point");
			Add(29, ExifScope.GPSInfo, "GPSDateStamp", "Date Stamp");
			Add(30, ExifScope.GPSInfo, "GPSDifferential", "Differential Correction");
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets the translation of a value
		/// </summary>
		/// <param name="name">The name of the key to be translated.</param>
		/// <param name="v">The key value.</param>
		/// <returns>The translation if found else the value.</returns>
		public string GetValue(string name, string v)
		{
			// The value which represent not mapped row (TAG)
			string reserved = "reserved"; 
			// Stays empty when no branch below matched, which makes GetValue return v unchanged.
			string translator = string.Empty;

			// Matching is on exact, case-sensitive tag names and exact value strings, so "02" does
			// not match "2".
			switch (name)
			{
				case "GPSVersionID":
					if (v == "33554432")
					{
						translator = "Version 2.0.0.0";
					}
					else
					{
						translator = reserved;
					}
					break;
				// Reference tags map single letters. Any other letter becomes "reserved", which is
				// then translated like every other mapped text.
				case "GPSLatitudeRef":
					if (v == "N")
					{
						translator = "North latitude";
					}
					else
					{
						if (v == "S")
						{
							translator = "South latitude";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSLongitudeRef":
					if (v == "E")
					{
						translator = "East longitude";
					}
					else
					{
						if (v == "W")
						{
							translator = "West longitude";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSAltitudeRef":
					if (v == "0")
					{
						translator = "Sea level";
					}
					else
					{
						translator = reserved;
					}
					break;
				case "GpsStatus":
					if (v == "A")
					{
						translator = "Measurement in progress";
					}
					else
					{
						if (v == "V")
						{
							translator = "Measurement Interoperability";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSTrackRef":
					if (v == "T")
					{
						translator = "True direction";
					}
					else
					{
						if (v == "M")
						{
							translator = "Magnetic direction";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSImgDirectionRef":
					if (v == "T")
					{
						translator = "True direction";
					}
					else
					{
						if (v == "M")
						{
							translator = "Magnetic direction";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSDestLatitudeRef":
					if (v == "N")
					{
						translator = "North latitude";
					}
					else
					{
						if (v == "S")
						{
							translator = "South latitude";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSDestLongitudeRef":
					if (v == "E")
					{
						translator = "East longitude";
					}
					else
					{
						if (v == "W")
						{
							translator = "West longitude";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSDestBearingRef":
					if (v == "T")
					{
						translator = "True direction";
					}
					else
					{
						if (v == "M")
						{
							translator = "Magnetic direction";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "GPSDestDistanceRef":
					if (v == "K")
					{
						translator = "Kilometers";
					}
					else
					{
						if (v == "M")
						{
							translator = "Miles";
						}
						else
						{
							if (v == "N")
							{
								translator = "Knots";
							}
							else
							{
								translator = reserved;
							}
						}
					}
					break;
				// Values 1 to 8 each get their standard description. Anything else, including "0",
				// becomes "reserved".
				case "Orientation":
					if (v == "1")
					{
						translator = "The 0th row is at the visual top of the image, and the 0th column is the visual left-hand side";
					}
					else
					{
						if (v == "2")
						{
							translator = "The 0th row is at the visual top of the image, and the 0th column is the visual right-hand side";
						}
						else
						{
							if (v == "3")
							{
								translator = "The 0th row is at the visual bottom of the image, and the 0th column is the visual right-hand side";
							}
							else
							{
								if (v == "4")
								{
									translator = "The 0th row is at the visual bottom of the image, and the 0th column is the visual left-hand side";
								}
								else
								{
									if (v == "5")
									{
										translator = "The 0th row is the visual left-hand side of the image, and the 0th column is the visual top";
									}
									else
									{
										if (v == "6")
										{
											translator = "The 0th row is the visual right-hand side of the image, and the 0th column is the visual top";
										}
										else
										{
											if (v == "7")
											{
												translator = "The 0th row is the visual right-hand side of the image, and the 0th column is the visual bottom";
											}
											else
											{
												if (v == "8")
												{
													translator = "The 0th row is the visual left-hand side of the image, and the 0th column is the visual bottom";
												}
												else
												{
													translator = reserved;
												}
											}
										}
									}
								}
							}
						}
					}
					break;
				case "ResolutionUnit":
					if (v == "2")
					{
						translator = "inches";
					}
					else
					{
						if (v == "3")
						{
							translator = "centimeters";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				// Unlike most cases here, values outside 0 to 3 leave translator empty, so the raw
				// value comes back instead of "reserved". The resolution unit, halftone, Format,
				// PixelUnit and FocalResUnit cases behave the same way.
				case "SRGBRenderingIntent":
					if (v == "0")
					{
						translator = "perceptual";
					}
					else
					{
						if (v == "1")
						{
							translator = "relative colorimetric";
						}
						else
						{
							if (v == "2")
							{
								translator = "saturation";
							}
							else
							{
								if (v == "3")
								{
									translator = "absolute colorimetric";
								}
							}
						}
					}
					break;
				case "ResolutionXUnit":
					if (v == "1")
					{
						translator = "pixels per inch";
					}
					else
					{
						if (v == "2")
						{
							translator = "pixels per centimeter";
						}
					}
					break;
				case "ResolutionYUnit":
					if (v == "1")
					{
						translator = "pixels per inch";
					}
					else
					{
						if (v == "2")
						{
							translator = "pixels per centimeter";
						}
					}
					break;
				case "ResolutionXLengthUnit":
					if (v == "1")
					{
						translator = "inches";
					}
					else
					{
						if (v == "2")
						{
							translator = "centimeters";
						}
						else
						{
							if (v == "3")
							{
								translator = "points";
							}
							else
							{
								if (v == "4")
								{
									translator = "picas";
								}
								else
								{
									if (v == "5")
									{
										translator = "columns";
									}
								}
							}
						}
					}
					break;
				case "ResolutionYLengthUnit":
					if (v == "1")
					{
						translator = "inches";
					}
					else
					{
						if (v == "2")
						{
							translator = "centimeters";
						}
						else
						{
							if (v == "3")
							{
								translator = "points";
							}
							else
							{
								if (v == "4")
								{
									translator = "picas";
								}
								else
								{
									if (v == "5")
									{
										translator = "columns";
									}
								}
							}
						}
					}
					break;
				case "HalftoneLPIUnit":
					if (v == "1")
					{
						translator = "lines per inch";
					}
					else
					{
						if (v == "2")
						{
							translator = "lines per centimeter";
						}
					}
					break;
				// Shape 5 has no branch, so "5" comes back unchanged.
				case "HalftoneShape":
					if (v == "0")
					{
						translator = "round";
					}
					else
					{
						if (v == "1")
						{
							translator = "ellipse";
						}
						else
						{
							if (v == "2")
							{
								translator = "line";
							}
							else
							{
								if (v == "3")
								{
									translator = "square";
								}
								else
								{
									if (v == "4")
									{
										translator = "cross";
									}
									else
									{
										if (v == "6")
										{
											translator = "diamond";
										}
									}
								}
							}
						}
					}
					break;
				case "HalftoneScreen":
					if (v == "1")
					{
						translator = "use printer's default screens";
					}
					else
					{
						if (v == "2")
						{
							translator = "other";
						}
					}
					break;
				case "Format":
					if (v == "0")
					{
						translator = "raw RGB";
					}
					else
					{
						if (v == "2")
						{
							translator = "JPEG";
						}
					}
					break;
				case "PixelUnit":
					if (v == "0")
					{
						translator = "unknown";
					}
					break;
				case "ExposureProgram":
					if (v == "0")
					{
						translator = "Not defined";
					}
					else
					{
						if (v == "1")
						{
							translator = "Manual";
						}
						else
						{
							if (v == "2")
							{
								translator = "Normal program";
							}
							else
							{
								if (v == "3")
								{
									translator = "Aperture priority";
								}
								else
								{
									if (v == "4")
									{
										translator = "Shutter priority";
									}
									else
									{
										if (v == "5")
										{
											translator = "Creative program (biased toward depth of field)";
										}
										else
										{
											if (v == "6")
											{
												translator = "Action program (biased toward fast shutter speed)";
											}
											else
											{
												if (v == "7")
												{
													translator = "Portrait mode (for closeup photos with the background out of focus)";
												}
												else
												{
													if (v == "8")
													{
														translator = "Landscape mode (for landscape photos with the background in focus)";
													}
													else
													{
														// Numbers 9 to 255 become "reserved". Larger or
														// negative numbers leave translator empty and return
														// v. Convert.ToInt32 throws on non-numeric or
														// too-large text, and the empty catch absorbs that,
														// so v is returned.
														int val;
														try
														{
															val = Convert.ToInt32(v);
															if (val >= 9 && val <= 255)
															{
																translator = reserved;
															}
														}
														catch
														{
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					break;
				case "MeteringMode":
					if (v == "0")
					{
						translator = "unknown";
					}
					else
					{
						if (v == "1")
						{
							translator = "Average";
						}
						else
						{
							if (v == "2")
							{
								translator = "CenterWeightedAverage";
							}
							else
							{
								if (v == "3")
								{
									translator = "Spot";
								}
								else
								{
									if (v == "4")
									{
										translator = "MultiSpot";
									}
									else
									{
										if (v == "5")
										{
											translator = "Pattern";
										}
										else
										{
											if (v == "6")
											{
												translator = "Partial";
											}
											else
											{
												// Values 7 to 254 become "reserved" and 255 becomes
												// "other". Anything else, such as "300" or "abc",
												// returns v unchanged.
												int val;
												try
												{
													val = Convert.ToInt32(v);
													if (val >= 7 && val <= 254)
													{
														translator = reserved;
													}
													else
													{
														if (val == 255)
														{
															translator = "other";
														}
													}
												}
												catch
												{
												}
											}
										}
									}
								}
							}
						}
					}
					break;
				case "LightSource":
					if (v == "0")
					{
						translator = "unknown";
					}
					else
					{
						if (v == "1")
						{
							translator = "Daylight";
						}
						else
						{
							if (v == "2")
							{
								translator = "Fluorescent";
							}
							else
							{
								if (v == "3")
								{
									translator = "Tungsten";
								}
								else
								{
									// Codes 4 to 16 have no branch and fall below the reserved
									// range checked further down, so "10", for example, comes back
									// as "10".
									if (v == "17")
									{
										translator = "Standard light A";
									}
									else
									{
										if (v == "18")
										{
											translator = "Standard light B";
										}
										else
										{
											if (v == "19")
											{
												translator = "Standard light C";
											}
											else
											{
												if (v == "20")
												{
													translator = "D55";
												}
												else
												{
													if (v == "21")
													{
														translator = "D65";
													}
													else
													{
														if (v == "22")
														{
															translator = "D75";
														}
														else
														{
															int val;
															try
															{
																val = Convert.ToInt32(v);
																if (val >= 23 && val <= 254)
																{
																	translator = reserved;
																}
																else
																{
																	if (val == 255)
																	{
																		translator = "other";
																	}
																}
															}
															catch
															{
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					break;
				case "Flash":
					// The codes 0, 1, 5 and 7 are mapped. Other codes add the mode and red-eye
					// bits, and bit 0 tells whether the flash fired; a value that is no number is
					// shown as reserved.
					if (v == "0")
					{
						translator = "Flash did not fire";
					}
					else
					{
						if (v == "1")
						{
							translator = "Flash fired";
						}
						else
						{
							if (v == "5")
							{
								translator = "Strobe light not detected";
							}
							else
							{
								if (v == "7")
								{
									translator = "Strobe light detected";
								}
								else
								{
									int code;
									// For example, "16" has bit 0 clear and shows "Flash did not
									// fire", and "25" has bit 0 set and shows "Flash fired".
									translator = !int.TryParse(v, out code) ? reserved : ((code & 1) == 1) ? "Flash fired" : "Flash did not fire";
								}
							}
						}
					}
					break;
				case "FPXVer":
					// An exact text match on "0100"; any other value becomes "reserved".
					if (v == "0100")
					{
						translator = "FlashPix format version 1.0";
					}
					else
					{
						translator = reserved;
					}
					break;
				case "ColorSpace":
					if (v == "1")
					{
						translator = "sRGB";
					}
					else
					{
						if (v == "-1")
						{
							translator = "Uncalibrated";
						}
						else
						{
							translator = reserved;
						}
					}
					break;
				case "FocalResUnit":
					if (v == "2")
					{
						translator = "inch";
					}
					else
					{
						if (v == "3")
						{
							translator = "centimeter";
						}
					}
					break;
				// Code 6, values above 8 and non-numeric text all become "reserved".
				case "SensingMethod":
					if (v == "1")
					{
						translator = "Not defined";
					}
					else
					{
						if (v == "2")
						{
							translator = "One-chip color area sensor";
						}
						else
						{
							if (v == "3")
							{
								translator = "Two-chip color area sensor";
							}
							else
							{
								if (v == "4")
								{
									translator = "Three-chip color area sensor";
								}
								else
								{
									if (v == "5")
									{
										translator = "Color sequential area sensor";
									}
									else
									{
										if (v == "7")
										{
											translator = "Trilinear sensor";
										}
										else
										{
											if (v == "8")
											{
												translator = "Color sequential linear sensor";
											}
											else
											{
												translator = reserved;
											}
										}
									}
								}
							}
						}
					}
					break;
			}
			// Empty here means either a name with no case above or a value none of its branches
			// mapped. The raw value is then returned untranslated.
			if (translator == string.Empty)
			{
				return v;
			}
			// Every mapped text, "reserved" included, goes through the language translator under
			// the "Exif" group, the same group Add uses for tag names.
			return MainClass.Language.Translate(translator, GROUP_NAME);
		}

		/// <summary>
		/// Adds a mapping item.
		/// </summary>
		/// <param name="key">Exif property id.</param>
		/// <param name="scope">Type of property belonging to.</param>
		/// <param name="tagName">The property name to use under code.</param>
		/// <param name="name">The human-readable property name.</param>
		private void Add(object key, ExifScope scope, string tagName, string name)
		{
			// The key is stored as given. ExifService looks entries up with a boxed int item.Id,
			// so keys must be int: a boxed short or long with the same number would not match.
			exifItems.Add(key, new ExifItem(scope, tagName, MainClass.Language.Translate(name, GROUP_NAME)));
		}
		#endregion
	}	
	
	/// <summary>
	/// Exif item.
	/// </summary>
	public sealed class ExifItem
	{
		#region Fields
		/// <summary>
		/// Set once in the constructor and exposed only through getters, so an ExifItem never
		/// changes after creation.
		/// </summary>
		private ExifScope scope;
		private string tagName;
		private string name;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the scope type.
		/// </summary>
		public ExifScope Scope
		{
			get
			{
				return scope;
			}
		}

		/// <summary>
		/// Gets the tag name.
		/// </summary>
		public string TagName
		{
			get
			{
				return tagName;
			}
		}

		/// <summary>
		/// Gets the human-readable name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Provides a mapping.
		/// </summary>
		/// <param name="scope">Type of property belonging to.</param>
		/// <param name="tagName">The property name to use under code.</param>
		/// <param name="name">The human-readable property name.</param>
		public ExifItem(ExifScope scope, string tagName, string name)
		{
			// Translation.Add passes a name that is already translated, and nothing further is
			// translated here.
			this.scope = scope;
			this.tagName = tagName;
			this.name = name;
		}
		#endregion
	}
}
