/*
 * Registers a blur plugin whose effect spreads each pixel's colour over a polygon-shaped kernel
 * that grows with the pixel's brightness. Bokeh gives the host metadata, an icon and language
 * resources, and creates a BokehCommand. The command holds the clamped settings, converts them to
 * and from presets, and creates a BokehJob. The job first draws one greyscale mask for each radius
 * from 0 up to the chosen radius. It then adds luminance-weighted colour into per-pixel
 * accumulators, and finally divides each colour sum by its weight sum and writes the result back.
 * Progress and cancellation go through the inherited spea state during both pixel passes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

using Languages;
using CommandInterface;

namespace Bokeh
{
    /// <summary>
    /// Plugin entry point the host queries for metadata; it keeps no state and hands out a new
    /// BokehCommand on each CreateCommand call.
    /// </summary>
    public sealed class Bokeh : PluginBase
    {
        /// <summary>
        /// Manifest resource names; the language name is completed with the language code and
        /// ".xml", so code "de" looks up "Bokeh.Language_de.xml".
        /// </summary>
        private const string PATH_ICON = "Bokeh.Icon.ico";
        private const string PATH_LANGUAGE_PREFIX = "Bokeh.Language_";

        public override string InterfaceVersion
        {
            get
            {
                return ("1.10");
            }
        }

        public override string Category
        {
            get
            {
                return ("Blur");
            }
        }

        public override string Name
        {
            get
            {
                return ("Bokeh");
            }
        }

        public override string Description
        {
            get
            {
                return ("Simulate image outside the depth of field");
            }
        }

        public override Icon Icon
        {
            get
            {
                // Each read builds a new Icon from the embedded resource stream.
                return (new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)));
            }
        }

        public override string GroupName
        {
            get
            {
                return ("Bokeh");
            }
        }

        public override bool AllowPreview
        {
            get
            {
                return (true);
            }
        }

        public override bool AboutBox
        {
            get
            {
                return (false);
            }
        }

        public override Form CreateAboutBox(Language language)
        {
            return (null);
        }

        public override ImageCommand CreateCommand(Language language)
        {
            return (new BokehCommand(language));
        }

        public override Stream GetLanguageStream(string code)
        {
            return (Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml"));
        }
    }

    /// <summary>
    /// Applies the effect for one BokehCommand; its only state is the Language used to translate
    /// progress messages.
    /// </summary>
    public sealed class BokehJob : BitmapJobSingle
    {
        private const string CLASS_NAME = "BokehJob";

        private Language language;

        public BokehJob(Language language)
        {
            this.language = language;
        }

        /// <summary>
        /// Rewrites the whole bitmap in place, and returns without change when the bitmap or
        /// command is missing or the command is not a BokehCommand.
        /// </summary>
        public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
        {
            if ((bitmap == null) || (cmdImage == null) || (!(cmdImage is BokehCommand)))
            {
                return;
            }

            BokehCommand cmd = (BokehCommand)cmdImage;

            // Progress counts pixels; each pixel pass reports and checks for a stop every
            // progressStep pixels, which is about 1% of the image and every pixel for images under
            // 100 pixels.
            spea.Covered = 0;
            spea.Total = bitmap.Width * bitmap.Height;
            int progressStep = Math.Max(spea.Total / 100, 1);

            SetMessage("Generating masks...");
            PerformShowProgress();

            // masks[i] is the kernel for spread radius i: a (2i+1)-square array of weights 0..255
            // indexed [x, y].
            byte[][,] masks = new byte[cmd.Radius + 1][,];
            int i, x = 0, y = 0;
            int diameter = (cmd.Radius * 2 + 1);

            // One canvas sized for the largest mask is reused; Clear in DrawShape wipes it each
            // round, and only its top-left (2i+1) square is read.
            Bitmap maskBitmap = new Bitmap(diameter, diameter, PixelFormat.Format24bppRgb);
            for (i = 0; i < masks.Length; i++)
            {
                diameter = (i * 2 + 1);
                masks[i] = new byte[diameter, diameter];

                Graphics grfx = Graphics.FromImage(maskBitmap);
                // Centres the shape at (i, i) so it fits the mask's square; for i = 0 DrawShape
                // only clears to black, so masks[0] holds a single zero.
                DrawShape(grfx, cmd.Points, i, cmd.Angle, cmd.Aberration, i, i, Color.Black);
                grfx.Dispose();

                Rectangle lockRectangle = new Rectangle(0, 0, maskBitmap.Width, maskBitmap.Height);
                BitmapData maskBitmapData = maskBitmap.LockBits(lockRectangle, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                byte* maskRef = (byte*)((IntPtr)maskBitmapData.Scan0);

                for (y = 0; y < diameter; y++)
                {
                    for (x = 0; x < diameter; x++)
                    {
                        // The drawn shape is grey, so the red byte (offset 2 in the B, G, R layout
                        // of 24-bit pixels) is taken as the weight.
                        maskRef = (byte*)((IntPtr)maskBitmapData.Scan0 + (y * maskBitmapData.Stride) + (x * 3));
                        masks[i][x, y] = *(maskRef + 2);
                    }
                }
                maskBitmap.UnlockBits(maskBitmapData);
            }
            maskBitmap.Dispose();

            // Maps luminance to a 0..255 spread factor by raising it to the power 1/Gamma; with
            // Gamma 1.5, luminance 64 gives 255·(64/255)^(2/3) ≈ 101.46, stored as 101, so Gamma
            // above 1 lets mid tones spread further.
            int[] gammaTable = new int[256]; 
            for (i = 0; i < 256; i++)
            {
                gammaTable[i] = Math.Min(Math.Max((int)Math.Round((double)255 * Math.Pow((double)i / 255.0, 1.0 / cmd.Gamma), 0), 0), 255);
            }

            // Accumulators are long: the channel sums add products up to 65025 for every covering
            // pixel, which passes the int range with big radii on bright images.
            long[,,] bokeh = new long[4, bitmap.Width, bitmap.Height];

            Rectangle lockRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Premultiplied ARGB gives four bytes per pixel in B, G, R, A order; the first pass
            // reads this buffer and the second overwrites it.
            BitmapData bitmapData = bitmap.LockBits(lockRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

            // Padding bytes after each row's last pixel, skipped when moving to the next row.
            int off1 = bitmapData.Stride - bitmapData.Width * 4;
            int xx = 0, yy = 0;
            int xxx = 0, yyy = 0;
            int value;

            SetMessage("Accumulating light...");

            byte* curRef = (byte*)((IntPtr)bitmapData.Scan0);

            for (y = 0; y < bitmapData.Height; y++)
            {
                for (x = 0; x < bitmapData.Width; x++)
                {
                    // Luminance with the 0.299/0.587/0.114 weights in integer form, 0..255; it
                    // sets the spread radius and also weights every channel, so bright pixels
                    // dominate the averages.
                    value = (*(curRef + 2) * 299 + *(curRef + 1) * 587 + *(curRef) * 114) / 1000;
                    int redVal = *(curRef + 2) * value;
                    int greenVal = *(curRef + 1) * value;
                    int blueVal = *(curRef) * value;

                    // With Radius 16 and gammaTable value 101 this is 101·16/255 = 6, so the pixel
                    // spreads over a 13×13 mask; full white reaches Radius and black gets 0.
                    i = gammaTable[value] * cmd.Radius / 255;
                    // size
                    yy = y - i;
                    yyy = 0;
                    // Scatters this pixel over the square around (x, y); xx and yy walk image
                    // coordinates while xxx and yyy step in parallel through mask coordinates, and
                    // cells outside the image are dropped.
                    while (yy <= y + i)
                    {
                        xx = x - i;
                        xxx = 0;
                        while (xx <= x + i)
                        {
                            if ((xx >= 0) && (xx < bitmapData.Width) && (yy >= 0) && (yy < bitmapData.Height))
                            {
                                // Channel 3 sums the weights value·mask/255, and channels 2..0 sum
                                // red, green and blue times that same factor; the integer division
                                // happens on each contribution.
                                bokeh[3, xx, yy] += value * masks[i][xxx, yyy] / 255;
                                bokeh[2, xx, yy] += redVal * masks[i][xxx, yyy] / 255;
                                bokeh[1, xx, yy] += greenVal * masks[i][xxx, yyy] / 255;
                                bokeh[0, xx, yy] += blueVal * masks[i][xxx, yyy] / 255;
                            }
                            xx++;
                            xxx++;
                        }
                        yy++;
                        yyy++;
                    }
                    // A stop during this pass returns before anything is written, so the bitmap
                    // keeps its source pixels.
                    if (spea.Covered % progressStep == 0)
                    {
                        if (PerformCheckStop())
                        {
                            bitmap.UnlockBits(bitmapData);
                            return;
                        }
                        PerformShowProgress();
                    }
                    spea.Covered++;

                    curRef += 4;
                }
                curRef += off1;
            }
            // Progress restarts at zero for the render pass over the same pixel count.
            spea.Covered = 0;
            SetMessage("Rendering...");

            curRef = (byte*)((IntPtr)bitmapData.Scan0);

            for (y = 0; y < bitmapData.Height; y++)
            {
                for (x = 0; x < bitmapData.Width; x++)
                {
                    // Each output channel is the weighted average colour of every pixel whose
                    // kernel covered this one; for example, a red sum of 2000 over a weight of 10
                    // gives 200.
                    long numerator = bokeh[3, x, y];

                    long redValue = bokeh[2, x, y];
                    long greenValue = bokeh[1, x, y];
                    long blueValue = bokeh[0, x, y];

                    // With zero weight the raw channel sums are kept and then clamped to 0..255.
                    if (numerator != 0)
                    {
                        redValue /= numerator;
                        greenValue /= numerator;
                        blueValue /= numerator;
                    }

                    *(curRef + 3) = (byte)255;
                    *(curRef + 2) = (byte)Math.Min(Math.Max(redValue, 0), 255);
                    *(curRef + 1) = (byte)Math.Min(Math.Max(greenValue, 0), 255);
                    *curRef = (byte)Math.Min(Math.Max(blueValue, 0), 255);

                    // A stop here returns with the pixels rendered so far overwritten and the rest
                    // still holding source values.
                    if (spea.Covered % progressStep == 0)
                    {
                        if (PerformCheckStop())
                        {
                            bitmap.UnlockBits(bitmapData);
                            return;
                        }
                        PerformShowProgress();
                    }
                    spea.Covered++;

                    curRef += 4;
                }
                curRef += off1;
            }

            bitmap.UnlockBits(bitmapData);

            return;
        }

        /// <summary>
        /// Clears grfx to background, then fills a regular polygon with the given number of
        /// vertices, circumradius radius, centre (cx, cy) and a turn of angle degrees, using a grey
        /// gradient whose centre-to-edge contrast comes from aberration.
        /// </summary>
        public void DrawShape(Graphics grfx, int points, int radius, ushort angle, short aberration, int cx, int cy, Color background)
        {
            grfx.Clear(background);

            // A zero radius would give a degenerate polygon, so only the cleared background
            // remains.
            if (radius == 0)
            {
                return;
            }

            double langle = angle * Math.PI / 180;
            PointF[] points2 = new PointF[points];
            for (int i = 0; i < points2.Length; i++)
            {
                // Vertices step evenly by 2π/points from the start angle; with angle 0 the first
                // vertex lies at (cx + radius, cy).
                double a = langle + (2 * Math.PI) * i / (points2.Length);
                float x = (float)(cx + radius * Math.Cos(a));
                float y = (float)(cy + radius * Math.Sin(a));

                points2[i] = new PointF(x, y);
            }

            PathGradientBrush pthGrBrush = new PathGradientBrush(points2);

            int colorInt = 0;
            int surroundColorInt = 0;
            // Positive aberration darkens the edge and negative darkens the centre; the default
            // -50 gives a centre of 255 + (-12750/100) = 128 and an edge of 255, a ring brighter
            // at its rim, and 0 gives a flat shape.
            if (aberration >= 0)
            {
                colorInt = 255;
                surroundColorInt = 255 - aberration * 255 / 100;
            }
            else
            {
                colorInt = 255 + aberration * 255 / 100;
                surroundColorInt = 255;
            }
            Color centerColor = Color.FromArgb(colorInt, colorInt, colorInt);
            Color surroundColor = Color.FromArgb(surroundColorInt, surroundColorInt, surroundColorInt);

            pthGrBrush.CenterColor = centerColor;
            pthGrBrush.SurroundColors = new Color[] { surroundColor };

            // The rectangle covers the mask square, but the path brush paints only inside the
            // polygon, so the corners keep the background.
            grfx.FillRectangle(pthGrBrush, 0, 0, cx * 2, cy * 2);
        }    

        /// <summary>
        /// Passes CLASS_NAME with the text to Translate; without a Language the text is used as is.
        /// </summary>
        private void SetMessage(string text)
        {
            if (language == null)
            {
                spea.Message = text;
                return;
            }

            spea.Message = language.Translate(text, CLASS_NAME);
        }
    }

    /// <summary>
    /// Holds the effect's settings, clamps each to its range on assignment, converts them to and
    /// from named presets, and creates the job and its editing control.
    /// </summary>
    public sealed class BokehCommand : ImageCommandSingle
    {
        public const string NAME = "Bokeh";

        public const byte MIN_POINTS = 3;
        public const byte MAX_POINTS = 32;

        public const ushort MIN_RADIUS = 1;
        public const ushort MAX_RADIUS = 128;

        public const ushort MIN_ANGLE = 0;
        public const ushort MAX_ANGLE = 90;

        public const short MIN_ABERRATION = -100;
        public const short MAX_ABERRATION = 100;

        public const double MIN_GAMMA = 0.2;
        public const double MAX_GAMMA = 5;

        /// <summary>
        /// Clone copies these directly, without going through the clamping setters.
        /// </summary>
        private byte points;
        private ushort radius;
        private ushort angle;
        private short aberration;
        private double gamma;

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
                return TranslateText(NAME);
            }
        }

        /// <summary>
        /// The names must match the cases in SetValue; gamma is written in the invariant culture so
        /// SetValue's invariant parse reads it back.
        /// </summary>
        public override Preset DefaultPreset
        {
            get
            {
                return (new Preset(

                    new string[] { "points", "radius", "angle", "aberration", "gamma" },
                    new string[] { "5", "16", "0", "-50", (1.5).ToString(System.Globalization.CultureInfo.InvariantCulture) }));
            }
        }

        public override Preset CurrentPreset
        {
            get
            {
                // Integer fields use the current culture's ToString, while gamma uses the
                // invariant culture to match its parse in SetValue.
                return (new Preset(

                    new string[] { "points", "radius", "angle", "aberration", "gamma" },
                    new string[] { points.ToString(), radius.ToString(), angle.ToString(), aberration.ToString(), gamma.ToString(System.Globalization.CultureInfo.InvariantCulture) }));

            }
        }

        protected override bool RememberLastUsedPreset
        {
            get
            {
                return true;
            }
        }

        public byte Points
        {
            get
            {
                return (points);
            }
            set
            {
                // Clamps rather than rejects: 40 points become 32 and 1 becomes 3.
                points = Math.Min(Math.Max(value, MIN_POINTS), MAX_POINTS);
            }
        }

        public ushort Radius
        {
            get
            {
                return (radius);
            }
            set
            {
                // Radius 0 becomes 1; the job allocates Radius + 1 masks and touches up to
                // (2·Radius+1)² cells per source pixel, so the cost grows with the square of this
                // value.
                radius = Math.Min(Math.Max(value, MIN_RADIUS), MAX_RADIUS);
            }
        }

        public ushort Angle
        {
            get
            {
                return (angle);
            }
            set
            {
                angle = Math.Min(Math.Max(value, MIN_ANGLE), MAX_ANGLE);
            }
        }

        public short Aberration
        {
            get
            {
                return (aberration);
            }
            set
            {
                aberration = Math.Min(Math.Max(value, MIN_ABERRATION), MAX_ABERRATION);
            }
        }

        public double Gamma
        {
            get
            {
                return (gamma);
            }
            set
            {
                gamma = Math.Min(Math.Max(value, MIN_GAMMA), MAX_GAMMA);
            }
        }

        public BokehCommand(Language language)
            : base(language, SelectionSupport.Optional)
        {
            // Every command starts from the default settings.
            this.SetPreset(DefaultPreset);
        }

        /// <summary>
        /// The new command first takes the default preset; then its fields are overwritten and the
        /// selection info is deep-copied.
        /// </summary>
        public override object Clone()
        {
            BokehCommand cmd = new BokehCommand(language);

            cmd.points = this.points;
            cmd.radius = this.radius;
            cmd.angle = this.angle;
            cmd.aberration = this.aberration;
            cmd.gamma = this.gamma;
            cmd.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();

            return (cmd);
        }

        public override bool CreateControl(ref IImageCommandControl commandCtrl)
        {
            commandCtrl = new BokehCommandControl(this, language);

            return (true);
        }

        public override BitmapJobSingle CreateJob()
        {
            return (new BokehJob(language));
        }

        /// <summary>
        /// Applies one named setting through its clamping setter and ignores unknown names. Parsing
        /// throws for text that is not a number or is out of range for the parsed type, so points
        /// "300" overflows a byte before any clamping can happen.
        /// </summary>
        public override void SetValue(string name, string val)
        {
            switch (name)
            {
                case "points":
                    Points = Byte.Parse(val);
                    break;

                case "radius":
                    Radius = UInt16.Parse(val);
                    break;

                case "angle":
                    Angle = UInt16.Parse(val);
                    break;

                case "aberration":
                    Aberration = Int16.Parse(val);
                    break;

                case "gamma":
                    Gamma = Double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
}
