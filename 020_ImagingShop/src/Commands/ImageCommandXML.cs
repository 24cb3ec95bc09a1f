/*
 * Turns the current XML element of a reader into an image command. The element name picks a
 * built-in command type or, failing that, a loaded plugin whose group name matches. Each attribute
 * of the element is then applied to that command: selection attributes fill its selection info,
 * and any other attribute goes to SetValue by name. Unknown element names yield null.
 */
using System;
using System.Xml;

namespace ImagingShop.Commands
{
	public sealed class ImageCommandXML
	{


		/// <summary>
		/// The element name is read before moving to the attributes, so the reader must be
		/// positioned on the element itself when this is called.
		/// </summary>
		public CommandInterface.ImageCommand GetImageCommandFromXML(XmlTextReader reader)
		{
			string name = reader.Name;
			CommandInterface.ImageCommand command=null;
			Languages.Language vocabulary;

			switch (name)
			{
				case "BrightnessContrast":
					command = new AdjustBrightnessContrastImageCommand(); break;
				case "Gamma":
					command = new AdjustGammaImageCommand(); break;
				case "HSL":
					command = new AdjustHSLImageCommand(); break;
				case "RGB":
					command = new AdjustRGBImageCommand(); break;
				case "SepiaTone":
					command = new AdjustSepiaImageCommand(); break;
				case "Crop":
					command = new CropImageCommand(); break;
				case "Curves":
					command = new CurvesImageCommand(); break;
				case "Greyscale":
					command = new GreyscaleImageCommand(); break;
				case "Levels":
					command = new LevelsImageCommand(); break;
				case "Negative":
					command = new NegativeImageCommand(); break;
				case "RedEye":
					command = new RedEyeImageCommand(); break;
				case "Resize":
					command = new ResizeImageCommand(); break;
				case "Temperature":
					command = new TemperatureImageCommand(); break;
				case "IndexedFormat":
					command = new IndexedImageCommand(); break;
				case "Thumbnail":
					command = new ThumbnailImageCommand(); break;
				case "RotateFlip":
					command = new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, true);break;
				case "AddText":
					command = new CommandInterface.Commands.TextImageCommand(MainClass.Language); break;
				default:
					// The first plugin whose GroupName equals the element name wins. That plugin
					// gets a fresh vocabulary loaded from its language stream for the configured
					// application language.
					foreach (Services.Plugin plugin in Services.PluginService.Plugins)
					{
						if (plugin.Instance.GroupName.Equals(name))
						{
							vocabulary = new Languages.Language ();
							vocabulary.Load (plugin.Instance.GetLanguageStream (MainClass.RegSettings.appLanguage));
							command = plugin.Instance.CreateCommand (vocabulary);
							break;
						}
					}
					
					break;
			}

			if (command == null) return (null);

			reader.MoveToFirstAttribute();
			// Runs AttributeCount times and advances one attribute per pass, so each attribute is
			// visited once, in document order.
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				switch (reader.Name)
				{
					case "selectionName":
						command.SelectionInfo.Name = reader.Value; break;
					case "selectionPoints":
						command.SelectionInfo.Points = reader.Value; break;
					case "selectionInverse":
						// A value that bool.Parse rejects, such as "yes", leaves Inverse false
						// instead of failing the whole command.
						try
						{
							command.SelectionInfo.Inverse = bool.Parse(reader.Value);
						}
						catch
						{
							command.SelectionInfo.Inverse = false;
						}
						break;
					case "selectionOpacity":
						// Non-numeric text, or a number outside 0 to 65535 such as "70000", sets
						// Opacity to 0.
						try
						{
							command.SelectionInfo.Opacity = UInt16.Parse(reader.Value);
						}
						catch
						{
							command.SelectionInfo.Opacity = 0;
						}
						break;
					default:
						command.SetValue(reader.Name, reader.Value);
						break;
				}

				
				reader.MoveToNextAttribute();
			}

			
			return (command);
		}
	}
}
