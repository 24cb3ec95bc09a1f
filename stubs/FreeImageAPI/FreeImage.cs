// STAND-IN: this is not the FreeImageAPI .NET wrapper. It is a small replacement holding only the members
// ImagingShop calls (ViewerControls' LosslessRewriter and SafeLoader), written from those callers. It P/Invokes
// Debian's libfreeimage3 (libfreeimage.so.3, header FreeImage.h from libfreeimage-dev). Debian builds
// libfreeimage3 without FreeImage_JPEGTransform, so JPEGTransform hands the lossless transform on to
// libjpeg-turbo's TurboJPEG API (libturbojpeg.so.0, Debian package libturbojpeg0).
// Bitmaps are handed out as uint handles, as the callers hold them; a table maps them to the native pointers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
	/// <summary>
	/// I/O image format identifiers (values of FreeImage.h).
	/// </summary>
	public enum FREE_IMAGE_FORMAT
	{
		FIF_UNKNOWN = -1,
		FIF_BMP = 0,
		FIF_ICO = 1,
		FIF_JPEG = 2,
		FIF_JNG = 3,
		FIF_KOALA = 4,
		FIF_LBM = 5,
		FIF_MNG = 6,
		FIF_PBM = 7,
		FIF_PBMRAW = 8,
		FIF_PCD = 9,
		FIF_PCX = 10,
		FIF_PGM = 11,
		FIF_PGMRAW = 12,
		FIF_PNG = 13,
		FIF_PPM = 14,
		FIF_PPMRAW = 15,
		FIF_RAS = 16,
		FIF_TARGA = 17,
		FIF_TIFF = 18,
		FIF_WBMP = 19,
		FIF_PSD = 20,
		FIF_CUT = 21,
		FIF_XBM = 22,
		FIF_XPM = 23,
		FIF_DDS = 24,
		FIF_GIF = 25,
		FIF_HDR = 26,
		FIF_FAXG3 = 27,
		FIF_SGI = 28
	}

	/// <summary>
	/// Lossless JPEG transformations (values of FreeImage.h, the same as TurboJPEG's TJXOP_*).
	/// </summary>
	public enum FREE_IMAGE_JPEG_OPERATION
	{
		FIJPEG_OP_ROTATE_90 = 5,
		FIJPEG_OP_ROTATE_270 = 7
	}

	public sealed class FreeImage
	{
		private const string LIB = "libfreeimage.so.3";
		private const string LIB_TURBOJPEG = "libturbojpeg.so.0";

		private static readonly Dictionary<uint, IntPtr> handles = new Dictionary<uint, IntPtr>();
		private static uint nextHandle = 1;

		private FreeImage()
		{
		}

		#region Native
		[DllImport(LIB, EntryPoint = "FreeImage_Load")]
		private static extern IntPtr NativeLoad(FREE_IMAGE_FORMAT fif, string filename, int flags);
		[DllImport(LIB, EntryPoint = "FreeImage_Save")]
		private static extern int NativeSave(FREE_IMAGE_FORMAT fif, IntPtr dib, string filename, int flags);
		[DllImport(LIB, EntryPoint = "FreeImage_Unload")]
		private static extern void NativeUnload(IntPtr dib);
		[DllImport(LIB, EntryPoint = "FreeImage_Rotate")]
		private static extern IntPtr NativeRotate(IntPtr dib, double angle, IntPtr bkcolor);
		[DllImport(LIB, EntryPoint = "FreeImage_GetBPP")]
		private static extern uint NativeGetBPP(IntPtr dib);
		[DllImport(LIB, EntryPoint = "FreeImage_GetPalette")]
		private static extern IntPtr NativeGetPalette(IntPtr dib);
		[DllImport(LIB, EntryPoint = "FreeImage_ConvertTo32Bits")]
		private static extern IntPtr NativeConvertTo32Bits(IntPtr dib);
		[DllImport(LIB, EntryPoint = "FreeImage_GetWidth")]
		private static extern uint NativeGetWidth(IntPtr dib);
		[DllImport(LIB, EntryPoint = "FreeImage_GetHeight")]
		private static extern uint NativeGetHeight(IntPtr dib);
		[DllImport(LIB, EntryPoint = "FreeImage_ConvertToRawBits")]
		private static extern void NativeConvertToRawBits(IntPtr bits, IntPtr dib, int pitch, uint bpp, uint redMask, uint greenMask, uint blueMask, int topdown);
		[DllImport(LIB, EntryPoint = "FreeImage_GetFileType")]
		private static extern FREE_IMAGE_FORMAT NativeGetFileType(string filename, int size);
		[DllImport(LIB, EntryPoint = "FreeImage_GetFIFFromFilename")]
		private static extern FREE_IMAGE_FORMAT NativeGetFIFFromFilename(string filename);
		[DllImport(LIB, EntryPoint = "FreeImage_FIFSupportsReading")]
		private static extern int NativeFIFSupportsReading(FREE_IMAGE_FORMAT fif);
		[DllImport(LIB, EntryPoint = "FreeImage_FIFSupportsWriting")]
		private static extern int NativeFIFSupportsWriting(FREE_IMAGE_FORMAT fif);

		[StructLayout(LayoutKind.Sequential)]
		private struct tjtransform
		{
			public int x, y, w, h;
			public int op;
			public int options;
			public IntPtr data;
			public IntPtr customFilter;
		}
		private const int TJXOPT_PERFECT = 1;
		private const int TJXOPT_TRIM = 2;

		[DllImport(LIB_TURBOJPEG)]
		private static extern IntPtr tjInitTransform();
		[DllImport(LIB_TURBOJPEG)]
		private static extern int tjTransform(IntPtr handle, byte[] jpegBuf, UIntPtr jpegSize, int n, IntPtr[] dstBufs, UIntPtr[] dstSizes, tjtransform[] transforms, int flags);
		[DllImport(LIB_TURBOJPEG)]
		private static extern void tjFree(IntPtr buffer);
		[DllImport(LIB_TURBOJPEG)]
		private static extern int tjDestroy(IntPtr handle);
		#endregion

		#region Handles
		private static uint AddHandle(IntPtr dib)
		{
			if (dib == IntPtr.Zero)
				return 0;
			lock (handles)
			{
				uint h = nextHandle++;
				handles[h] = dib;
				return h;
			}
		}

		private static IntPtr GetPointer(uint dib)
		{
			lock (handles)
			{
				IntPtr p;
				return handles.TryGetValue(dib, out p) ? p : IntPtr.Zero;
			}
		}
		#endregion

		/// <summary>
		/// Loads a file; returns 0 if it cannot be loaded.
		/// </summary>
		public static uint Load(FREE_IMAGE_FORMAT format, string filename, int flags)
		{
			return AddHandle(NativeLoad(format, filename, flags));
		}

		public static bool Save(FREE_IMAGE_FORMAT format, uint dib, string filename, int flags)
		{
			IntPtr p = GetPointer(dib);
			if (p == IntPtr.Zero)
				return false;
			return NativeSave(format, p, filename, flags) != 0;
		}

		public static void Unload(uint dib)
		{
			IntPtr p;
			lock (handles)
			{
				if (!handles.TryGetValue(dib, out p))
					return;
				handles.Remove(dib);
			}
			NativeUnload(p);
		}

		/// <summary>
		/// Rotates by angle degrees, counter-clockwise for positive angles; returns a new bitmap.
		/// A 1-bit bitmap keeps its palette (FreeImage_Rotate gives it a black and white one).
		/// </summary>
		public static uint RotateClassic(uint dib, double angle)
		{
			IntPtr p = GetPointer(dib);
			if (p == IntPtr.Zero)
				return 0;
			IntPtr rotated = NativeRotate(p, angle, IntPtr.Zero);
			if (rotated != IntPtr.Zero && NativeGetBPP(p) == 1)
			{
				byte[] palette = new byte[2 * 4];
				Marshal.Copy(NativeGetPalette(p), palette, 0, palette.Length);
				Marshal.Copy(palette, 0, NativeGetPalette(rotated), palette.Length);
			}
			return AddHandle(rotated);
		}

		public static uint ConvertTo32Bits(uint dib)
		{
			IntPtr p = GetPointer(dib);
			if (p == IntPtr.Zero)
				return 0;
			return AddHandle(NativeConvertTo32Bits(p));
		}

		public static uint GetWidth(uint dib)
		{
			return NativeGetWidth(GetPointer(dib));
		}

		public static uint GetHeight(uint dib)
		{
			return NativeGetHeight(GetPointer(dib));
		}

		public static void ConvertToRawBits(IntPtr bits, uint dib, int pitch, uint bpp, uint redMask, uint greenMask, uint blueMask, bool topdown)
		{
			NativeConvertToRawBits(bits, GetPointer(dib), pitch, bpp, redMask, greenMask, blueMask, topdown ? 1 : 0);
		}

		public static FREE_IMAGE_FORMAT GetFileType(string filename, int size)
		{
			return NativeGetFileType(filename, size);
		}

		public static FREE_IMAGE_FORMAT GetFIFFromFilename(string filename)
		{
			return NativeGetFIFFromFilename(filename);
		}

		public static bool FIFSupportsReading(FREE_IMAGE_FORMAT format)
		{
			return NativeFIFSupportsReading(format) != 0;
		}

		public static bool FIFSupportsWriting(FREE_IMAGE_FORMAT format)
		{
			return NativeFIFSupportsWriting(format) != 0;
		}

		/// <summary>
		/// Transforms a JPEG file losslessly (on the DCT coefficients, markers such as EXIF are copied).
		/// Source and destination may be the same file. When perfect is false, partial MCU blocks at
		/// the edges that cannot be transformed are trimmed; when true, such a file is refused.
		/// </summary>
		public static bool JPEGTransform(string src_file, string dst_file, FREE_IMAGE_JPEG_OPERATION operation, bool perfect)
		{
			byte[] src;
			try
			{
				src = File.ReadAllBytes(src_file);
			}
			catch
			{
				return false;
			}

			IntPtr handle = tjInitTransform();
			if (handle == IntPtr.Zero)
				return false;
			IntPtr[] dstBufs = new IntPtr[1];
			UIntPtr[] dstSizes = new UIntPtr[1];
			try
			{
				tjtransform[] transforms = new tjtransform[1];
				transforms[0].op = (int)operation;
				transforms[0].options = perfect ? TJXOPT_PERFECT : TJXOPT_TRIM;
				if (tjTransform(handle, src, new UIntPtr((ulong)src.Length), 1, dstBufs, dstSizes, transforms, 0) != 0)
					return false;

				byte[] dst = new byte[(long)dstSizes[0].ToUInt64()];
				Marshal.Copy(dstBufs[0], dst, 0, dst.Length);
				File.WriteAllBytes(dst_file, dst);
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (dstBufs[0] != IntPtr.Zero)
					tjFree(dstBufs[0]);
				tjDestroy(handle);
			}
		}
	}
}
