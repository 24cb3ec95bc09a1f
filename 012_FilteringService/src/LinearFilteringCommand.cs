/*
 * Carries one convolution filter to a LinearFilteringJob: a kernel with its width and height, a
 * scale factor, a bias and two mode flags. CreateJob returns a new job, which reads these values
 * through the getters. The command offers no presets and no editing control, and SetValue ignores
 * its input. Values come from the constructor, and only Grays and Linear can be changed
 * afterwards.
 */
using CommandInterface;
using Languages;

namespace FilteringService
{
    public sealed class LinearFilteringCommand: ImageCommandSingle
    {
        public const string NAME = "Filter";

        /// <summary>
        /// Indexed [x, y]. The job filters only when Width and Height are odd, and in Linear mode
        /// it reads only the entries Kernel[i, 0], for both passes.
        /// </summary>
        private double[,] kernel;

        private int width;
        private int height;

        private double factor;
        private double bias;

        private bool grays;
        private bool linear;

        public override string Name
        {
            get { return NAME; }
        }

        public override string Text
        {
            get { return this.Name; }
        }

        public override Preset DefaultPreset
        {
            get { return null; }
        }

        public override Preset CurrentPreset
        {
            get { return null; }
        }

        protected override bool RememberLastUsedPreset
        {
            get { return true; }
        }

        public double[,] Kernel
        {
            get { return this.kernel; }
        }

        public int Width
        {
            get { return this.width; }
        }

        public int Height
        {
            get { return this.height; }
        }

        public double Factor
        {
            get { return this.factor; }
        }

        public double Bias
        {
            get { return this.bias; }
        }

        public bool Grays
        {
            get { return this.grays; }
            set { this.grays = value; }
        }

        public bool Linear
        {
            get { return this.linear; }
            set { this.linear = value; }
        }

        public LinearFilteringCommand(double[,] kernel, int width, int height, double factor, double bias, bool grays, bool linear)
            : base(null, SelectionSupport.Rectangle)
        {
            this.kernel = kernel;

            this.width = width;
            this.height = height;

            this.factor = factor;
            this.bias = bias;

            this.grays = grays;
            this.linear = linear;
        }

        public override object Clone()
        {
            // Array.Clone copies the doubles, so the copy and this command never share kernel
            // values; the selection is cloned as well.
            LinearFilteringCommand cmd = new LinearFilteringCommand((double[,])kernel.Clone(), width, height, factor, bias, grays, linear);
            cmd.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
            return cmd;
        }

        /// <summary>
        /// No control is built, and commandCtrl is left unchanged.
        /// </summary>
        public override bool CreateControl(ref IImageCommandControl commandCtrl)
        {
            return false;
        }

        public override BitmapJobSingle CreateJob()
        {                                             
            return new LinearFilteringJob();
        }
        
        public override void SetValue(string name, string val)
        {
        }
    }
}
