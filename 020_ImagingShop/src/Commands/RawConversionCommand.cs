using System;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Settings of a RAW conversion (Batch > RAW): the first step of a script that RawService
	/// runs through dcraw on each input file, writing a TIFF beside it.
	/// </summary>
	public sealed class RawConversionCommand : ICommand
	{
		private const string CLASS_NAME = "RawConversionCommand";

		private ICommandPerformer commandPerformer;
		private bool cameraWhiteBalance = true;
		private bool autoWhiteBalance;
		private double brightness = 1.0;
		private int quality = 3;
		private bool halfSize;

		public string Text
		{
			get { return MainClass.Language.Translate("RAW conversion", CLASS_NAME); }
		}

		public ICommandPerformer CommandPerformer
		{
			get { return commandPerformer; }
			set { commandPerformer = value; }
		}

		/// <summary>
		/// Use the white balance the camera recorded (dcraw -w).
		/// </summary>
		public bool CameraWhiteBalance
		{
			get { return cameraWhiteBalance; }
			set { cameraWhiteBalance = value; }
		}

		/// <summary>
		/// Average the whole image for the white balance (dcraw -a).
		/// </summary>
		public bool AutoWhiteBalance
		{
			get { return autoWhiteBalance; }
			set { autoWhiteBalance = value; }
		}

		/// <summary>
		/// Brightness factor, 1 for the camera's exposure (dcraw -b).
		/// </summary>
		public double Brightness
		{
			get { return brightness; }
			set { brightness = value; }
		}

		/// <summary>
		/// Interpolation quality from 0 (bilinear, fast) to 3 (AHD, best) (dcraw -q).
		/// </summary>
		public int Quality
		{
			get { return quality; }
			set { quality = Math.Min(Math.Max(value, 0), 3); }
		}

		/// <summary>
		/// Output at half the size, without interpolation (dcraw -h).
		/// </summary>
		public bool HalfSize
		{
			get { return halfSize; }
			set { halfSize = value; }
		}
	}
}
