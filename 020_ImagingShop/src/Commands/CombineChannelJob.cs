/*
 * Rebuilds one opaque 32-bit bitmap from separate channel bitmaps, three inputs for most color
 * spaces and four for CMYK, and converts each pixel back to RGB. Run locks every input read-only
 * and a new output write-only in the same premultiplied ARGB layout. It then walks all of them
 * together with raw pointers, using one switch branch per color space. Progress and cancellation
 * go through the base class's spea counters with PerformShowProgress and PerformCheckStop. The
 * finally block unlocks every bitmap even when a stop request returns early, which leaves the
 * output only partly written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using WelmeRa.Components;

namespace ImagingShop.Commands
{
	public sealed class CombineChannelJob : CommandInterface.BitmapJobMultiInput
	{
		#region constants, variables

		private const string CLASS_NAME = "CombineChannelJob";

		#endregion
		#region BitmapJobMultiInput methods

		/// <summary>
		/// Returns without touching bmpOutput in several cases: the inputs or the command are null,
		/// the command is not a CombineChannelImageCommand, or the input count does not match the
		/// color space. Every input must be at least as large as bmpInput[0], because each is
		/// locked with that rectangle.
		/// </summary>
		unsafe public override void Run( Bitmap[] bmpInput, ref Bitmap bmpOutput,	ImageCommandMultiInput cmdImage ) 
		{
			if( ( bmpInput == null ) ||
				( cmdImage == null ) || !( cmdImage is CombineChannelImageCommand ) )
				return;
			CombineChannelImageCommand _cici = (CombineChannelImageCommand)cmdImage;
			// CMYK needs four channel bitmaps and every other space needs three. For example, HSL
			// takes the hue, saturation and lightness images in that order.
			int _nNumChannels = ( _cici.Space == ColorSpace.CMYK )?4:3;
			if( bmpInput.Length != _nNumChannels )
				return;
			spea.Covered = 0;
			spea.Message = MainClass.Language.Translate( "Combining channel...", CLASS_NAME );
			spea.Total = bmpInput[0].Width * bmpInput[0].Height;
			// Reports progress about 25 times per image. A 640x480 input gives a Total of 307200
			// and a step of 12288 pixels. For images under 25 pixels the division gives 0, so Max
			// forces a step of 1, which keeps the modulo below from dividing by zero.
			int _nCoveredStep = Math.Max( spea.Total / 25, 1 );
			PerformShowProgress();
			bmpOutput = new Bitmap( bmpInput[0].Width, bmpInput[0].Height, PixelFormat.Format32bppPArgb );
			Rectangle _rect = new Rectangle( 0, 0, bmpInput[0].Width, bmpInput[0].Height );
			BitmapData[] _main_data = new BitmapData[_nNumChannels];
			for( int _i=0 ; _i<_nNumChannels ; _i++ )
				_main_data[_i] = bmpInput[_i].LockBits( _rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb );
			BitmapData _output_data = bmpOutput.LockBits( _rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb );
			// Holds the padding bytes at the end of each row. The same value also advances the
			// input pointers, which works because every bitmap is locked with the same width and
			// pixel format. For 32-bit pixels this is normally 0.
			int _nOffset = _output_data.Stride - ( _output_data.Width * 4 );
			// Only the RGB branch runs without a converter, so the converter is left null there.
			ColorSpaceConverter cscon = ( _cici.Space == ColorSpace.RGB )?  null : new ColorSpaceConverter();
			byte* _ptrD0 = (byte*)(void*)_main_data[0].Scan0;
			byte* _ptrD1 = (byte*)(void*)_main_data[1].Scan0;
			byte* _ptrD2 = (byte*)(void*)_main_data[2].Scan0;
			// The fourth pointer is valid, and advanced, only in the CMYK branch.
			byte* _ptrD3 = (byte*)(void*)( ( _nNumChannels == 4 )?_main_data[3].Scan0:IntPtr.Zero );
			byte* _ptrDOut = (byte*)(void*)_output_data.Scan0;
			double r=0, g=0, b=0;
			double d0=0, d1=0, d2=0, d3=0;
			try
			{
			switch( _cici.Space )
			{
			    case ColorSpace.RGB :
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
						    _ptrDOut[3] = 255;
						    // Format32bppPArgb stores a pixel as blue, green, red, alpha, so byte
						    // 2 is red. Red comes from the first input's red byte, green from the
						    // second's green and blue from the third's blue. An alpha of 255 means
						    // premultiplication leaves the colors unchanged.
						    _ptrDOut[2] = _ptrD0[2];
						    _ptrDOut[1] = _ptrD1[1];
						    _ptrDOut[0] = _ptrD2[0];
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    // Returning inside the try block still runs finally, so the
							    // bitmaps are unlocked on cancellation.
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
                case ColorSpace.CMY :
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
						    if( _cici.Color )
						    {
							    // In color mode each ink is the complement of the matching RGB
							    // byte, so a first-channel red of 55 gives cyan 200. Otherwise the
							    // blue byte of each input is used directly as the ink value.
							    d0 = 255 - _ptrD0[2];
							    d1 = 255 - _ptrD1[1];
							    d2 = 255 - _ptrD2[0];
						    }
						    else
						    {
							    d0 = _ptrD0[0];
							    d1 = _ptrD1[0];
							    d2 = _ptrD2[0];
						    }
						    // The converter produces doubles, and ClampByte saturates any value
						    // outside 0..255 instead of letting it wrap.
						    cscon.CMYToRGB( d0, d1, d2, ref r, ref g, ref b );
						    _ptrDOut[3] = 255;
						    _ptrDOut[2] = ClampByte( r );
						    _ptrDOut[1] = ClampByte( g );
						    _ptrDOut[0] = ClampByte( b );
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
                case ColorSpace.CMYK :
                    double d4 = 0;
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
                            if( _cici.Color )
						    {
							    d0 = 255 - _ptrD0[2];
							    d1 = 255 - _ptrD1[1];
							    d2 = 255 - _ptrD2[0];
                                // Black follows the same rule as the other inks: the complemented
                                // blue byte in color mode, the raw blue byte otherwise.
                                d4 = 255 - _ptrD3[0];
						    }
						    else
						    {
							    d0 = _ptrD0[0];
							    d1 = _ptrD1[0];
							    d2 = _ptrD2[0];
                                d4 = _ptrD3[0];
						    }
						    cscon.CMYKToRGB( d0, d1, d2, d4, ref r, ref g, ref b );
						    _ptrDOut[3] = 255;
						    _ptrDOut[2] = ClampByte( r );
						    _ptrDOut[1] = ClampByte( g );
						    _ptrDOut[0] = ClampByte( b );
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
                            // Only this branch advances the fourth pointer, which is null in the
                            // three-channel spaces.
                            _ptrD3 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
                        _ptrD3 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
                // HSL bytes are scaled to 0..1 before conversion, so a byte of 128 becomes about
                // 0.502.
                case ColorSpace.HSL :
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
						    cscon.HSLToRGB( _ptrD0[0] / 255.0, _ptrD1[0] / 255.0, _ptrD2[0] / 255.0, ref r, ref g, ref b );
						    _ptrDOut[3] = 255;
						    _ptrDOut[2] = ClampByte( r );
						    _ptrDOut[1] = ClampByte( g );
						    _ptrDOut[0] = ClampByte( b );
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
                // YCbCr and YIQ bytes are passed unscaled in their 0..255 range, each read from
                // the blue byte of its input.
                case ColorSpace.YCbCr :
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
						    cscon.YCbCrToRGB( (double)_ptrD0[0], (double)_ptrD1[0], (double)_ptrD2[0], ref r, ref g, ref b );
						    _ptrDOut[3] = 255;
						    _ptrDOut[2] = ClampByte( r );
						    _ptrDOut[1] = ClampByte( g );
						    _ptrDOut[0] = ClampByte( b );
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
                case ColorSpace.YIQ :
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
						    cscon.YIQToRGB( (double)_ptrD0[0], (double)_ptrD1[0], (double)_ptrD2[0], ref r, ref g, ref b );
						    _ptrDOut[3] = 255;
						    _ptrDOut[2] = ClampByte( r );
						    _ptrDOut[1] = ClampByte( g );
						    _ptrDOut[0] = ClampByte( b );
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
                // Each XYZ byte is divided by its own reference value, so a Y byte of 100 becomes
                // 1.0 and an X byte of 95 becomes about 0.9995.
                case ColorSpace.XYZ :
                    for( int _y=0 ; _y<_output_data.Height ; _y++ )
				    {
					    for( int _x=0 ; _x<_output_data.Width ; _x++ )
					    {
						    // Graphics.FromHdc could not be used for the PixelFormat Format32bppPArgb
						    cscon.XYZToRGB( _ptrD0[0] / 95.047, _ptrD1[0] / 100.000, _ptrD2[0] / 108.883, ref r, ref g, ref b );
						    _ptrDOut[3] = 255;
						    _ptrDOut[2] = ClampByte( r );
						    _ptrDOut[1] = ClampByte( g );
						    _ptrDOut[0] = ClampByte( b );
						    spea.Covered ++;
						    // scan stop
						    if( ( spea.Covered % _nCoveredStep ) == 0 )
						    {
							    if( PerformCheckStop() )
								    return;
							    PerformShowProgress();
						    }
						    _ptrD0 += 4;
						    _ptrD1 += 4;
						    _ptrD2 += 4;
						    _ptrDOut += 4;
					    }
					    _ptrD0 += _nOffset;
					    _ptrD1 += _nOffset;
					    _ptrD2 += _nOffset;
					    _ptrDOut += _nOffset;
				    }
				    break;
            }
			}
			finally
			{
			    // Unlocks each input with the BitmapData it was locked with, then the output. This
			    // runs on normal completion, on a stop request and on exceptions inside the loops.
			    for( int _i=0 ; _i<_nNumChannels ; _i++ )
				    bmpInput[_i].UnlockBits( _main_data[_i] );
			    bmpOutput.UnlockBits( _output_data );
			}
		}

		#endregion
		#region utils

            /// <summary>
            /// Rounds and then saturates to a byte. Math.Round uses banker's rounding by default,
            /// so 2.5 becomes 2 and 3.5 becomes 4. A value of -3.2 gives 0 and 300 gives 255.
            /// </summary>
            private byte ClampByte( double val )
            {
    	        val = Math.Round( val );
                return ( val < 0 )?   byte.MinValue : ( ( val > 255 )? byte.MaxValue : (byte)val );
            }
        #endregion
	}
}
