using System;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace Pixelate
{
  /// <summary>
  /// Command for pixelate.
  /// </summary>
  public sealed class PixelateCommand : ImageCommandSingle
  {
    #region Constants
    public const string NAME = "Pixelate";
    public const ushort MIN_SIZE = 1;
    /// <summary>
    /// Sizes run from 1 to 65535. A zero size is never allowed because the job divides by it.
    /// </summary>
    public const ushort MAX_SIZE = ushort.MaxValue;
    #endregion

    #region Members
    private ushort width;
    private ushort height;
    private bool square;
    #endregion

    #region Properties
    public override string Name
    {
      get
      {
        return NAME;
      }
    }

    public override string Text
    {
      get
      {
        return TranslateText (NAME);
      }
    }

    /// <summary>
    /// Gets the default preset.
    /// </summary>
    public override Preset DefaultPreset
    {
      get
      {
        return new Preset (
          new string[] { "width", "height", "square" },
          new string[] { "5", "5", bool.TrueString }
          );
      }
    }

    /// <summary>
    /// Gets the current preset.
    /// </summary>
    public override Preset CurrentPreset
    {
      get
      {
        return new Preset (
          new string[] { "width", "height", "square" },
          new string[] { width.ToString (), height.ToString (), square.ToString () }
          );
      }
    }
    #endregion

    #region CommandBase implementation
    /// <summary>
    /// Gets a value indicating whether to remember last used preset.
    /// </summary>
    protected override bool RememberLastUsedPreset
    {
      get
      {
        return true;
      }
    }
    #endregion

    #region Parameter properties
    /// <summary>
    /// Width of pixels
    /// </summary>
    public ushort Width
    {
      get
      {
        return width;
      }
      set
      {
        // The value is clamped so that a zero width cannot reach the job. MAX_SIZE equals
        // ushort.MaxValue, so the upper bound never changes the value.
        width = Math.Min (Math.Max (value, MIN_SIZE), MAX_SIZE);
      }
    }

    /// <summary>
    /// Height of pixels
    /// </summary>
    public ushort Height
    {
      get
      {
        return height;
      }
      set
      {
        height = Math.Min (Math.Max (value, MIN_SIZE), MAX_SIZE);
      }
    }

    /// <summary>
    /// Makes width equal height for pixels.
    /// </summary>
    public bool Square
    {
      get
      {
        // This value is stored and persisted with the preset, but it is not read by the job.
        return square;
      }
      set
      {
        square = value;
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="language">The language.</param>
    public PixelateCommand (Language language)
      : base (language, SelectionSupport.Required)
    {
      // The constructor loads the defaults, 5 by 5 and square, before any remembered preset is
      // applied.
      SetPreset (DefaultPreset);
    }

    /// <summary>
    /// Clones the object.
    /// </summary>
    public override object Clone ()
    {
      PixelateCommand result = new PixelateCommand (language);
      // The fields are copied directly, so the clone skips the setters but keeps values that have
      // already been clamped.
      result.width = width;
      result.height = height;
      result.square = square;
      // The selection is cloned so that the copy and the original do not share one selection
      // object.
      result.SelectionInfo = (SelectionInfo)SelectionInfo.Clone ();
      return result;
    }

    /// <summary>
    /// Create an instance of its UI counterpart-IImageCommandControl.
    /// </summary>
    /// <param name="commandCtrl">A IImageCommandControl instance to load aimage command.</param>
    /// <returns>True if control is created successfully; otherwise, false.</returns>
    public override bool CreateControl (ref IImageCommandControl commandCtrl)
    {       
      commandCtrl = new PixelateCommandControl (this, language);
      return true;
    }

    /// <summary>
    /// Creates a bitmap job for effect.
    /// </summary>
    /// <returns>
    /// The <see cref="PixelateJob"/>
    /// </returns>
    public override BitmapJobSingle CreateJob ()
    {
      return new PixelateJob (language);
    }

    /// <summary>
    /// Sets a parameter value from a string representation.
    /// </summary>
    /// <param name="name">The name of property.</param>
    /// <param name="val">The new value of the property.</param>
    public override void SetValue (string name, string val)
    {
      switch (name)
      {
        case "width":
          // Parse throws on text that is not a number in the 0 to 65535 range. This path writes
          // the field without the clamping done by the Width setter.
          width = ushort.Parse (val);
          break;
        case "height":
          height = ushort.Parse (val);
          break;
        case "square":
          // bool.Parse accepts "True" or "False" in any letter case, matching what bool.ToString
          // writes in CurrentPreset.
          square = bool.Parse (val);
          break;
      }
    }    
    #endregion
  }
}
