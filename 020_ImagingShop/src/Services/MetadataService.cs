/*
 * Turns GDI+ image property items into MetadataCollection tags and converts tag values for
 * display. LoadMetadata checks the file format, loads the image through SafeLoader and copies its
 * property items. PropertyItemsToTags then keeps only ids found in the shared translation table,
 * converts each one with GetDBValue, and fills in size and resolution from the Image when the
 * items lack them. It also provides helpers for rationals, dates, little-endian integers,
 * code-to-text mapping (used by MetadataTag.ToString), size strings and storage-size estimates,
 * plus a small Rational class kept in lowest terms.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

using AppInfo;
using ViewerControls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Summary description for MetadataService.
	/// </summary>
	public sealed class MetadataService
	{
		#region constants
		/// <summary>
		/// Display value stored for items of type Undefined.
		/// </summary>
		public const string NA = "-";
		/// <summary>
		/// Text returned by GetStringValue for codes outside the values it knows.
		/// </summary>
		private const string OPTION_OTHERWISE = "reserved";
		/// <summary>
		/// Separator shared by SizeToString and StringToSize, so the two round-trip as "640×480".
		/// </summary>
		private const char SEPARATOR_SIZE = '×';
		#endregion

		#region variables
		public static MetadataTranslationTable TranslationTable
		{
			get
			{
				return translationTable;
			}
		}

		/// <summary>
		/// One shared instance. Its keys decide which property ids become tags, and
		/// MetadataCollection reads names from it for labels.
		/// </summary>
		private static MetadataTranslationTable translationTable = new MetadataTranslationTable();
		#endregion

		#region implementation
		public static MetadataCollection LoadMetadata(string path)
		{
			MetadataCollection metadata = new MetadataCollection();
			MetadataService.LoadMetadata(path, ref metadata);
			return metadata;
		}

		/// <summary>
		/// Formats that GDI+ cannot load return with tags untouched. Any failure during loading or
		/// conversion clears tags completely, including tags that were there before the call.
		/// </summary>
		public static void LoadMetadata(string path, ref MetadataCollection tags)
		{
			PropertyItem[] pis = null;

			SupportedImageFormat format = SafeLoader.GetImageFormat(path);
			if (!SafeLoader.IsLoadableByGdiPlus(format))
				return;

			try
			{
				// Through the loader, which gives the property items as GDI+ does.
				Image image = SafeLoader.LoadImage(path, false);
				try
				{
					// Copies the returned array so the items can be used after the image is
					// disposed.
					pis = (PropertyItem[])image.PropertyItems.Clone();
				}
				catch
				{ // <- PropertyItems throws a unknown exception when numItems is zero.
					pis = new PropertyItem[0];
				}
				MetadataService.PropertyItemsToTags(pis, image, ref tags);
				image.Dispose();
			}
			catch
			{
				tags.Clear();
			}
		}

		/// <summary>
		/// Records whether size and resolution items exist even for ids that are not in the
		/// translation table. An exception partway through is swallowed and keeps the tags added so
		/// far. Items with a repeated id overwrite earlier ones through SetTag.
		/// </summary>
		public static void PropertyItemsToTags(PropertyItem[] api, Image img, ref MetadataCollection tags)
		{
			bool piWidth = false, piHeight = false, piHRes = false, piVRes = false;

			try
			{
				if (api != null)
				{
					foreach (PropertyItem pi in api)
					{
						if (pi.Id == (int)TagKey.ImageWidth)
							piWidth = true;
						if (pi.Id == (int)TagKey.ImageHeight)
							piHeight = true;
						if (pi.Id == (int)TagKey.XResolution)
							piHRes = true;
						if (pi.Id == (int)TagKey.YResolution)
							piVRes = true;
						// GetDBValue returning false, as for an unreadable date, skips the item.
						if (MetadataService.translationTable.ContainsKey(pi.Id))
						{
							object val = null; 
							TagDBType type = TagDBType.BLOB;
							if (MetadataService.GetDBValue(pi, ref val, ref type))
								tags.SetTag(new MetadataTag((TagKey)pi.Id, type, val));
						}
					}
				}
			}
			catch
			{
			}

			// If either dimension is missing, both are replaced with the decoded image size, so
			// width and height always come from the same source.
			if (!piWidth || !piHeight)
			{
				tags.SetTag(new MetadataTag(TagKey.ImageWidth, TagDBType.INTEGER, img.Size.Width));
				tags.SetTag(new MetadataTag(TagKey.ImageHeight, TagDBType.INTEGER, img.Size.Height));
			}

			// Resolution falls back the same way, stored as REAL doubles from the Image's DPI
			// values.
			if (!piHRes || !piVRes)
			{
				tags.SetTag(new MetadataTag(TagKey.XResolution, TagDBType.REAL, (double)img.HorizontalResolution));
				tags.SetTag(new MetadataTag(TagKey.YResolution, TagDBType.REAL, (double)img.VerticalResolution));
			}
		}
        
		/// <summary>
		/// Returns null if the item type does not match the requested signedness. Only the first
		/// 8-byte rational is read, so longer arrays give their first value.
		/// </summary>
		public static Rational GetRational(PropertyItem item, bool signed)
		{
			if ((signed && item.Type != (int)TagType.SRational) ||
				(!signed && item.Type != (int)TagType.Rational))
				return null;

			// The first four bytes are the numerator and the next four the denominator, both
			// little-endian. A Value shorter than 8 bytes makes Array.Copy throw.
			byte[] numerator = new byte[4];
			byte[] denominator = new byte[4];
			Array.Copy(item.Value, 0, numerator, 0, 4);
			Array.Copy(item.Value, 4, denominator, 0, 4);

			Rational rat = null;
			if (signed)
			{
				int num = ConvertToInt32(numerator);
				int den = ConvertToInt32(denominator);
				rat = new Rational(num, den);
			}
			else
			{
				uint num = ConvertToUInt32(numerator);
				uint den = ConvertToUInt32(denominator);
				// Rational(uint, uint) uses Convert.ToInt32, which throws OverflowException when
				// either part exceeds Int32.MaxValue.
				rat = new Rational(num, den);
			}
			return rat;
		}

		/// <summary>
		/// Stores |val| truncated to hundredths, and drops the sign. For example, 2.567 becomes
		/// 256/100, which is reduced to 64/25 and written as 8 bytes.
		/// </summary>
		public static void SetRational(float val, PropertyItem item)
		{
			Rational r = new Rational((int)Math.Floor(Math.Abs(val) * 100), 100);
			item.Type = (short)TagType.Rational;
			item.Len = 8;
			item.Value = r.ToByteArray();
		}

		/// <summary>
		/// Reads an Ascii item in the "YYYY:MM:DD hh:mm:ss" layout, taking one char per byte. A
		/// missing time part gives midnight. Any parse or range error returns false and leaves
		/// dateTime unchanged.
		/// </summary>
		public static bool GetDateTime(PropertyItem pi, ref DateTime dateTime)
		{
			try
			{
				string str = "";
				for (int i = 0; i < pi.Value.Length; i++)
					str += (char)pi.Value[i];

				string[] datesTimes = str.Split(' ');
				string[] date = datesTimes[0].Split(':');
				string[] time = (datesTimes.Length <= 1) ? null : datesTimes[1].Split(':');

				int year = int.Parse(date[0]);
				int month = int.Parse(date[1]);
				int day = int.Parse(date[2]);
				int hour = 0, minute = 0, second = 0;
				if (time != null)
				{
					hour = int.Parse(time[0]);
					minute = int.Parse(time[1]);
					second = int.Parse(time[2]);
				}

				// A zero year, month or day counts as having no date.
				if (year != 0 && month != 0 && day != 0)
					dateTime = new DateTime(year, month, day, hour, minute, second);
				else
					return false;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Picks the stored value and DB type from the GDI+ item type. Returns false only for an
		/// unreadable date. Types not handled here, and rationals whose type check fails, return
		/// true with objVal and type left as the caller set them.
		/// </summary>
		public static bool GetDBValue(PropertyItem pi, ref object objVal, ref TagDBType type)
		{
			Rational rat = null;

			switch ((TagType)pi.Type)
			{
				case TagType.Byte:
					// For these five ids the Byte data is read as UTF-16 little-endian text, and
					// trailing NUL characters are stripped.
					if (pi.Id.Equals(0x9C9B) ||
						pi.Id.Equals(0x9C9C) ||
						pi.Id.Equals(0x9C9D) ||
						pi.Id.Equals(0x9C9E) ||
						pi.Id.Equals(0x9C9F))
					{
						string str = Encoding.Unicode.GetString(pi.Value);
						while (str.Length != 0 && str[str.Length - 1].Equals('\0'))
							str = str.Remove(str.Length - 1, 1);
						objVal = str;
						type = TagDBType.TEXT;
					}
					else
					{
						objVal = pi.Value;
						type = TagDBType.BLOB;
					}
					break;

				case TagType.Ascii:
					if (pi.Id.Equals((int)TagKey.DateTime) ||
						pi.Id.Equals((int)TagKey.DateTimeOriginal) ||
						pi.Id.Equals((int)TagKey.DateTimeDigitized))
					{
						DateTime dt = DateTime.MinValue;
						if (!MetadataService.GetDateTime(pi, ref dt))
							return false;
						
						// Stored as ticks so that MetadataTag.ToString can rebuild the DateTime.
						objVal = dt.Ticks;
						type = TagDBType.INTEGER;
					}
					else
					{
						objVal = System.Text.Encoding.ASCII.GetString(pi.Value).Replace("\0", "");
						type = TagDBType.TEXT;
					}
					break;

				case TagType.Short:
					// The converters return 0 unless Value has exactly 2 (Short) or 4 (Long)
					// bytes, so an item that holds several values is stored as 0.
					objVal = MetadataService.ConvertToUInt16(pi.Value);
					type = TagDBType.INTEGER;
					break;

				case TagType.Long:
					objVal = MetadataService.ConvertToUInt32(pi.Value);
					type = TagDBType.INTEGER;
					break;

				case TagType.Rational:
					rat = MetadataService.GetRational(pi, false);
					if (rat != null)
					{
						TagKey key = (TagKey)pi.Id;
						// Aperture is stored as (√2) raised to the rational's value; a value of 5
						// gives 2^2.5 ≈ 5.66.
						if (key.Equals(TagKey.ApertureValue))
							objVal = Math.Pow(Math.Sqrt(2),  rat.ToDouble());
						else
							objVal = rat.ToDouble();
						type = TagDBType.REAL;
						rat = null;
					}
					break;

				case TagType.Undefined:
					objVal = MetadataService.NA;
					type = TagDBType.TEXT;
					break;

				case TagType.SLong:
					objVal = MetadataService.ConvertToInt32(pi.Value);
					type = TagDBType.INTEGER;
					break;

				case TagType.SRational:
					rat = GetRational(pi, true);
					if (rat != null)
					{
						TagKey key = (TagKey)pi.Id;
						// Shutter speed is stored as 2 raised to the value; a value of 7 gives
						// 128.
						if (key.Equals(TagKey.ShutterSpeedValue))
							objVal = Math.Pow(2, rat.ToDouble());
						else
							objVal = rat.ToDouble();
						type = TagDBType.REAL;
						rat = null;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Maps the string form of a coded value to readable text. Keys not listed here return
		/// strVal unchanged. Most listed keys map unknown codes to "reserved".
		/// </summary>
		public static string GetStringValue(TagKey key, string strVal)
		{
			string otherwise = MetadataService.OPTION_OTHERWISE;

			switch (key)
			{
				case TagKey.GPSVersionID:
					if (strVal == "33554432")
						strVal = "Version 2.0.0.0";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSLatitudeRef:
					if (strVal == "N")
						strVal = "North latitude";
					else if (strVal == "S")
						strVal = "South latitude";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSLongitudeRef:
					if (strVal == "E")
						strVal = "East longitude";
					else if (strVal == "W")
						strVal = "West longitude";
					else
						strVal = otherwise;
					break;
				case TagKey.ResolutionUnit:
					if (strVal == "2")
						strVal = "inches";
					else if (strVal == "3")
						strVal = "centimeters";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSAltitudeRef:
					if (strVal == "0")
						strVal = "Sea level";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSStatus:
					if (strVal == "A")
						strVal = "Measurement in progress";
					else if (strVal == "V")
						strVal = "Measurement Interoperability";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSImgDirectionRef:
					if (strVal == "T")
						strVal = "True direction";
					else if (strVal == "M")
						strVal = "Magnetic direction";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSDestBearingRef:
					if (strVal == "T")
						strVal = "True direction";
					else if (strVal == "M")
						strVal = "Magnetic direction";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSDestLatitudeRef:
					if (strVal == "N")
						strVal = "North latitude";
					else if (strVal == "S")
						strVal = "South latitude";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSDestLongitudeRef:
					if (strVal == "E")
						strVal = "East longitude";
					else if (strVal == "W")
						strVal = "West longitude";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSTrackRef:
					if (strVal == "T")
						strVal = "True direction";
					else if (strVal == "M")
						strVal = "Magnetic direction";
					else
						strVal = otherwise;
					break;
				case TagKey.GPSDestDistanceRef:
					if (strVal == "K")
						strVal = "Kilometers";
					else if (strVal == "M")
						strVal = "Miles";
					else if (strVal == "N")
						strVal = "Knots";
					else
						strVal = otherwise;
					break;
				case TagKey.SensingMethod:
					if (strVal == "1")
						strVal = "Not defined";
					else if (strVal == "2")
						strVal = "One-chip color area sensor";
					else if (strVal == "3")
						strVal = "Two-chip color area sensor";
					else if (strVal == "4")
						strVal = "Three-chip color area sensor";
					else if (strVal == "5")
						strVal = "Color sequential area sensor";
					else if (strVal == "7")
						strVal = "Trilinear sensor";
					else if (strVal == "8")
						strVal = "Color sequential linear sensor";
					else
						strVal = otherwise;
					break;
				case TagKey.MeteringMode:
					if (strVal == "0")
						strVal = "unknown";
					else if (strVal == "1")
						strVal = "Average";
					else if (strVal == "2")
						strVal = "CenterWeightedAverage";
					else if (strVal == "3")
						strVal = "Spot";
					else if (strVal == "4")
						strVal = "MultiSpot";
					else if (strVal == "5")
						strVal = "Pattern";
					else if (strVal == "6")
						strVal = "Partial";
					else
					{
						// Codes 7–254 become "reserved" and 255 becomes "other". Any other number,
						// or text that is not a number, is returned unchanged.
						try
						{
							int type = Convert.ToInt32(strVal);
							if (type >= 7 && type <= 254)
								strVal = otherwise;
							else if (type == 255)
								strVal = "other";
						}
						catch
						{
						}
					}
					break;
				case TagKey.LightSource:
					if (strVal == "0")
						strVal = "unknown";
					else if (strVal == "1")
						strVal = "Daylight";
					else if (strVal == "2")
						strVal = "Fluorescent";
					else if (strVal == "3")
						strVal = "Tungsten";				
					else if (strVal == "17")
						strVal = "Standard light A";
					else if (strVal == "18")
						strVal = "Standard light B";
					else if (strVal == "19")
						strVal = "Standard light C";	
					else if (strVal == "20")
						strVal = "D55";	
					else if (strVal == "21")
						strVal = "D65";	
					else if (strVal == "22")
						strVal = "D75";	
					else
					{
						try
						{
							// Same scheme as MeteringMode, with the reserved range 23–254.
							int type = Convert.ToInt32(strVal);
							if (type >= 23 && type <= 254)
								strVal = otherwise;
							else if (type == 255)
								strVal = "other";
						}
						catch
						{
						}
					}
					break;
				case TagKey.Flash:
					if (strVal == Convert.ToString(0))
						strVal = "Flash did not fire";
					else if (strVal == Convert.ToString(1))
						strVal = "Flash fired";
					else if (strVal == Convert.ToString(5))
						strVal = "Strobe light not detected";
					else if (strVal == Convert.ToString(7))
						strVal = "Strobe light detected";
					else
					{
						// Other codes add the mode and red-eye bits; bit 0 tells whether it fired.
						try
						{
							// Only bit 0 decides: 16 gives "Flash did not fire" and 25 gives
							// "Flash fired". Text that is not a number becomes "reserved".
							strVal = ((Convert.ToInt32(strVal) & 1) == 1) ? "Flash fired" : "Flash did not fire";
						}
						catch
						{
							strVal = otherwise;
						}
					}
					break;
				case TagKey.ExposureProgram:
					if (strVal == "0")
						strVal = "Not defined";
					else if (strVal == "1")
						strVal = "Manual";
					else if (strVal == "2")
						strVal = "Normal program";
					else if (strVal == "3")
						strVal = "Aperture priority";
					else if (strVal == "4")
						strVal = "Shutter priority";
					else if (strVal == "5")
						strVal =  "Creative program (biased toward depth of field)";
					else if (strVal == "6")
						strVal =  "Action program (biased toward fast shutter speed)";
					else if (strVal == "7")
						strVal =  "Portrait mode (for closeup photos with the background out of focus)";
					else if (strVal == "8")
						strVal =  "Landscape mode (for landscape photos with the background in focus)";
					else
					{
						try
						{
							// 9–255 become "reserved"; other values pass through unchanged.
							int type = Convert.ToInt32(strVal);
							if (type >= 9 && type <= 255)
								strVal = otherwise;
						}
						catch
						{
						}
					}
					break;
				case TagKey.Orientation:
					if (strVal == "1")
						strVal = "The 0th row is at the visual top of the image, and the 0th column is the visual left-hand side";
					else if (strVal == "2")
						strVal = "The 0th row is at the visual top of the image, and the 0th column is the visual right-hand side";
					else if (strVal == "3")
						strVal = "The 0th row is at the visual bottom of the image, and the 0th column is the visual right-hand side";
					else if (strVal == "4")
						strVal = "The 0th row is at the visual bottom of the image, and the 0th column is the visual left-hand side";
					else if (strVal == "5")
						strVal = "The 0th row is the visual left-hand side of the image, and the 0th column is the visual top";
					else if (strVal == "6")
						strVal = "The 0th row is the visual right-hand side of the image, and the 0th column is the visual top";
					else if (strVal == "7")
						strVal = "The 0th row is the visual right-hand side of the image, and the 0th column is the visual bottom";
					else if (strVal == "8")
						strVal = "The 0th row is the visual left-hand side of the image, and the 0th column is the visual bottom";
					else
						strVal = otherwise;
					break;
			}
			return strVal;
		}

		public static string SizeToString(Size size)
		{
			return size.Width.ToString() + MetadataService.SEPARATOR_SIZE + size.Height.ToString();
		}

		/// <summary>
		/// Throws when the separator is missing or either side is not an integer.
		/// </summary>
		public static Size StringToSize(string str)
		{
			string[] sizes = str.Split(MetadataService.SEPARATOR_SIZE);
			return new Size(int.Parse(sizes[0]), int.Parse(sizes[1]));
		}

		/// <summary>
		/// Uses the current culture's long date and long time patterns, joined by ", ".
		/// </summary>
		public static string DateTimeToString(DateTime dt)
		{
			return dt.ToLongDateString() + ", " + dt.ToLongTimeString();
		}

		/// <summary>
		/// Estimates storage: 8 bytes for each INTEGER or REAL, the character count for TEXT and
		/// the byte count for BLOB. Data must match its Type, otherwise the cast throws.
		/// </summary>
		public static long GetRowSize(MetadataCollection tags)
		{
			long rowSize = 0;
			foreach (MetadataTag tag in tags)
			{
				switch (tag.Type)
				{
					case TagDBType.INTEGER:
						rowSize += 8; // Int64 (signed)
						break;
					case TagDBType.REAL:
						rowSize += 8; // Double
						break;
					case TagDBType.TEXT:
						rowSize += ((string)tag.Data).Length;
						break;
					case TagDBType.BLOB:
						rowSize += ((byte[])tag.Data).Length;
						break;
				}
			}
			return rowSize;
		}

		/// <summary>
		/// Little-endian: {0x01, 0x02, 0, 0} gives 513. Any length other than 4 gives 0.
		/// </summary>
		private static int ConvertToInt32(byte[] a)
		{
			if (a.Length != 4)
				return 0;
			return (a[3] << 24) | (a[2] << 16) | (a[1] << 8) | a[0];
		}

		private static int ConvertToInt16(byte[] a)
		{
			if (a.Length != 2)
				return 0;
			return (a[1] << 8) | a[0];
		}

		private static uint ConvertToUInt32(byte[] a)
		{
			if (a.Length != 4)
				return 0;
			// unchecked keeps values with the top bit set, so {0, 0, 0, 0x80} gives 2147483648.
			return unchecked((uint)((a[3] << 24) | (a[2] << 16) | (a[1] << 8) | a[0]));
		}

		private static uint ConvertToUInt16(byte[] a)
		{
			if (a.Length != 2)
				return 0;
			// The combined value is at most 0xFFFF, so Convert.ToUInt16 cannot overflow.
			return Convert.ToUInt16((a[1] << 8) | a[0]);
		}
		#endregion
	}

	#region Exif Rational Class
	/// <summary>
	/// Fraction kept in lowest terms by both value constructors.
	/// </summary>
	public sealed class Rational
	{
		private int n, d;
    
		#region Constructors
		public Rational(int n, int d) 
		{
			this.n = n;
			this.d = d;
			Simplify(ref this.n, ref this.d);
		}

		public Rational(uint n, uint d) 
		{
			this.n = Convert.ToInt32(n);
			this.d = Convert.ToInt32(d);
			Simplify(ref this.n, ref this.d);
		}

		public Rational()
		{
			n = d = 0;
		}
		#endregion

		/// <summary>
		/// A null separator defaults to "/".
		/// </summary>
		public string ToString(string sp)
		{
			if (sp == null) 
				sp = "/";
			return n.ToString() + sp + d.ToString();
		}

		public double ToDouble()
		{
			if (this.d == 0)
				return 0;
			// A zero denominator gives 0.
			return Convert.ToDouble(n) / Convert.ToDouble(d);
		}

		/// <summary>
		/// Writes the numerator and then the denominator, each as four little-endian bytes, which
		/// is the layout GetRational reads. For example, 64/25 gives 40 00 00 00 19 00 00 00.
		/// </summary>
		public byte[] ToByteArray() 
		{
			byte[] retval = new byte[8];
			int Temp;
			Temp = n;
			retval[3] = (byte)(Temp >> 24);
			Temp %= 0x1000000;
			retval[2] = (byte)(Temp >> 16);
			Temp %= 0x10000;
			retval[1] = (byte)(Temp >> 8);
			Temp %= 0x100;
			retval[0] = (byte)(Temp);
			Temp = d;
			retval[7] = (byte)(Temp >> 24);
			Temp %= 0x1000000;
			retval[6] = (byte)(Temp >> 16);
			Temp %= 0x10000;
			retval[5] = (byte)(Temp >> 8);
			Temp %= 0x100;
			retval[4] = (byte)(Temp);
			return retval;
		}
    
		/// <summary>
		/// Left as is when either part is 0, since the GCD would not reduce anything.
		/// </summary>
		private void Simplify(ref int a, ref int b) 
		{
			if (a == 0 || b == 0)
				return;

			int gcd = GCD(a, b);
			a /= gcd;
			b /= gcd;
		}

		/// <summary>
		/// Euclid's method. The sign of the result follows the last nonzero remainder, so Simplify
		/// turns 4/-6 into -2/3.
		/// </summary>
		private int GCD(int a, int b) 
		{
			if (b == 0)
				return a;
			return GCD(b, a % b);
		}
	}
	#endregion
}
