using System;
using System.Drawing;
using System.Drawing.Imaging;

using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Applies hue, saturation and lightness as a single 5x5 GDI+ colour matrix drawn over the
	/// bounding box.
	/// </summary>
	public sealed class AdjustHSLJob : BitmapJobSingle
	{
		#region CONSTANTS
		private const string CLASS_NAME = "AdjustHSLJob";
		/// <summary>
		/// These luminance weights add up to 1.0, so a grey pixel stays grey under the saturation
		/// and hue matrices.
		/// </summary>
		private const float  RLUM = 0.3086f;							// Gray scale red multiplier
		private const float  GLUM = 0.6094f;							// Gray scale green multiplier
		private const float  BLUM = 0.0820f;							// Gray scale blue multiplier
		#endregion
		
		#region METHODS
		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			string msg;
			AdjustHSLImageCommand cmd;
			ColorMatrix colorMatrix;

			#region Init Operation
			if((cmdImage == null) || !(cmdImage is AdjustHSLImageCommand))
				return;
			cmd = (AdjustHSLImageCommand)cmdImage;

			msg = MainClass.Language.Translate("Adjusting image...", CLASS_NAME);
			this.spea.Covered = 0;
			this.spea.Total = 1;
			this.spea.Message = msg;
			this.PerformShowProgress();


			colorMatrix = new ColorMatrix();
			this.CreateIdentityMatrix(ref colorMatrix);

			// Maps H, S and L from -100 to 100 into values the matrices use: for example H 50
			// gives 90 degrees, S -100 gives 0 (grey) and L 50 adds 0.5 to every channel.
			float hue = (float)(cmd.H * 180d / 100d); // -180 to 180 degree range
			float saturation = (float)((cmd.S + 100d) / 100d); // from -100 to 100% but we need 0 to 2
			float luminance = (float)(cmd.L / 100d); // from -100 to 100%, we need -1 to 1
			
			// now let create the filters	
			this.HueRotateMatrix(ref colorMatrix, hue);
			this.SaturateMatrix(ref colorMatrix, saturation);
			this.OffsetMatrix(ref colorMatrix, luminance, luminance, luminance);
			
			Bitmap source = (Bitmap)bitmap.Clone();
			Graphics gr = Graphics.FromImage(bitmap);
			ImageAttributes attr = new ImageAttributes();
			attr.SetColorMatrix(colorMatrix);
			// A copy of the bitmap is drawn onto it with the matrix, restricted to the bounding
			// box at the same place.
			gr.DrawImage(source, boundingBox, boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height, GraphicsUnit.Pixel, attr);

			attr.Dispose();
			gr.Dispose();
			source.Dispose();
			#endregion
		}//Run

		#region MATRIX METHODS
		/// <summary>
		/// Multiply 2 matrix placing the result in a third
		/// </summary>
		private void MultiplyMatrix(ref ColorMatrix matA, 
									ref ColorMatrix matB, 
									ref ColorMatrix matC)
		{
			int i, j;
			// Results go into a temporary first, so matC may be the same matrix as matA or matB,
			// as every caller here passes it.
			ColorMatrix colorMatrix = new ColorMatrix();

			for (i = 0; i <= 4; i++)
			{
				for (j = 0; j <= 4; j++)
				{
					// GDI+ colour matrices act on row vectors, so the product is matB times matA,
					// which applies matB first and then matA.
					colorMatrix[i, j] = (matB[i, 0] * matA[0, j]) + (matB[i, 1] * matA[1, j]) + (matB[i, 2] * matA[2, j]) + (matB[i, 3] * matA[3, j]) + (matB[i, 4] * matA[4, j]);
				}
			}
			for (i = 0; i <= 4; i++)
			{
				for (j = 0; j <= 4; j++)
				{
					matC[i, j] = colorMatrix[i, j];
				}
			}
		}//MultiplyMatrix

		/// <summary>
		///Initialise a matrix to the identity matrix 
		/// </summary>
		private void CreateIdentityMatrix(ref ColorMatrix matrix)
		{
			matrix = new ColorMatrix(new float[][]{new float[]{1, 0, 0, 0, 0},
												   new float[]{0, 1, 0, 0, 0},
												   new float[]{0, 0, 1, 0, 0},
												   new float[]{0, 0, 0, 1, 0},
												   new float[]{0, 0, 0, 0, 1}});
		}//CreateIdentityMatrix

		/// <summary>
		/// find the result vector of the matrix applied to a given 3D vector
		/// </summary>
		private void Transform3DPointMatrix(ref ColorMatrix matrix, 
											float x,  float y, float z,
											ref float tx, ref float ty, ref float tz)
		{
			tx = (x * matrix[0, 0]) + (y * matrix[1, 0]) + (z * matrix[2, 0]) + matrix[3, 0];
			ty = (x * matrix[0, 1]) + (y * matrix[1, 1]) + (z * matrix[2, 1]) + matrix[3, 1];
			tz = (x * matrix[0, 2]) + (y * matrix[1, 2]) + (z * matrix[2, 2]) + matrix[3, 2];
		}//Transform3DPointMatrix

		/// <summary>
		/// Scale rgb channels by constant amounts
		/// </summary>
		private void ColourScaleMatrix(ref ColorMatrix mat, 
									   float rscale, float gscale, float bscale)
		{
			ColorMatrix scaleMatrix = new ColorMatrix(new float[][]{new float[]{rscale, 0, 0, 0, 0},
																	new float[]{0, gscale, 0, 0, 0},
																	new float[]{0, 0, bscale, 0, 0},
																	new float[]{0, 0, 0, 1, 0},
																	new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref scaleMatrix, ref mat, ref mat);
		}//ColourScaleMatrix
		/// <summary>
		/// Convert a colour matrix into a pure luminance matrix 
		/// This matrix uses the same rgb luminance on 3 channels
		/// </summary>
		private void LuminanceMatrix(ref ColorMatrix mat)
		{
			float r = RLUM;
			float g = GLUM;
			float b = BLUM;
			
			ColorMatrix lumMatrix = new ColorMatrix(new float[][]{new float[]{r, r, r, 0, 0},
																  new float[]{g, g, g, 0, 0},
																  new float[]{b, b, b, 0, 0},
																  new float[]{0, 0, 0, 1, 0},
																  new float[]{0, 0, 0, 0, 1}});
			this.MultiplyMatrix(ref lumMatrix, ref mat, ref mat);
		}//LuminanceMatrix
			
		/// <summary>
		/// ColourSaturateMatrix add a saturation to a colour matrix
		/// </summary>
		private void SaturateMatrix(ref ColorMatrix mat, float sat)
		{
			float a=0f, b=0f, c=0f, d=0f, e=0f, g=0f, h=0f, i=0f, j=0f;
			float r = RLUM;
			float s = GLUM;
			float t = BLUM;

			// With sat 1 this is the identity and with sat 0 every row holds the luminance
			// weights, giving grey; values above 1 push colours away from grey.
			a = (1 - sat) * r + sat;
			b = (1 - sat) * r;	
			c = (1 - sat) * r;
			d = (1 - sat) * s;	
			e = (1 - sat) * s + sat;		
			g = (1 - sat) * s;
			h = (1 - sat) * t;	
			i = (1 - sat) * t;	
			j = (1 - sat) * t + sat;

			ColorMatrix satMatrix = new ColorMatrix(new float[][]{new float[]{a, b, c, 0, 0},
																  new float[]{d, e, g, 0, 0},
																  new float[]{h, i, j, 0, 0},
																  new float[]{0, 0, 0, 1, 0},
																  new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref satMatrix, ref mat, ref mat);
		}//SaturateMatrix

		/// <summary>
		/// OffsetMatrix adds luminance to a colour matrix
		/// </summary>
		private void OffsetMatrix(ref ColorMatrix mat, 
								  float roffset, float goffset, float boffset)
		{
			ColorMatrix offsetMatrix = new ColorMatrix(new float[][]{new float[]{1, 0, 0, 0, 0},
																 	 new float[]{0, 1, 0, 0, 0},
																	 new float[]{0, 0, 1, 0, 0},
																	 new float[]{roffset, goffset, boffset, 1, 0},
																	 new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref offsetMatrix, ref mat, ref mat);
		}//OffsetMatrix
			
		/// <summary>
		/// XRotateMatrix Rotate about the X axis
		/// </summary>
		private void XRotateMatrix(ref ColorMatrix mat, float rs, float rc)
		{
			ColorMatrix mtxx = new ColorMatrix(new float[][]{new float[]{1, 0, 0, 0, 0},
															 new float[]{0, rc, rs, 0, 0},
															 new float[]{0, -rs, rc, 0, 0},
															 new float[]{0, 0, 0, 1, 0},
															 new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref mtxx, ref mat, ref mat);
		}//XRotateMatrix

		/// <summary> 
		/// YRotateMatrix Rotate about the Y axis
		/// </summary>
		private void YRotateMatrix(ref ColorMatrix mat, float rs, float rc)
		{
			ColorMatrix mtxx = new ColorMatrix(new float[][]{new float[]{rc, 0, -rs, 0, 0},
															 new float[]{0, 1, 0, 0, 0},
															 new float[]{rs, 0, rc, 0, 0},
															 new float[]{0, 0, 0, 1, 0},
															 new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref mtxx, ref mat, ref mat);
		}//YRotateMatrix

		/// <summary>
		/// ZRotateMatrix Rotate about the Z axis
		/// </summary>
		private void ZRotateMatrix(ref ColorMatrix mat, float rs, float rc)
		{
			ColorMatrix mtxx = new ColorMatrix(new float[][]{new float[]{rc, rs, 0, 0, 0},
															 new float[]{-rs, rc, 0, 0, 0},
															 new float[]{0, 0, 1, 0,0},
															 new float[]{0, 0, 0, 1, 0},
															 new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref mtxx, ref mat, ref mat);
		}//ZRotateMatrix

		/// <summary>
		/// ZShearMatrix Shear the Z axis along X and Y
		/// </summary>
		private void ZShearMatrix(ref ColorMatrix mat, float dx, float dy)
		{
			ColorMatrix mtxx = new ColorMatrix(new float[][]{new float[]{1, 0, dx, 0, 0},
															 new float[]{0, 1, dy, 0, 0},
															 new float[]{0, 0, 1, 0,0},
															 new float[]{0, 0, 0, 1, 0},
															 new float[]{0, 0, 0, 0, 1}});

			this.MultiplyMatrix(ref mtxx, ref mat, ref mat);
		}//ZShearMatrix

		/// <summary>
		/// HueRotateMatrix rotates rgb space around 
		/// the grayscale diagonal vector
		/// This is quite a complicated operartion. 
		/// its done through a series of 3D rotations
		/// and of course a modification.
		/// </summary>
		private void HueRotateMatrix(ref ColorMatrix mat, float rot)
		{
			// create a matrix of the gray rotation vector
			ColorMatrix stackMatrix = new ColorMatrix();
			this.CreateIdentityMatrix(ref stackMatrix);
			// rotate grey vector to lie in XZ plane
			float D = (float)Math.Sqrt(2);
			float rs = 1 / D;
			float rc = 1 / D;
			this.XRotateMatrix(ref stackMatrix, rs, rc);
			// rotate grey vector to align with z axis
			D = (float)Math.Sqrt(3);
			float qs = -1 / D;
			float qc = (float)(Math.Sqrt(2) / D);
			this.YRotateMatrix(ref stackMatrix, qs, qc);
			// now find the result of the grey vector
			// transformed by the rotation matrix created so far
			float a=0f, b=0f, c=0f;
			// Finds where the luminance vector ends up after the two rotations; the shear below
			// moves it onto the Z axis so that rotating about Z keeps luminance unchanged.
			this.Transform3DPointMatrix(ref stackMatrix, RLUM, GLUM, BLUM, ref a, ref b, ref c);
			// use this vector to shear rgb space
			float dx = a / b;
			float dy = b / c;
			this.ZShearMatrix(ref stackMatrix, dx, dy);

			float cosTheta = (float)Math.Cos(rot * Math.PI/180);
			float sinTheta = (float)Math.Sin(rot * Math.PI/180);
			this.ZRotateMatrix(ref stackMatrix, sinTheta, cosTheta);
			// now undo all the transforms applied to the matrix

			this.ZShearMatrix(ref stackMatrix, -dx, -dy);
			
			this.YRotateMatrix(ref stackMatrix, -qs, qc);
			
			this.XRotateMatrix(ref stackMatrix, -rs, rc);
			// now our color matrix has been modified
			//using the given hue

			this.MultiplyMatrix(ref stackMatrix, ref mat, ref mat);
		}//HueRotateMatrix
		#endregion
		#endregion
	}
}
