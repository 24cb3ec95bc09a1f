namespace CommandInterface
{
	/// <summary>
	/// Represents an <see cref="ImageCommand">ImageCommand</see> that creates an <see cref="BitmapJob">BitmapJob</see>.
	/// </summary>
	public abstract class ImageCommandCreate : ImageCommand
	{
		/// <summary>
		/// Create a <see cref="BitmapJob">BitmapJob</see> for the command.
		/// </summary>
		/// <returns>The <see cref="BitmapJob">BitmapJob</see> to run.</returns>
		public abstract BitmapJobCreate CreateJob();
		
		/// <summary>
		/// Constructs a <see cref="ImageCommandCreate">ImageCommandCreate</see> object.
		/// </summary>
		/// <param name="language"><see cref="ImageCommand.Language">Language</see> to use.</param>
		public ImageCommandCreate(Languages.Language language) : base(language, CommandInterface.SelectionSupport.None)
		{
			// empty
		}
	}
			
	/// <summary>
	/// Represents an <see cref="ImageCommand">ImageCommand</see> that takes multiple inputs.
	/// </summary>
	public abstract class ImageCommandMultiInput : ImageCommand
	{	
		private System.Windows.Forms.Control[] selectedControls;
		protected int bitmapCount;
			
		/// <summary>
		/// If all input images must have the same size.
		/// </summary>
		public abstract bool NeedSameSize
		{
			get;
		}
		
		/// <summary>
		/// Minimum number of input images.
		/// </summary>
		/// <returns>The minimum number of input images.</returns>
		public abstract uint MinInputImages
		{
			get;
		}
		
		/// <summary>
		/// Maximum number of input images.
		/// </summary>
		/// <returns>The maximum number of input images.</returns>
		public abstract uint MaxInputImages
		{
			get;
		}
		
		/// <summary>
		/// The preferred size of the resulting image.
		/// </summary>
		public System.Drawing.Size PreferredSize
		{
			get {return preferredSize;}
			set {preferredSize = value;}
		}
		
		/// <summary>
		/// Selected controls.
		/// </summary>
		public System.Windows.Forms.Control[] SelectedControls
		{
			get {return selectedControls;}
			set {selectedControls = value;}
		}
		
		public int BitmapCount
		{
			get {return bitmapCount;}
			set {bitmapCount = value;}
		}
		
		/// <summary>
		/// Create a <see cref="BitmapJob">BitmapJob</see> for the command.
		/// </summary>
		/// <returns>The <see cref="BitmapJob">BitmapJob</see> to run.</returns>
		public abstract BitmapJobMultiInput CreateJob();
		
		/// <summary>
		/// Size.Empty means no preferred output size has been set.
		/// </summary>
		protected System.Drawing.Size preferredSize = System.Drawing.Size.Empty;

		/// <summary>
		/// Constructs a <see cref="ImageCommandMultiInput">ImageCommandMultiInput</see> object.
		/// </summary>
		/// <param name="language"><see cref="ImageCommand.Language">Language</see> to use.</param>
		public ImageCommandMultiInput(Languages.Language language) : base(language, CommandInterface.SelectionSupport.None)
		{
			// empty
		}
	}

	/// <summary>
	/// Represents an <see cref="ImageCommand">ImageCommand</see> that produces multiple outputs.
	/// </summary>
	public abstract class ImageCommandMultiOutput : ImageCommand
	{
		/// <summary>
		/// Supports the print of custom names in splitted mode.
		/// </summary>
		public abstract bool SupportsCustomNames
		{
			get;
		}

		/// <summary>
		/// The names of all generated images.
		/// </summary>
		/// <returns>The names of all generated images.</returns>
		public abstract string[] CustomNames
		{
			get;
		}

		/// <summary>
		/// Create a <see cref="BitmapJob">BitmapJob</see> for the command.
		/// </summary>
		/// <returns>The <see cref="BitmapJob">BitmapJob</see> to run.</returns>
		public abstract BitmapJobMultiOutput CreateJob();

		/// <summary>
		/// Constructs a <see cref="ImageCommandMultiOutput">ImageCommandMultiOutput</see> object.
		/// </summary>
		/// <param name="language"><see cref="ImageCommand.Language">Language</see> to use.</param>
		public ImageCommandMultiOutput(Languages.Language language) : base(language, CommandInterface.SelectionSupport.None)
		{
			// empty
		}
	}

	/// <summary>
	/// How to save an image: target format, JPEG quality and whether the output uses an indexed
	/// palette.
	/// </summary>
	public sealed class ConversionInfo
	{
		private System.Drawing.Imaging.ImageFormat format;
		private ushort jpegQuality;
		private bool indexedFormat;
		
		public System.Drawing.Imaging.ImageFormat Format
		{
			get {return format;}
		}
		
		public ushort JpegQuality
		{
			get {return jpegQuality;}
		}
		
		public bool IndexedFormat
		{
			get {return indexedFormat;}
		}
		public ConversionInfo(System.Drawing.Imaging.ImageFormat format, ushort jpegQuality, bool indexedFormat)
		{
			this.format = format;
			this.jpegQuality = jpegQuality;
			this.indexedFormat = indexedFormat;
		}
	}
}
