/*
 * Builds the Image menu and turns its clicks into calls on the IMenuImageCmds object passed to the
 * constructor. The constructor creates a fixed tree of IconMenuItem entries, hands it to the base
 * class through menuItem, flags some entries in the caller's defaultItems array and subscribes to
 * the command object's CommandFinished event. Most click handlers create an image command object,
 * sometimes with a mode argument, and pass it to DoImageCommand; a few call ShowImageInfo,
 * DoImageInfoCommand or DoClone instead. UpdateView and the constructor both reach entries by
 * their position in the tree, so both depend on the order in which entries are added.
 */
using System;

using WelmeRa.Components;
using ImagingShop.Controls;
using ImagingShop.Commands;
using System.Windows.Forms;
using System.Drawing;
using CommandInterface;
using CommandInterface.Commands;

namespace ImagingShop.Forms
{
	/// <summary>
	/// Holds no image state of its own; every action goes through menuImageCmds, and finished
	/// commands are passed on through CommandFinished.
	/// </summary>
	public sealed class MenuImage : MenuItemProvider
	{
		/// <summary>
		/// Raised with the same ImageCommand that menuImageCmds reports as finished, so listeners
		/// can subscribe to the menu instead of to the command object.
		/// </summary>
		public event ImagingTabControl.CommandFinishedDelegate CommandFinished;

		private IMenuImageCmds menuImageCmds;

