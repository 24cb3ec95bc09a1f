using System.Drawing;
using CommandInterface;
using Languages;
using FilteringService;

namespace CustomFilter
{	public sealed class CustomFilterJob : BitmapJobSingle
	{
		#region Constants
		private const string CLASS_NAME = "CustomFilterJob";
		#endregion

		#region Fields
		//para traduzir a mensagem de progresso
		private Language language;
		#endregion

		#region Construction
		public CustomFilterJob(Language language)
		{	this.language = language;
		}
		#endregion

		#region Methods
		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{	//valida
			if(bitmap == null || cmdImage == null || ! (cmdImage is CustomFilterCommand))
				return;
			//define onde fica o comando
			CustomFilterCommand cmd = (CustomFilterCommand)cmdImage;
			//notifica progresso
			spea.Covered = 0;
			// The total is the pixel count of the bounding box, so a 100x50 box reports 5000
			// before the inner job takes over the progress counts.
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Aplying custom filter...", CLASS_NAME);
			base.PerformShowProgress();

			//verifica se o kernel tem somente zeros nas bordas, pois assim nao preciso trabalhar com imagem 5x5
			bool onlyThreeDimension = true;
			// Only the outer ring is tested (x or y equal to 0 or 4); the inner 3x3 cells can hold
			// any value.
			for(int y=0; y<5; y++)
				for(int x=0; x<5; x++)
				{	if(x == 0 || y == 0 || x == 4 || y == 4)
					{	onlyThreeDimension &= cmd.Kernel[x,y] == 0;
						//ao primeiro falso, ja nao tem como voltar a ser verdade
						if(! onlyThreeDimension)
							break;
					}//if
				}//for
			//cria kernel
			int size = -1;
			double[,] kernel = null;
			// With a zero border the centre cells [1..3,1..3] are copied into a 3x3 kernel, which
			// gives the same result with fewer multiplications per pixel.
			if(onlyThreeDimension)
			{	size = 3;
				kernel = new double[size, size];
				for(int y=0; y<size; y++)
					for(int x=0; x<size; x++)
						kernel[x,y] = cmd.Kernel[x+1,y+1];
			}
			else
			{	size = 5;
				// Otherwise the full 5x5 kernel is copied from the int array into doubles.
				kernel = new double[size, size];
				for(int y=0; y<size; y++)
					for(int x=0; x<size; x++)
						kernel[x,y] = cmd.Kernel[x,y];
			}
			//cria o comando que vai aplicar as mudancas
			LinearFilteringCommand selLinFiltCmd = new LinearFilteringCommand(
				kernel, size, size, 1.0/cmd.Divisor
				, cmd.Bias, cmd.Grays, false);
			//aplica as mudancas
			BitmapJobSingle job = selLinFiltCmd.CreateJob();
			// Progress and stop requests of the inner job are forwarded, so the user sees a single
			// job and can cancel it.
			job.ShowProgress += new ShowProgressEventHandler(JobOnShowProgress);
			job.CheckStopEvent += new CheckStopDelegate(JobOnCheckStop);
			// The inner job works on the same bitmap reference and may replace it.
			job.Run(ref bitmap, selLinFiltCmd, boundingBox);
		}//run

		/// <summary>
		/// The inner job's counts overwrite this job's counts before the progress is raised again.
		/// </summary>
		private void JobOnShowProgress(object obj, ShowProgressEventArgs spea)
		{	this.spea.Covered = spea.Covered;
			this.spea.Total = spea.Total;
			base.PerformShowProgress();
		}

		private bool JobOnCheckStop()
		{	return base.PerformCheckStop();
		}
		#endregion
	}//class
}//namespace
