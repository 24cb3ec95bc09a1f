/*
 * Holds the settings of a user-defined convolution (a 5x5 integer kernel, a divisor, a bias and a
 * grays flag) and converts them to and from string presets. A preset carries four name/value
 * pairs. The kernel travels as one semicolon-separated string, which StringToKernel reads back,
 * and SetValue parses each value into its field. The constructor passes the default preset to
 * SetPreset, and CreateJob returns a CustomFilterJob that reads Kernel, Divisor, Bias and Grays
 * when it runs.
 */
using System;
using CommandInterface;
using Languages;

namespace CustomFilter
{	public sealed class CustomFilterCommand : ImageCommandSingle
	{
		#region Constants
		public const string NAME = "CustomFilter";
		public const int KERNEL_SIZE = 5;
		private const char SEPARATOR = ';';
		#endregion

		#region Fields
		private int[,] kernel;
		private int divisor;
		private int bias;
		private bool grays;
		#endregion

		#region Properties
		public override string Name
		{	get { return NAME; }
		}

		public override string Text
		{	get { return base.TranslateText("Custom Filter"); }
		}

		/// <summary>
		/// The default is an all-zero kernel, divisor 1, bias 0 and grays off.
		/// </summary>
		public override Preset DefaultPreset
		{	get
			{	//gera o kernel zerado
				int[,] zeroKernel = new int[5,5];
				for(int y=0; y<KERNEL_SIZE; y++)
					for(int x=0; x<KERNEL_SIZE; x++)
						zeroKernel[x,y] = 0;
				//retorna o filtro
				return new Preset(new string[]{"kernel","divisor","bias","grays"}
					, new string[]{KernelToString(zeroKernel), "1", "0", Boolean.FalseString});
			}//get
		}

		public override Preset CurrentPreset
		{	get
			{	return new Preset(
					new string[]{"kernel","divisor","bias","grays"}
					, new string[]{KernelToString(kernel), divisor.ToString(), bias.ToString(), grays.ToString()});
			}//get
		}

		protected override bool RememberLastUsedPreset
		{
			get{ return true; }
		}

		public int[,] Kernel
		{	get { return kernel; }
			set
			{
				kernel = value;
			}
		}

		public int Divisor
		{	get { return divisor; }
			set
			{
				divisor = value;
			}
		}

		public int Bias
		{	get { return bias; }
			set
			{
				bias = value;
			}
		}

		public bool Grays
		{	get { return grays; }
			set
			{	grays = value;
			}
		}
		#endregion

		#region Construction
		public CustomFilterCommand(Language language)
			: base(language, SelectionSupport.Optional)
		{	//informa o filtro inicial
			base.SetPreset(this.DefaultPreset);
		}//construtor
		#endregion

		#region Methods
		public override Object Clone()
		{	//retorna o clone
			CustomFilterCommand cfc = new CustomFilterCommand(language);
			cfc.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
			// Cloning the int array gives the copy its own kernel, so changing one command's
			// kernel does not affect the other.
			cfc.kernel = (int[,])this.kernel.Clone();
			cfc.divisor = this.divisor;
			cfc.bias = this.bias;
			cfc.grays = this.grays;
			return cfc;
		}//clone

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{	commandCtrl = new CustomFilterCommandControl(this, language);
			return true;
		}//CreateControl

		public override BitmapJobSingle CreateJob()
		{	return new CustomFilterJob(language);
		}//CreateJob

		/// <summary>
		/// Unknown names are ignored, and a value that cannot be parsed throws FormatException.
		/// </summary>
		public override void SetValue(string name, string val)
		{	switch(name)
			{	case "kernel":
					this.kernel = StringToKernel(val);
					break;

				case "divisor":
					this.divisor = Int32.Parse(val);
					break;

				case "bias":
					this.bias = Int32.Parse(val);
					break;

				case "grays":
					this.grays = Boolean.Parse(val);
					break;

				default:
					break;
			}//switch
		}//SetValue

		/// <summary>
		/// Writes the 25 values row by row (y outer, x inner), each followed by the separator, then
		/// drops the final separator; a kernel whose first row is 1,2,3,4,5 yields a string
		/// starting "1;2;3;4;5;".
		/// </summary>
		private string KernelToString(int[,] arr)
		{	string str = "";
			for(int y=0; y<KERNEL_SIZE; y++)
				for(int x=0; x<KERNEL_SIZE; x++)
					str = str + arr[x,y].ToString() + SEPARATOR;
			str = str.Remove(str.Length-1, 1);
			return str;
		}//KernelToString

		/// <summary>
		/// Reads the values in the same row-major order: item y*5+x goes to arr[x,y], so item 7
		/// lands at x=2, y=1. Fewer than 25 items throw IndexOutOfRangeException, and extra items
		/// are ignored.
		/// </summary>
		private int[,] StringToKernel(string str)
		{	string[] strs = str.Split(SEPARATOR);
			int[,] arr = new int[KERNEL_SIZE, KERNEL_SIZE];
			for(int y=0; y<KERNEL_SIZE; y++)
				for(int x=0; x<KERNEL_SIZE; x++)
					arr[x,y] = Int32.Parse(strs[y*KERNEL_SIZE+x]);
			return arr;
		}//StringToKernel
		#endregion
	}//class
}//namespace