		/// <summary>
		/// defaultItems must have at least 59 elements, or the writes below throw
		/// IndexOutOfRangeException; menuImageCmds must not be null, because its event is
		/// subscribed at the end of the constructor.
		/// </summary>
		public MenuImage(bool[] defaultItems, IMenuImageCmds menuImageCmds)
		{
			this.menuImageCmds = menuImageCmds;

			// Top-level positions, in order: 0 Image Information, 1 separator, 2 Crop, 3 Rotate, 4
			// Flip, 5 Adjust Color, 6 Adjust Histogram, 7 Color Channels, 8 Resize, 9 Thumbnail,
			// 10 Red Eye, 11 Arithmetic, 12 separator, 13 Show Histogram, 14 Show Exposure, 15
			// separator, 16 Color Depth, 17 Clone. Inserting or removing an entry shifts every
			// later index used here and in UpdateView.
			IconMenuItem menuImage = new IconMenuItem("Image");
			menuImage.MenuItems.Add(new IconMenuItem("&Image Information...",34,"Show information about image",new EventHandler(MenuImageInformation)));
			menuImage.MenuItems.Add(new IconMenuItem("-"));
			menuImage.MenuItems.Add(new IconMenuItem("Cro&p"));
			// Submenu entries are added through MenuItems[2] directly after the parent was
			// appended, so the index must match the parent's position in the list above.
			menuImage.MenuItems[2].MenuItems.Add(new IconMenuItem("Auto Crop",35,"Automatically crop image",new EventHandler(MenuImageCropAuto)));
			menuImage.MenuItems[2].MenuItems.Add(new IconMenuItem("Crop by Selection",36,"Crop image by the current selection",new EventHandler(MenuImageCropSelection)));
			menuImage.MenuItems[2].MenuItems.Add(new IconMenuItem("Add or Remove Borders...",37,"Add or remove image borders",new EventHandler(MenuImageAddRemoveBorders)));
			menuImage.MenuItems.Add(new IconMenuItem("R&otate"));
			menuImage.MenuItems[3].MenuItems.Add(new IconMenuItem("90° &Clockwise",38,"Rotate image about 90 degrees clockwise",new EventHandler(MenuImageRotateClockwise)));
			menuImage.MenuItems[3].MenuItems.Add(new IconMenuItem("90° C&ounter-clockwise",39,"Rotate image about 90 degrees counter-clockwise",new EventHandler(MenuImageRotateCounterClockwise)));
			menuImage.MenuItems[3].MenuItems.Add(new IconMenuItem("C&ustom rotation...",40,"Rotate image about custom angle",new EventHandler(MenuImageRotateCustom)));
			menuImage.MenuItems.Add(new IconMenuItem("&Flip"));
			menuImage.MenuItems[4].MenuItems.Add(new IconMenuItem("&Horizontal",41,"Flip image horizontally",new EventHandler(MenuImageFlipHorizontal)));
			menuImage.MenuItems[4].MenuItems.Add(new IconMenuItem("&Vertical",42,"Flip image vertically",new EventHandler(MenuImageFlipVertical)));
			menuImage.MenuItems.Add(new IconMenuItem("&Adjust Color"));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Brightness, Contrast...",43,"Adjust brightness and contrast of image",new EventHandler(MenuImageColorBrightnessContrast)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Hue, Saturation, Lightness...",44,"Change hue, saturation and lightness of image",new EventHandler(MenuImageColorHueSaturationLightness)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Red, Green, Blue...",45,"Change red, green and blue components of image", new EventHandler(MenuImageColorRedGreenBlue)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Gamma Correction...",46,"Correct lightness of image", new EventHandler(MenuImageColorGammaCorrection)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Negative...",47,"Create negative image", new EventHandler(MenuImageColorNegative)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Temperature...",48,"Change color temperature", new EventHandler(MenuImageColorTemperature)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Greyscale...",49,"Convert image to greyscale", new EventHandler(MenuImageColorGreyscale)));
			menuImage.MenuItems[5].MenuItems.Add(new IconMenuItem("&Sepia Tone...",50,"Convert colors to sepia tones", new EventHandler(MenuImageColorSepia)));
			menuImage.MenuItems.Add(new IconMenuItem("Adjust &Histogram"));
			menuImage.MenuItems[6].MenuItems.Add(new IconMenuItem("&Curves...",51,"Adjust image histogram manually with predefined curves", new EventHandler(MenuImageHistogramCurves)));
			menuImage.MenuItems[6].MenuItems.Add(new IconMenuItem("&Levels...",52,"Adjust image histogram manually", new EventHandler(MenuImageHistogramLevels)));
			menuImage.MenuItems.Add(new IconMenuItem("&Color Channels"));
			menuImage.MenuItems[7].MenuItems.Add(new IconMenuItem("&Split...",0,"Split color image to separate channel images", new EventHandler(MenuImageChannelsSplit)));
			menuImage.MenuItems[7].MenuItems.Add(new IconMenuItem("&Combine...",0,"Combine channel images to single color image", new EventHandler(MenuImageCahnnelsCombine)));
			// Resize, Show Histogram, Show Exposure and Clone also get keyboard shortcuts (Ctrl+R,
			// Ctrl+H, Ctrl+E, Ctrl+L), so they can fire without the menu being opened.
			menuImage.MenuItems.Add(new IconMenuItem("&Resize...",53,"Resize image or change its resolution",new EventHandler(MenuImageResize),Shortcut.CtrlR));
			menuImage.MenuItems.Add(new IconMenuItem("Create &Thumbnail...",54,"Create image thumbnail",new EventHandler(MenuImageThumbnail)));
			menuImage.MenuItems.Add(new IconMenuItem("Red Eye Reduction...",55,"Reduce red eyes",new EventHandler(MenuImageRedEye)));
			menuImage.MenuItems.Add(new IconMenuItem("Image Arit&hmetic...",56,"Compute new image from two or three images using arithmetic functions",new EventHandler(MenuImageArithmetic)));
			menuImage.MenuItems.Add(new IconMenuItem("-"));
			menuImage.MenuItems.Add(new IconMenuItem("Show Histogram...",57,"Show image histogram",new EventHandler(MenuImageShowHistogram),Shortcut.CtrlH));
			menuImage.MenuItems.Add(new IconMenuItem("Show Exposure...",58,"Show image exposure",new EventHandler(MenuImageShowExposure),Shortcut.CtrlE));
			menuImage.MenuItems.Add(new IconMenuItem("-"));
			menuImage.MenuItems.Add(new IconMenuItem("Color Depth"));
			menuImage.MenuItems[16].MenuItems.Add(new IconMenuItem("8 bits (24 bpp)",-1,"Convert image to 8 bits per channel (24 bits per pixel) color format",new EventHandler(MenuImageDepth24bpp)));
			menuImage.MenuItems[16].MenuItems.Add(new IconMenuItem("8 bits + transparency (32 bpp)",-1,"Convert image to 8 bits per channel plus transparency (alpha) channel (32 bits per pixel) color format",new EventHandler(MenuImageDepth32bpp)));
			menuImage.MenuItems[16].MenuItems.Add(new IconMenuItem("16 bits (48 bpp)",-1,"Convert image to 16 bits per channel (48 bits per pixel) color format",new EventHandler(MenuImageDepth48bpp)));
			menuImage.MenuItems[16].MenuItems.Add(new IconMenuItem("16 bits + transparency (64 bpp)",-1,"Convert image to 16 bits per channel plus transparency (alpha) channel (64 bits per pixel) color format",new EventHandler(MenuImageDepth64bpp)));
			// The whole Color Depth submenu is built but kept hidden, so none of its four handlers
			// can be reached from the menu.
			menuImage.MenuItems[16].Visible = false;
			menuImage.MenuItems.Add(new IconMenuItem("C&lone",59,"Clone image into new tab",new EventHandler(MenuImageClone),Shortcut.CtrlL));
			
			// Publishes the finished tree to the base class; UpdateView later reads it back
			// through this.menuItem.
			base.menuItem = menuImage;

			// The indices flagged here equal the icon numbers of the entries above: 34 Image
			// Information, 38 and 39 the two 90° rotations, 41 and 42 the flips, 52 Levels, 53
			// Resize, 55 Red Eye, 57 Show Histogram, 58 Show Exposure. Other elements are left as
			// they are, so flags already set by the caller stay set.
			defaultItems[34] = true;
			defaultItems[38] = true;
			defaultItems[39] = true;
			defaultItems[41] = true;
			defaultItems[42] = true;
			defaultItems[52] = true;
			defaultItems[53] = true;
			defaultItems[55] = true;
			defaultItems[57] = true;
			defaultItems[58] = true;

			// Subscribed last, after the menu exists, so forwarding can start as soon as the
			// object is constructed.
			this.menuImageCmds.CommandFinished += new ImagingTabControl.CommandFinishedDelegate(MenuImageCmdsOnCommandFinished);
		}

