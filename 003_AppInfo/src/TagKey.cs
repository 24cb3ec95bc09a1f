namespace AppInfo
{
	/// <summary>
	/// Keys of the metadata tags. EXIF tags carry their EXIF ids (the ids of PropertyItem.Id); the
	/// program's own catalogue tags lie in the 0xB000 range. The names are the column names of the
	/// photo database and the keys of the caption format strings ([Filename], [XPTitle], ...), so
	/// each value has exactly one name.
	/// </summary>
	public enum TagKey : int
	{
		// GPS
		GPSVersionID = 0,
		GPSLatitudeRef = 1,
		GPSLatitude = 2,
		GPSLongitudeRef = 3,
		GPSLongitude = 4,
		GPSAltitudeRef = 5,
		GPSAltitude = 6,
		GPSTimeStamp = 7,
		GPSSatellites = 8,
		GPSStatus = 9,
		GPSMeasureMode = 10,
		GPSDOP = 11,
		GPSSpeedRef = 12,
		GPSSpeed = 13,
		GPSTrackRef = 14,
		GPSTrack = 15,
		GPSImgDirectionRef = 16,
		GPSImgDirection = 17,
		GPSMapDatum = 18,
		GPSDestLatitudeRef = 19,
		GPSDestLatitude = 20,
		GPSDestLongitudeRef = 21,
		GPSDestLongitude = 22,
		GPSDestBearingRef = 23,
		GPSDestBearing = 24,
		GPSDestDistanceRef = 25,
		GPSDestDistance = 26,
		GPSDateStamp = 29,
		GPSDifferential = 30,

		// Image
		ImageWidth = 0x100,
		ImageHeight = 0x101,
		DocumentName = 269,
		ImageDescription = 270,
		Make = 271,
		Model = 272,
		Orientation = 274,
		XResolution = 282,
		YResolution = 283,
		ResolutionUnit = 296,
		Software = 305,
		DateTime = 306,
		Artist = 315,
		WhitePoint = 318,
		PrimaryChromacities = 319,
		ReferenceBlackWhite = 532,
		ThumbnailData = 0x501B,
		BatteryLevel = 33423,
		Copyright = 33432,

		// Photo
		ExposureTime = 33434,
		FNumber = 33437,
		ExposureProgram = 34850,
		SpectralSensitivity = 34852,
		ISOSpeedRatings = 34855,
		DateTimeOriginal = 36867,
		DateTimeDigitized = 36868,
		ShutterSpeedValue = 37377,
		ApertureValue = 37378,
		BrightnessValue = 37379,
		ExposureBiasValue = 37380,
		MaxApertureValue = 37381,
		SubjectDistance = 37382,
		MeteringMode = 37383,
		LightSource = 37384,
		Flash = 37385,
		FocalLength = 37386,
		SubjectArea = 37396,
		UserComment = 37510,
		SubSecTime = 37520,
		SubSecTimeOriginal = 37521,
		SubSecTimeDigitized = 37522,
		RelatedSoundFile = 40964,
		FlashEnergy = 41483,
		FocalPlaneXResolution = 41486,
		FocalPlaneYResolution = 41487,
		FocalPlaceResolutionUnit = 41488,
		SubjectLocation = 41492,
		ExposureIndex = 41493,
		SensingMethod = 41495,
		ExposureMode = 41986,
		WhiteBalance = 41987,
		DigitalZoomRatio = 41988,
		FocalLengthIn35mmFilm = 41989,
		SceneCaptureType = 41990,
		GainControl = 41991,
		Contrast = 41992,
		Saturation = 41993,
		Sharpness = 41994,
		SubjectDistanceRange = 41996,
		ImageUniqueID = 42016,

		// Interoperability
		RelatedImageFormat = 4096,
		RelatedImageWidth = 4097,
		RelatedImageLength = 4098,

		// Windows XP tags (UTF-16 text in BYTE items)
		XPTitle = 40091,
		XPComment = 40092,
		XPAuthor = 40093,
		XPKeywords = 40094,
		XPSubject = 40095,

		// The program's own catalogue tags
		/// <summary>Serial number of the volume holding the file (INTEGER).</summary>
		VolumeSerialNumber = 0xB001,
		/// <summary>Label of the volume holding the file (TEXT).</summary>
		VolumeName = 0xB002,
		/// <summary>MD5 hash of the lower-case folder path (TEXT).</summary>
		DirectoryHash = 0xB003,
		/// <summary>Folder of the file with a trailing backslash (TEXT).</summary>
		FilePath = 0xB004,
		/// <summary>File name without extension (TEXT).</summary>
		FileName = 0xB005,
		/// <summary>Extension with its dot (TEXT).</summary>
		FileExtension = 0xB006,
		/// <summary>File creation time in ticks (INTEGER).</summary>
		FileCreationTime = 0xB007,
		/// <summary>File write time in ticks (INTEGER).</summary>
		FileWriteTime = 0xB008,
		/// <summary>File length in bytes (INTEGER).</summary>
		FileSize = 0xB009,
		/// <summary>SupportedImageFormat of the file (INTEGER).</summary>
		ImageFormat = 0xB00A,
		/// <summary>"True" for camera raw files (TEXT).</summary>
		Raw = 0xB00B,
		/// <summary>Size of the catalogue row in bytes (INTEGER).</summary>
		RowSize = 0xB010
	}
}
