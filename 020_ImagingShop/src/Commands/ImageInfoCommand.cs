using System;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Show Histogram / Show Exposure of the first selected image; the Files tab runs it.
	/// </summary>
	public sealed class ImageInfoCommand : ICommand
	{
		private const string CLASS_NAME = "ImageInfoCommand";

		private ICommandPerformer commandPerformer;
		private ImageInfoCommandType type;

		public string Text
		{
			get
			{
				return MainClass.Language.Translate(type == ImageInfoCommandType.Histogram ? "Show Histogram" : "Show Exposure", CLASS_NAME);
			}
		}

		public ICommandPerformer CommandPerformer
		{
			get { return commandPerformer; }
			set { commandPerformer = value; }
		}

		public ImageInfoCommandType Type
		{
			get { return type; }
		}

		public ImageInfoCommand(ICommandPerformer commandPerformer, ImageInfoCommandType type)
		{
			this.commandPerformer = commandPerformer;
			this.type = type;
		}
	}
}