		/// <summary>
		/// Hides four entries while FilesTabActive is true and shows them otherwise: Crop by
		/// Selection [2][1], Split [7][0], Red Eye [10] and Clone [17]. The casts to IconMenuItem
		/// rely on every entry having been created as one in the constructor.
		/// </summary>
		public void UpdateView()
		{
			// Read once, so all four entries are switched from the same value.
			bool switchFilesTabActive = menuImageCmds.FilesTabActive;

			((IconMenuItem)this.menuItem.MenuItems[2].MenuItems[1]).Available = ! switchFilesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[7].MenuItems[0]).Available = ! switchFilesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[10]).Available = ! switchFilesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[17]).Available = ! switchFilesTabActive;
		}

		private void MenuImageInformation(Object obj, EventArgs ea)
		{
			menuImageCmds.ShowImageInfo();
		}

		private void MenuImageCropAuto(Object obj, EventArgs ea)
		{
			// The same CropImageCommand class serves both crop entries; true here selects
			// automatic cropping, false in the next handler crops to the current selection.
			menuImageCmds.DoImageCommand(new CropImageCommand(true));
		}

		private void MenuImageCropSelection(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new CropImageCommand(false));
		}

		private void MenuImageAddRemoveBorders(Object obj, EventArgs ea)
		{
			// Borders reuse ResizeImageCommand with true; the Resize entry passes false to the
			// same class.
			menuImageCmds.DoImageCommand(new ResizeImageCommand(true));
		}

		private void MenuImageRotateClockwise(Object obj, EventArgs ea)
		{
			// Each fixed rotation or flip passes a RotateFlipType together with MainClass.Language
			// and true, for example Rotate90FlipNone for clockwise and Rotate270FlipNone (270°
			// clockwise) for counter-clockwise.
			menuImageCmds.DoImageCommand(new RotateFlipImageCommand(MainClass.Language,RotateFlipType.Rotate90FlipNone,true));
		}

		private void MenuImageRotateCounterClockwise(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new RotateFlipImageCommand(MainClass.Language,RotateFlipType.Rotate270FlipNone,true));
		}

		private void MenuImageRotateCustom(Object obj, EventArgs ea)
		{
			// This overload gets no RotateFlipType, unlike the fixed rotations and flips.
			menuImageCmds.DoImageCommand(new RotateFlipImageCommand(MainClass.Language,true));
		}

		private void MenuImageFlipHorizontal(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new RotateFlipImageCommand(MainClass.Language,RotateFlipType.RotateNoneFlipX,true));
		}

		private void MenuImageFlipVertical(Object obj, EventArgs ea)
		{
			// Rotate180FlipX has the same enum value as RotateNoneFlipY, so this mirrors the image
			// top to bottom.
			menuImageCmds.DoImageCommand(new RotateFlipImageCommand(MainClass.Language,RotateFlipType.Rotate180FlipX,true));
		}

		private void MenuImageColorBrightnessContrast(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new AdjustBrightnessContrastImageCommand());
		}

		private void MenuImageColorHueSaturationLightness(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new AdjustHSLImageCommand());
		}

		private void MenuImageColorRedGreenBlue(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new AdjustRGBImageCommand());
		}

		private void MenuImageColorGammaCorrection(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new AdjustGammaImageCommand());
		}

		private void MenuImageColorNegative(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new NegativeImageCommand());
		}

		private void MenuImageColorTemperature(Object obj, EventArgs ea)
		{
			// Unlike its neighbours, the command is stored in a local before being handed over;
			// the effect is the same.
			TemperatureImageCommand command = new TemperatureImageCommand();
			menuImageCmds.DoImageCommand(command);
		}

		private void MenuImageColorGreyscale(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new GreyscaleImageCommand());
		}

		private void MenuImageColorSepia(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new AdjustSepiaImageCommand());
		}

		private void MenuImageHistogramCurves(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new CurvesImageCommand());
		}

		private void MenuImageHistogramLevels(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new LevelsImageCommand());
		}

		private void MenuImageChannelsSplit(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new SplitChannelImageCommand());
		}

		private void MenuImageCahnnelsCombine(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new CombineChannelImageCommand());
		}

		private void MenuImageResize(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new ResizeImageCommand(false));
		}

		private void MenuImageThumbnail(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new ThumbnailImageCommand());
		}

		private void MenuImageRedEye(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new RedEyeImageCommand());
		}

		private void MenuImageArithmetic(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageCommand(new ArithmeticImageCommand());
		}

		private void MenuImageShowHistogram(Object obj, EventArgs ea)
		{
			// Histogram and exposure go through DoImageInfoCommand with an ImageInfoCommandType
			// instead of an ImageCommand object.
			menuImageCmds.DoImageInfoCommand(ImageInfoCommandType.Histogram);
		}

		private void MenuImageShowExposure(Object obj, EventArgs ea)
		{
			menuImageCmds.DoImageInfoCommand(ImageInfoCommandType.Exposure);
		}

		private void MenuImageDepth24bpp(Object obj, EventArgs ea)
		{
		}

		private void MenuImageDepth32bpp(Object obj, EventArgs ea)
		{
		}

		private void MenuImageDepth48bpp(Object obj, EventArgs ea)
		{
		}

		private void MenuImageDepth64bpp(Object obj, EventArgs ea)
		{
		}

		private void MenuImageClone(Object obj, EventArgs ea)
		{
			// Cloning needs no command object; the menu hint says the copy opens in a new tab.
			menuImageCmds.DoClone();
		}

		/// <summary>
		/// Relays a finished command from menuImageCmds to this menu's own CommandFinished
		/// subscribers, passing the same ImageCommand through.
		/// </summary>
		private void MenuImageCmdsOnCommandFinished(ImageCommand cmdImage)
		{
			// The null check keeps a command that finishes before anyone subscribes to this menu
			// from throwing NullReferenceException; in that case the notification is dropped.
			if (CommandFinished != null)
			{
				CommandFinished(cmdImage);
			}
		}
	}
}
