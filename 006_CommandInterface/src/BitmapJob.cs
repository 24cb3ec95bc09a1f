using System.Drawing;
using System.Drawing.Imaging;

namespace CommandInterface
{
    /// <summary>
    /// Base class for executing jobs to manipulate bitmaps.
    /// </summary>
    public class BitmapJob : ISyncJob
    {
        #region Fields

        /// <summary>
        /// Check stop event handler.
        /// </summary>
        private CheckStopDelegate ceh;

        /// <summary>
        /// Show progress event handler.
        /// </summary>
        private ShowProgressEventHandler sepe;

        /// <summary>
        /// Show progress event arguments.
        /// </summary>
        protected ShowProgressEventArgs spea = new ShowProgressEventArgs();

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether is sync or async.
        /// </summary>
        public bool IsSync
        {
            get { return true; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the parent job needs checking stop on this sub job.
        /// </summary>
        public event CheckStopDelegate CheckStopEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { ceh += value; }

            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { ceh -= value; }
        }

        /// <summary>
        /// Occurs when the parent job needs showing progress on this sub job.
        /// </summary>
        public event ShowProgressEventHandler ShowProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { sepe += value; }

            [System.Runtime.CompilerServices.MethodImpl(
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { sepe -= value; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Performs checking stop.
        /// </summary>
        /// <returns>True if stop, false otherwise.</returns>
        protected bool PerformCheckStop()
        {
            // With no handler attached the job never stops early.
            return (ceh != null && ceh());
        }

        /// <summary>
        /// Performs showing progress.
        /// </summary>
        protected void PerformShowProgress()
        {
            if (sepe != null)
            {
                sepe(this, spea);
            }
        }

        /// <summary>
        /// Returns whether given point is inside bounding box.
        /// <param name="boundingBox">Bounding box.</param>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// </summary>
        protected bool IsInBox(Rectangle boundingBox, int x, int y)
        {
            // Right and Bottom are exclusive, so a box at X=0 with Width=10 contains x=0..9.
            return (x >= boundingBox.X && y >= boundingBox.Y &&
                x < boundingBox.Right && y < boundingBox.Bottom);
        }

        /// <summary>
        /// Computes offsets for better performance.
        /// </summary>
        /// <param name="bd">Bitmap data.</param>
        /// <param name="hOffset">Horizontal offset values.</param>
        /// <param name="vOffset">Vertical offset values.</param>
        protected void ComputeOffsets(BitmapData bd, ref int[] hOffset, ref int[] vOffset)
        {
            // The offsets are tables so per-pixel loops can index rows and columns without
            // multiplying. Column offsets assume 4 bytes per pixel; row offsets use Stride, which
            // can include padding at the end of each row.
            hOffset = new int[bd.Width];
            for (int x = 0; x < bd.Width; x++)
            {
                hOffset[x] = x * 4;
            }
            vOffset = new int[bd.Height];
            for (int y = 0; y < bd.Height; y++)
            {
                vOffset[y] = y * bd.Stride;
            }
        }

        #endregion
    }

    /// <summary>
    /// Base abstract class for jobs that create new bitmaps.
    /// </summary>
    public abstract class BitmapJobCreate : BitmapJob
    {
        /// <summary>
        /// Runs the job.
        /// </summary>
        /// <returns>Created bitmaps.</returns>
        public abstract Bitmap[] Run();
    }

    /// <summary>
    /// Base abstract class for jobs that change a single bitmap.
    /// </summary>
    public abstract class BitmapJobSingle : BitmapJob
    {
        /// <summary>
        /// Runs the job.
        /// </summary>
        /// <param name="bitmap">Bitmap.</param>
        /// <param name="cmdImage">Image command.</param>
        /// <param name="boundingBox">Bounding box.</param>
        public abstract void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage,
            Rectangle boundingBox);
    }

    /// <summary>
    /// Base abstract class for jobs that create one bitmap from several input bitmaps.
    /// </summary>
    public abstract class BitmapJobMultiInput : BitmapJob
    {
        /// <summary>
        /// Runs the job.
        /// </summary>
        /// <param name="bmpInput">Input bitmaps.</param>
        /// <param name="bmpOutput">Output bitmap.</param>
        /// <param name="cmdImage">Image command.</param>
        public abstract void Run(Bitmap[] bmpInput, ref Bitmap bmpOutput,
            ImageCommandMultiInput cmdImage);
    }

    /// <summary>
    /// Base abstract class for jobs that create several bitmaps from one input bitmap.
    /// </summary>
    public abstract class BitmapJobMultiOutput : BitmapJob
    {
        /// <summary>
        /// Runs the job.
        /// </summary>
        /// <param name="bmpInput">Input bitmap.</param>
        /// <param name="bmpOutput">Output bitmaps.</param>
        /// <param name="cmdImage">Image command.</param>
        public abstract void Run(Bitmap bmpInput, ref Bitmap[] bmpOutput,
            ImageCommandMultiOutput cmdImage);
    }
}
