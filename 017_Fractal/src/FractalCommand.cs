using System;
using CommandInterface;
using Languages;

namespace Fractal
{
	#region FractalCommand

	/// <summary>
	/// Description of the functionality of the command/filter
	/// </summary>
	public sealed class FractalCommand : ImageCommandSingle
	{
		public const string NAME = "Fractal";

		// Range for filter paremeter
		public const ushort MIN_QUALITY = 1;
		public const ushort MAX_QUALITY = 256;

		/// <summary>
		/// These preset levels lie inside MIN_QUALITY..MAX_QUALITY, so the setter keeps them
		/// unchanged.
		/// </summary>
		public const int QUALITY_VERY_LOW = 1; 
		public const int QUALITY_LOW = 2; 
		public const int QUALITY_MEDIUM = 4; 
		public const int QUALITY_HIGH = 6; 
		public const int QUALITY_VERY_HIGH = 8; 

		#region IImageCommand implementation

		// Name of the command/filter
		public override string Name { get { return NAME; } }

		// Text of the command/filter
		public override string Text { get { return TranslateText( "Fractal Resolution Enhancement" ); } }

		// Preset of the filter for GUI (null = no default)
		public override Preset DefaultPreset { get { return new Preset( new string[] { "zoom", "quality" }, new string[] { "1", "1" } ); } }

		// Preset of the filter for GUI (null = no default) reflecting the current setting
		public override Preset CurrentPreset 
		{ 
			get 
			{ 
				// The names must match the cases in SetValue, or the values saved as the last used
				// preset are dropped when they are applied again.
				return new Preset( new string[] { "zoom", "quality" }, new string[] { zoom.ToString(), quality.ToString() } ); 
			} 
		}

		// Remember last used preset
		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}

		#endregion

		#region Filter Parameters

		// Filter zoom
		private ushort zoom = 1;
		public ushort Zoom { get { return zoom; } set { zoom = value; } }

		// Filter quality
		private ushort quality = 1;
		public ushort Quality
		{ 
			get { return quality; }
			// Clamps any input into MIN_QUALITY..MAX_QUALITY, so 0 becomes 1 and 300 becomes 256.
			// Zoom has no such bound.
			set { quality = Math.Min( Math.Max( value, MIN_QUALITY ), MAX_QUALITY ); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public FractalCommand( Language language, ushort zoom, ushort quality ) : base( language, SelectionSupport.None )
		{
			// The constructor writes the fields directly and skips the Quality setter, so a
			// quality outside 1..256 passed here is kept as given.
			this.zoom = zoom;
			this.quality = quality;
		}

		/// <summary>
		/// Constructor for default values
		/// </summary>
		public FractalCommand( Language language ) : base( language, SelectionSupport.None )
		{
			// Goes through SetValue for each preset entry, so the defaults pass the same parsing
			// and clamping as user values.
			SetPreset( DefaultPreset );
		}

		#endregion

		#region ImageCommand implementation

		/// <summary>
		/// Clone the command
		/// </summary>
		/// <returns>The cloned command</returns>
		public override object Clone()
		{
			// Passes the current zoom and quality to the direct constructor, so the clone keeps
			// them unclamped. The selection info is cloned separately so the copy does not share
			// it with this command.
			FractalCommand clone = new FractalCommand( language, zoom, quality );
			clone.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return clone;
		}

		/// <summary>
		/// Create the controls for the dialog
		/// </summary>
		/// <param name="commandCtrl">The base control for the dialog</param>
		/// <returns>True, if the dialog should use the controls</returns>
		public override bool CreateControl( ref IImageCommandControl commandCtrl )
		{
			commandCtrl = new FractalCommandDialog( this, language );
			return true;
		}

		/// <summary>
		/// Create the job for the command
		/// </summary>
		/// <returns>The BitmapJob instance for the command</returns>
		public override BitmapJobSingle CreateJob()
		{
			// The job gets only the language, not zoom or quality.
			return new FractalJob( language );
		}

		#endregion

		#region ImageCommandStatic overrides

		/// <summary>
		/// Set the new value
		/// </summary>
		/// <param name="name">Name of the parameter</param>
		/// <param name="val">Value of the parameter</param>
		public override void SetValue( string name, string val )
		{
			switch ( name )
			{
				// ushort.Parse throws on empty, non-numeric, negative or above-65535 text; unknown
				// parameter names are ignored.
				case "zoom": Zoom = ushort.Parse( val ); break;
				case "quality": Quality = ushort.Parse( val ); break;
			}
		}

		#endregion
	}

	#endregion

	#region Fractal

	/// <summary>
	/// Plugin definition
	/// </summary>
	public sealed class Fractal : PluginBase
	{
		#region Constants

		private const string PATH_ICON = "Fractal.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "Fractal.Language_";

		#endregion

		#region IPluginBase implementation

		public override string InterfaceVersion { get { return "1.10"; } }
		public override string Category { get { return "Enhancement"; } }
		public override string Name { get { return "Fractal Resolution Enhancement"; } }
		public override string Description { get { return "Increase image resolution using fractal interpolation"; } }
		/// <summary>
		/// Creates a new Icon from the embedded resource on each read. A renamed resource makes the
		/// stream null and the constructor fail.
		/// </summary>
		public override System.Drawing.Icon Icon { get { return new System.Drawing.Icon( System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( PATH_ICON ) ); } }
		public override string GroupName { get { return "Fractal"; } }

		public override bool AllowPreview { get { return false; } }
		public override bool AboutBox { get { return true; } }

		/// <summary>
		/// Create a new instance of the about box
		/// </summary>
		/// <param name="language">The language to set for the aboutbox</param>
		/// <returns>a new about box instance</returns>
		public override System.Windows.Forms.Form CreateAboutBox( Language language )
		{
			return new AboutBox( language );
		}

		/// <summary>
		/// Creates the command of the plugin
		/// </summary>
		/// <param name="language">The language to use for the command</param>
		/// <returns>The command</returns>
		public override ImageCommand CreateCommand( Language language )
		{
			return new FractalCommand( language );
		}
	
		/// <summary>
		/// Creates the stream for the language
		/// </summary>
		/// <param name="code">The language code (en, de, fr, ...)</param>
		public override System.IO.Stream GetLanguageStream( string code )
		{
			// The name is built as prefix plus code plus ".xml", so "de" looks up
			// "Fractal.Language_de.xml". The embedded resource must carry exactly that name.
			return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( PATH_LANGUAGE_PREFIX + code + ".xml" );
		}

		#endregion
	}

	#endregion
}
