using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using CommandInterface.Tools;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Input and output of an ImageProcessor run: the command (an image command or a script) and
	/// the bitmaps it works on. After the run Bitmaps holds the results.
	/// </summary>
	public sealed class ImageProcessorData
	{
		private ICommand cmd;
		private Bitmap[] bitmaps;
		private PropertyItem[] propertyItems;
		private SizeF resolution = SizeF.Empty;
		private string path = "";

		public ICommand Cmd
		{
			get { return cmd; }
		}

		public Bitmap[] Bitmaps
		{
			get { return bitmaps; }
			set { bitmaps = value; }
		}

		public PropertyItem[] PropertyItems
		{
			get { return propertyItems; }
		}

		public SizeF Resolution
		{
			get { return resolution; }
		}

		/// <summary>
		/// The file the bitmap was loaded from, when it comes from a file.
		/// </summary>
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		public ImageProcessorData(ICommand cmd, Bitmap[] bitmaps)
		{
			this.cmd = cmd;
			this.bitmaps = bitmaps;
		}

		public ImageProcessorData(ICommand cmd, Bitmap[] bitmaps, PropertyItem[] propertyItems, object tag, SizeF resolution)
			: this(cmd, bitmaps)
		{
			this.propertyItems = propertyItems;
			this.resolution = resolution;
		}
	}

	/// <summary>
	/// Runs the job of an image command on the bitmaps of an ImageProcessorData: a single input
	/// command inside the bounding box of its selection, blended back through the selection mask;
	/// a multi input command on all bitmaps; a multi output command on the first one; a script
	/// step by step. The bitmaps handed in belong to the processor, which disposes those it
	/// replaces.
	/// </summary>
	public sealed class ImageProcessor : Job
	{
		private const string CLASS_NAME = "ImageProcessor";

		/// <summary>
		/// Put before the progress text of a script step, e.g. "(2/3) ".
		/// </summary>
		private string stepText = "";

		protected override void Run()
		{
			if (spea.Data == null || !(spea.Data is ImageProcessorData))
			{
				PerformFinish(false);
				return;
			}

			ImageProcessorData data = (ImageProcessorData)spea.Data;
			bool ok;
			stepText = "";

			if (data.Cmd is ScriptCommand)
				ok = RunScript(data, (ScriptCommand)data.Cmd);
			else
				ok = RunCommand(data, data.Cmd);

			PerformFinish(ok && !CheckStop());
		}

		private bool RunScript(ImageProcessorData data, ScriptCommand script)
		{
			if (script.Commands == null)
				return true;

			for (int i = 0; i < script.Commands.Length; i++)
			{
				if (CheckStop())
					return false;
				stepText = "(" + (i + 1).ToString() + "/" + script.Commands.Length.ToString() + ") ";
				// Multi input steps need several images and are left out of a script run.
				if (script.Commands[i] is ImageCommandMultiInput)
					continue;
				if (!RunCommand(data, script.Commands[i]))
					return false;
			}
			return true;
		}

		private bool RunCommand(ImageProcessorData data, ICommand cmd)
		{
			if (cmd is ImageCommandSingle)
				return RunSingle(data, (ImageCommandSingle)cmd);
			if (cmd is ImageCommandMultiInput)
				return RunMultiInput(data, (ImageCommandMultiInput)cmd);
			if (cmd is ImageCommandMultiOutput)
				return RunMultiOutput(data, (ImageCommandMultiOutput)cmd);
			return false;
		}

		private void Attach(BitmapJob job)
		{
			job.ShowProgress += new ShowProgressEventHandler(JobOnShowProgress);
			job.CheckStopEvent += new CheckStopDelegate(CheckStop);
		}

		/// <summary>
		/// Some commands hand out the same job every time, so the handlers go after each run.
		/// </summary>
		private void Detach(BitmapJob job)
		{
			job.ShowProgress -= new ShowProgressEventHandler(JobOnShowProgress);
			job.CheckStopEvent -= new CheckStopDelegate(CheckStop);
		}

		private void JobOnShowProgress(object obj, ShowProgressEventArgs e)
		{
			PerformShowProgress(e.Covered, e.Total, stepText + e.Message);
		}

		private bool RunSingle(ImageProcessorData data, ImageCommandSingle cmd)
		{
			if (data.Bitmaps == null || data.Bitmaps.Length == 0 || data.Bitmaps[0] == null)
				return false;

			Bitmap bitmap = data.Bitmaps[0];
			// Indexed bitmaps cannot take back the 32 bit pixels the jobs write.
			if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0)
			{
				Bitmap converted = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
				Graphics gr = Graphics.FromImage(converted);
				gr.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
				gr.Dispose();
				bitmap.Dispose();
				bitmap = converted;
			}

			Rectangle image = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			Rectangle boundingBox = image;
			Rectangle selection = Rectangle.Empty;
			byte[,] mask = null;
			bool inverse = false;

			SelectionInfo info = cmd.SelectionInfo;
			if (cmd.SelectionSupport != SelectionSupport.None && info != null && info.Name != "" && info.Points != "")
			{
				SelectionTool tool = SelectionTool.FromSelectionInfo(MainClass.Language, MainClass.Settings, info);
				if (tool != null)
				{
					selection = tool.BoundingBox;
					if (cmd.SelectionSupport != SelectionSupport.Rectangle && tool.CanCreateMask)
						tool.CreateMask(ref selection, ref mask);
					inverse = info.Inverse;
					tool.Dispose();

					if (inverse)
					{
						// The job works on the whole image; the selection keeps the original.
						if (mask == null)
						{
							mask = new byte[selection.Width, selection.Height];
							for (int x = 0; x < selection.Width; x++)
								for (int y = 0; y < selection.Height; y++)
									mask[x, y] = 255;
						}
					}
					else
					{
						boundingBox = Rectangle.Intersect(selection, image);
						if (boundingBox.IsEmpty)
						{
							data.Bitmaps[0] = bitmap;
							return true;
						}
					}

					if (cmd is IImageCommandBoundingBox)
						((IImageCommandBoundingBox)cmd).BoundingBox = boundingBox;
				}
			}

			BitmapJobSingle job = cmd.CreateJob();
			if (job == null)
			{
				data.Bitmaps[0] = bitmap;
				return false;
			}
			Attach(job);

			Bitmap original = null;
			if (job is IBitmapJobMask)
				((IBitmapJobMask)job).Mask = mask;
			else if (mask != null)
				original = (Bitmap)bitmap.Clone();

			try
			{
				job.Run(ref bitmap, cmd, boundingBox);
			}
			finally
			{
				Detach(job);
			}
			data.Bitmaps[0] = bitmap;

			if (original != null)
			{
				// A job that changed the size leaves nothing to blend with.
				if (bitmap.Width == original.Width && bitmap.Height == original.Height)
					BlendByMask(original, bitmap, selection, mask, inverse);
				original.Dispose();
			}
			return true;
		}

		/// <summary>
		/// Mixes the result back into the original: a mask value of 255 keeps the result, 0 the
		/// original. The mask covers the selection box; an inverse selection takes the result
		/// outside the box and the complement of the mask inside.
		/// </summary>
		private unsafe void BlendByMask(Bitmap original, Bitmap result, Rectangle selection, byte[,] mask, bool inverse)
		{
			Rectangle rect = new Rectangle(0, 0, result.Width, result.Height);
			BitmapData bdOrig = original.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bdResult = result.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			int maskWidth = mask.GetLength(0), maskHeight = mask.GetLength(1);

			for (int y = 0; y < rect.Height; y++)
			{
				byte* pOrig = (byte*)bdOrig.Scan0 + y * bdOrig.Stride;
				byte* pResult = (byte*)bdResult.Scan0 + y * bdResult.Stride;
				for (int x = 0; x < rect.Width; x++, pOrig += 4, pResult += 4)
				{
					int mx = x - selection.X, my = y - selection.Y;
					int weight = (mx >= 0 && my >= 0 && mx < maskWidth && my < maskHeight) ? mask[mx, my] : 0;
					if (inverse)
						weight = 255 - weight;
					if (weight == 255)
						continue;
					for (int c = 0; c < 4; c++)
						pResult[c] = (byte)((pResult[c] * weight + pOrig[c] * (255 - weight) + 127) / 255);
				}
			}

			original.UnlockBits(bdOrig);
			result.UnlockBits(bdResult);
		}

		private bool RunMultiInput(ImageProcessorData data, ImageCommandMultiInput cmd)
		{
			Bitmap[] inputs = data.Bitmaps;
			if (inputs == null || inputs.Length == 0 || inputs[0] == null)
				return false;

			if (cmd.NeedSameSize)
			{
				Size size = cmd.PreferredSize.IsEmpty ? inputs[0].Size : cmd.PreferredSize;
				for (int i = 0; i < inputs.Length; i++)
				{
					if (inputs[i].Size == size)
						continue;
					Bitmap resized = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
					Graphics gr = Graphics.FromImage(resized);
					gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					gr.DrawImage(inputs[i], new Rectangle(0, 0, size.Width, size.Height), 0, 0, inputs[i].Width, inputs[i].Height, GraphicsUnit.Pixel);
					gr.Dispose();
					inputs[i].Dispose();
					inputs[i] = resized;
				}
			}

			BitmapJobMultiInput job = cmd.CreateJob();
			if (job == null)
				return false;
			Attach(job);

			Bitmap output = null;
			try
			{
				job.Run(inputs, ref output, cmd);
			}
			finally
			{
				Detach(job);
			}
			foreach (Bitmap input in inputs)
				input.Dispose();
			data.Bitmaps = new Bitmap[] {output};
			return output != null;
		}

		private bool RunMultiOutput(ImageProcessorData data, ImageCommandMultiOutput cmd)
		{
			if (data.Bitmaps == null || data.Bitmaps.Length == 0 || data.Bitmaps[0] == null)
				return false;

			BitmapJobMultiOutput job = cmd.CreateJob();
			if (job == null)
				return false;
			Attach(job);

			Bitmap input = data.Bitmaps[0];
			Bitmap[] outputs = null;
			try
			{
				job.Run(input, ref outputs, cmd);
			}
			finally
			{
				Detach(job);
			}
			if (outputs == null)
				return false;
			input.Dispose();
			data.Bitmaps = outputs;
			return true;
		}
	}
}
