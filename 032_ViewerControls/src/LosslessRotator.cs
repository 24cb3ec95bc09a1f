/*
 * Rotates an image file a quarter turn, writing to a separate output path or back over the input.
 * JPEG sources are re-encoded with a GDI+ transformation parameter and the encoder that
 * GetEncoderInfo finds. Other formats are turned in memory with RotateFlip and saved in their own
 * format. When input and output are the same file, the result goes to a sibling temp file, which
 * replaces the input only after the source is released.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

 

namespace ViewerControls {

  /// <summary>Rotator that turns jpeg images losslessly and other images by redrawing</summary>
  public sealed class LosslessRotator {
    private const string EXTENSION_TEMP = ".temp";

    /// <summary>Rotates an image by 90 degrees clockwise or counter-clockwise</summary>
    public bool RotateLossless(string pathInput, string pathOutput, bool clockwise, ref string message) {
      // Comparing without case and with doubled backslashes collapsed lets differently written paths
      // to one file count as in place.
      bool inPlace = string.Equals(pathInput.Replace(@"\\", @"\"), pathOutput.Replace(@"\\", @"\"),
                                   StringComparison.OrdinalIgnoreCase);
      try {
        // For example, "a.jpg" gives the temp path "a.jpg.temp".
        string fileTemp = pathInput + EXTENSION_TEMP;
        Image currentImage = null;       

        // Open file for scan
        using (FileStream input = new FileStream(pathInput, FileMode.Open, FileAccess.Read, FileShare.Read)) {
          // GDI+ needs the stream open while the image is alive, so every save happens inside this
          // using block.
          currentImage = Image.FromStream(input, false, true);
          if (currentImage.RawFormat.Equals(ImageFormat.Jpeg)) {
            Encoder encoderTran = Encoder.Transformation;
            EncoderParameters encoderParameters = new EncoderParameters(1);
            EncoderParameter encoderParameter;
            ImageCodecInfo codecInfo = GetEncoderInfo(@"image/jpeg");
            // TransformRotate90 turns clockwise and TransformRotate270 turns counter-clockwise.
            encoderParameter = new EncoderParameter(encoderTran, clockwise ? 
                                             (long) EncoderValue.TransformRotate90 : (long) EncoderValue.TransformRotate270);
            encoderParameters.Param[0] = encoderParameter;
            if (inPlace) {
              currentImage.Save(fileTemp, codecInfo, encoderParameters);
            }
            else {
              currentImage.Save(pathOutput, codecInfo, encoderParameters);
            }
          }
          else {
            currentImage.RotateFlip(clockwise ? RotateFlipType.Rotate90FlipNone: RotateFlipType.Rotate270FlipNone);
            if (inPlace) {
              currentImage.Save(fileTemp, currentImage.RawFormat);
            }
            else {
              currentImage.Save(pathOutput, currentImage.RawFormat);
            }

          }
          // Releasing the bitmap file
          input.Close();          
          currentImage.Dispose();
        }
        // The input stays open for reading while saving, so in-place output can only replace it
        // here, after release.
        if (inPlace) {
          // Replace the input file with the temp file
          File.Delete(pathInput);
          File.Move(fileTemp, pathInput);
        }
      }
      catch (System.Exception ex) {
        // Any exception gives false with its text here; on success, message is left as passed in.
        message = ex.Message;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the first encoder whose MIME type matches exactly, or null if none does.
    /// </summary>
    private ImageCodecInfo GetEncoderInfo(string mimeType) {
      ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
      for (int i = 0; i < encoders.Length; i++) {
        if (encoders[i].MimeType == mimeType) {
          return encoders[i];
        }
      }
      return null;
    }
  }  
}
