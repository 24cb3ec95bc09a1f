using System;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

using CommandInterface;
using AppInfo;
using FreeImageAPI;
using System.Windows.Forms;
using System.Reflection;

namespace ViewerControls
{
    /// <summary>
    /// Use this job to rewrite an image lossless.
    /// </summary>
    public sealed class LosslessRewriter : Job
    {
        #region Variables

        public const string PATH_DECOY = "ViewerControls.Resources.Decoy.jpg";

        const string CLASS_NAME = "LosslessRewriter";

        /// <summary>
        /// Extension of a temp file
        /// </summary>
        const string EXTENSION_TEMP = ".temp";

        Languages.Language language = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new job with using language to translate messages
        /// </summary>
        /// <param name="language">The language</param>
        public LosslessRewriter(Languages.Language language)
            : base()
        {
            this.language = language;
        }
        /// <summary>
        /// Create a new job using english language.
        /// </summary>
        public LosslessRewriter()
            : base()
        {
            language = null;
        }

        #endregion

        /// <summary>
        /// The run routine of the job. Rewrites an image in the applied format to an other file. If you want to overwrite a file use 
        /// <c>PathInput = PathOutput</c>.
        /// </summary>
        protected override void Run()
        {
            // Without valid data the job returns without calling PerformFinish.
            if (spea == null || spea.Data == null || !(spea.Data is LosslessRewriterData))
                return;

            LosslessRewriterData data = (LosslessRewriterData)spea.Data;

            // With no input paths the loop is skipped and finish is reported at once.
            string text = data.PathsInput.Length == 1 ? "Rewriting image..." : "Rewriting images...";

            if (language != null)
                text = language.Translate(text, CLASS_NAME);

            data.message = string.Empty;

            for (int i = 0; i < data.PathsInput.Length; i++)
            {
                bool b = true;
                switch (data.Action)
                {
                    case LosslessRewriterAction.Rotate:
                        // PathsOutput needs at least as many entries as PathsInput.
                        b = this.Rotate(data.PathsInput[i], data.PathsOutput[i], data.Clockwise, ref data.message);
                        break;
                    case LosslessRewriterAction.Notes:
                        // Notes are written into each input file in place, and PathsOutput is not
                        // used.
                        b = this.SetNotes(data.PathsInput[i], data.Title, data.Subject, data.Author, data.Keywords, data.Comment, ref data.message);
                        break;
                }
                // Stop and failure are checked after the file is processed. A failed file ends the
                // batch, later files stay untouched, no progress is shown for it, and data.message
                // keeps its error.
                if ((this.CheckStop() == true) || (b == false))
                    break;

                this.PerformShowProgress(i, data.PathsInput.Length, text);
            }

            // Finish is reported as true even after a stop or a failure. Errors are only found in
            // data.message.
            this.PerformFinish(true);
        }
        /// <summary>
        /// Specified routine to handle the rotaion.
        /// </summary>
        /// <returns>Returns true, if the operation was successful, otherwise false.</returns>
        private bool Rotate(string pathInput, string pathOutput, bool clockwise, ref string message)
        {
            try
            {
                // Determine format
                FREE_IMAGE_FORMAT format = SafeLoader.GetFreeImageFormat(pathInput);
                // Check the format
                if (format.Equals(FREE_IMAGE_FORMAT.FIF_UNKNOWN))
                {
                    message = "Unknown image format.";
                    if (language != null)
                        message = language.Translate(message, CLASS_NAME);
                    return false;
                }
                // Check, if writing is supported
                if (FreeImage.FIFSupportsWriting(format) == false)
                {
                    message = "Writing is not supported on this format.";
                    if (language != null)
                        message = language.Translate(message, CLASS_NAME);
                    return false;
                }
                // Check the image type, because the JPEG is lossless (if possible) 
                if (format.Equals(FREE_IMAGE_FORMAT.FIF_JPEG))
                {
                    FREE_IMAGE_JPEG_OPERATION action;
                    if (clockwise)
                        action = FREE_IMAGE_JPEG_OPERATION.FIJPEG_OP_ROTATE_90; // Clockwise
                    else
                        action = FREE_IMAGE_JPEG_OPERATION.FIJPEG_OP_ROTATE_270; // Counter-clockwise
                    // A failed transform returns false here without setting message.
                    return FreeImage.JPEGTransform(pathInput, pathOutput, action, false);
                
                }
                else
                {
                    // Rotate the image using FreeImage, there is no lossless rotation for other formats
                    uint tmp1, tmp2;
                    tmp1 = FreeImage.Load(format, pathInput, 0);
                    // RotateClassic turns counter-clockwise for positive angles, so 270 rotates
                    // clockwise. The source and the rotated copy are separate bitmaps, and both
                    // are unloaded.
                    tmp2 = FreeImage.RotateClassic(tmp1, clockwise ? 270 : 90);
                    FreeImage.Save(format, tmp2, pathOutput, 0);
                    FreeImage.Unload(tmp2);
                    FreeImage.Unload(tmp1);
                }                              
            }
            catch (Exception exc)
            {
                message = exc.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Specified routine to handle the comments.
        /// </summary>
        /// <returns>Returns true, if the operation was successful, otherwise false.</returns>
        private bool SetNotes(string pathInput, string title, string subject, string author, string keywords, string comment, ref string message)
        {
            // Format of the file cannot be identify by image object properly, make shure the extension is changed too
            // (lowercased only where names ignore case: on Unix "A.JPG" is another file than "a.jpg")
            pathInput = pathInput.Replace("\\\\", "\\");
            if (Path.DirectorySeparatorChar == '\\')
                pathInput = pathInput.ToLower();
            // GDI+ of Mono (libgdiplus) saves no property items into JPEG files: there the notes go
            // straight into the file's Exif block.
            if (Type.GetType("Mono.Runtime") != null)
            {
                try
                {
                    ExifNotesWriter.Write(pathInput, new int[] { 40091, 40095, 40093, 40094, 40092 }, new string[] { title, subject, author, keywords, comment });
                }
                catch (Exception exc)
                {
                    message = exc.Message;
                    return false;
                }
                return true;
            }
            // For example "a.jpg" gives "a.jpg.temp". A file of that name is overwritten and then
            // deleted in finally, unless it is the only copy left (see tempOnly).
            string pathTemp = pathInput + EXTENSION_TEMP;
            // True from the deletion of the original until the picture is saved back to it.
            bool tempOnly = false;

            try
            {
                // Only JPEG's are supported
                #region JPEG

                ImageCodecInfo e = this.GetEncoderInfo("image/jpeg");
                Image img = null;
                // Load decoy image.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_DECOY);
                // Callers cannot construct a PropertyItem, so items are copied from the embedded
                // decoy JPEG. It must contain every tag id used below, or GetPropertyItem throws.
                Image imgDecoy = Image.FromStream(stream);
                // Load image
                using (FileStream fs = new FileStream(pathInput, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Validating the image data makes a corrupt file throw here, and the catch
                    // below turns that into the message.
                    img = Image.FromStream(fs, false, true);

                    // Check the format type
                    if (img.RawFormat.Equals(ImageFormat.Jpeg))
                    {
                        // Just set the valid attributes
                        this.SetTextPropertyItem(imgDecoy, (TagKey)40091, title, ref img);
                        this.SetTextPropertyItem(imgDecoy, (TagKey)40095, subject, ref img);
                        this.SetTextPropertyItem(imgDecoy, (TagKey)40093, author, ref img);
                        this.SetTextPropertyItem(imgDecoy, (TagKey)40094, keywords, ref img);
                        this.SetTextPropertyItem(imgDecoy, (TagKey)40092, comment, ref img);

                        // Save lossless! Quality is equal but no image loss!
                        System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Transformation;
                        EncoderParameters myEncoderParameters = new EncoderParameters(1);
                        // The Rotate90 here and the Rotate270 on the second save cancel out, so
                        // the picture keeps its orientation. Each save carries a transformation
                        // parameter so the JPEG encoder transforms the data losslessly instead of
                        // re-encoding it. Both saves are therefore needed.
                        EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, (long)(EncoderValue.TransformRotate90));
                        myEncoderParameters.Param[0] = myEncoderParameter;
                        // The image still reads from its source stream while saving, so the stream
                        // is rewound first.
                        fs.Seek(0, SeekOrigin.Begin);
                        img.Save(pathTemp, e, myEncoderParameters);
                    }
                    fs.Close();
                    img.Dispose();
                }
                
                // No temp file means the input was not a JPEG. False is then returned without
                // setting message.
                if (File.Exists(pathTemp))
                {
                    // Load image
                    using (FileStream fs = new FileStream(pathTemp, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        img = Image.FromStream(fs, false, true);

                        // Save lossless! Quality is equal but no image loss!
                        System.Drawing.Imaging.Encoder myEncoder1 = System.Drawing.Imaging.Encoder.Transformation;
                        EncoderParameters myEncoderParameters1 = new EncoderParameters(1);
                        EncoderParameter myEncoderParameter1 = new EncoderParameter(myEncoder1, (long)(EncoderValue.TransformRotate270));
                        myEncoderParameters1.Param[0] = myEncoderParameter1;

                        // The original is deleted only after the temp copy has loaded. img reads
                        // from the temp file, so overwriting pathInput does not disturb it.
                        File.Delete(pathInput);
                        tempOnly = true;
                        fs.Seek(0, SeekOrigin.Begin);
                        img.Save(pathInput, e, myEncoderParameters1);
                        tempOnly = false;
                        img.Dispose();
                        fs.Close();
                    }
                }
                else
                    return false;
                #endregion
            }
            catch (Exception exc)
            {
                message = exc.Message;
                return false;
            }
            finally
            {
                // Delete tmp copy
                try
                {
                    if (File.Exists(pathTemp) && !tempOnly)
                        File.Delete(pathTemp);
                }
                catch
                { }
            }

            return true;
        }

        #region Properties helper

        /// <summary>
        /// Set new text on property item
        /// </summary>
        /// <param name="text">New Text</param>
        /// <param name="key">Tag key for windows properties</param>
        private void SetTextPropertyItem(Image imgDecoy, TagKey key, string text, ref Image img)
        {
            // Store empty text as a single null character
            if (text.Length == 0)
                text = "\0";

            // Set properties
            PropertyItem p = imgDecoy.GetPropertyItem((int)key);
            // UTF-16 gives two bytes per character, e.g. "Hi" gives 4 bytes and Len 4, and empty
            // text ("\0") gives 2.
            byte[] tmp = Encoding.Unicode.GetBytes(text);
            // Do not add +2 because there is no \0 at the end
            p.Len = tmp.Length;
            p.Value = tmp;
            img.SetPropertyItem(p);
        }

        private ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; ++i)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }
            // Null is returned when no encoder has exactly this MIME type.
            return null;
        }
        #endregion

    }
}
