/*
 * Runs a batch job over parallel input and output path arrays taken from the job's start
 * arguments. ProcessFiles handles image, script and lossless-rotation commands only: it converts
 * RAW files, copies or moves files under new names, merges several inputs into one output, rotates
 * losslessly, or loads, processes and saves each file. When Delete is set, it then removes the
 * inputs. Run reports the finish however ProcessFiles ends. Errors are shown to the user, who is
 * usually asked whether to abort the remaining files.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using CommandInterface;
using ImagingShop.Commands;

namespace ImagingShop.Services {
	/// <summary>
	/// Holds the settings for one batch. InputFiles and OutputFiles are read with the same index,
	/// so OutputFiles must be at least as long as InputFiles in the renaming and per-file paths.
	/// </summary>
	public sealed class FileProcessorData {
		#region " Instance Fields "

		private ICommand cmd;
		private ConversionInfo conversionInfo;
		/// <summary>
		/// When set, ProcessFiles asks for confirmation if any output file already exists.
		/// </summary>
		private bool askDelete;
		/// <summary>
		/// With processing and conversion both false, files are only copied or moved. Delete
		/// selects move over copy and enables removal of the inputs afterwards.
		/// </summary>
		private bool processing,conversion,delete;
		private string[] inputFiles,outputFiles;

		#endregion

		#region " Properties "

		public string[] InputFiles {
			get {
				return inputFiles;
			}
		}
		public string[] OutputFiles {
			get {
				return outputFiles;
			}
		}
		public bool Processing {
			get {
				return processing;
			}
		}
		public ICommand Cmd {
			get {
				return cmd;
			}
		}
		public bool Conversion {
			get {
				return conversion;
			}
		}
		public ConversionInfo ConversionInfo {
			get {
				return conversionInfo;
			}
		}
		public bool Delete {
			get {
				return delete;
			}
		}
		public bool AskDelete {
			get {
				return askDelete;
			}
		}

		#endregion

		#region " Constructors "

		public FileProcessorData(string[] inputFiles,string[] outputFiles,bool processing,ICommand cmd,bool conversion,ConversionInfo conversionInfo,bool delete,bool askDelete) {
			this.inputFiles=inputFiles;
			this.outputFiles=outputFiles;
			this.processing=processing;
			this.cmd=cmd;
			this.conversion=conversion;
			this.conversionInfo=conversionInfo;
			this.delete=delete;
			this.askDelete=askDelete;
		}

		#endregion
	}

	/// <summary>
	/// Provides methods for batch processing.
	/// </summary>
	public sealed class FileProcessor:Job {
		#region " Constant Fields "

		private const string CLASS_NAME="FileProcessor";
		private const string MSG_ABORT="Abort batch processing?";

		#endregion

		#region " Methods "

		///////////////////////////////
		// BATCH PROCESSING
		///////////////////////////////
		protected override void Run() {
			// With no FileProcessorData, nothing is processed, but the finish is still reported
			// below.
			if(spea!=null && spea.Data!=null && spea.Data is FileProcessorData) {
				FileProcessorData data=((FileProcessorData)spea.Data);
				ProcessFiles(data);
			}
			// Reached after early returns too, including an abort or a stop.
			PerformFinish(true);
		}
		private void ProcessFiles(FileProcessorData data) {
			if(data.Cmd!=null) {
				// Any other command type returns without touching files.
				if(data.Cmd is ImageCommand || data.Cmd is ImagingShop.Commands.ScriptCommand || data.Cmd is ImagingShop.Commands.LosslessRotationCommand) {
					bool hasoutputfiles=false;
					// Empty entries are not output paths. The per-file loop skips their inputs
					// too.
					foreach(string outputfile in data.OutputFiles) {
						if(outputfile!="" && File.Exists(outputfile)) {
							hasoutputfiles=true;
						}
					}
					// The question is asked only when AskDelete is set and an output exists. Any
					// answer other than No proceeds.
					if(!data.AskDelete || !hasoutputfiles || MainClass.Msg.Show(this,"Some files will be overwritten. Proceed batch processing?",MsgType.Question,CLASS_NAME)!=DialogResult.No) {
						// RAW branch: only the script's first command is passed to ConvertRaw,
						// together with each input path. OutputFiles is not used here.
						if(data.Cmd is ImagingShop.Commands.ScriptCommand
							&& ((ImagingShop.Commands.ScriptCommand)data.Cmd).Commands!=null
							&& ((ImagingShop.Commands.ScriptCommand)data.Cmd).Commands.Length>0
							&& ((ImagingShop.Commands.ScriptCommand)data.Cmd).Commands[0] is ImagingShop.Commands.RawConversionCommand) {
							string text=MainClass.Language.Translate("Converting from RAW...",CLASS_NAME);
							Services.RawService raw=new Services.RawService();
							ImagingShop.Commands.RawConversionCommand rawCmd=(ImagingShop.Commands.RawConversionCommand)((ImagingShop.Commands.ScriptCommand)data.Cmd).Commands[0];
							for(int i=0;i<data.InputFiles.Length;i++) {
								// The counter is zero-based, so three files show 0 / 3, 1 / 3 and
								// 2 / 3.
								PerformShowProgress(i,data.InputFiles.Length,text+" ( "+i.ToString()+" / "+data.InputFiles.Length.ToString()+" )");
								try {
									raw.ConvertRaw(data.InputFiles[i],rawCmd);
								} catch(ServiceException servicesex) {
									MainClass.Msg.Show(this,servicesex);
									return;
								} catch(Exception ex) {
									// On the last file there is nothing left to abort, so the
									// error is only shown. Otherwise Yes aborts and any other
									// answer continues.
									if(i==(data.InputFiles.Length-1)) {
										MainClass.Msg.Show(this,ex);
									} else {
										if(MainClass.Msg.Show(this,ex.Message+"\n"+MainClass.Language.Translate(MSG_ABORT,CLASS_NAME),MsgType.Question)==DialogResult.Yes) {
											return;
										}
									}
								}
							}
							raw=null;
						} else {
							if(!data.Processing && !data.Conversion) {
								string text=MainClass.Language.Translate("Renaming files...",CLASS_NAME);
								for(int i=0;i<data.InputFiles.Length;i++) {
									PerformShowProgress(i,data.InputFiles.Length,text+" ( "+i.ToString()+" / "+data.InputFiles.Length.ToString()+" )");
									// Paths are compared as the file system tells files apart
									// (RenamingService.SamePath). Without this, moving a file onto
									// itself would first delete it below.
									if(!RenamingService.SamePath(data.InputFiles[i],data.OutputFiles[i])) {
										try {
											// A move first deletes an existing target. File.Copy
											// is called without overwrite, so it throws if the
											// target exists.
											if(data.Delete) {
												if(File.Exists(data.OutputFiles[i])) File.Delete(data.OutputFiles[i]);
												File.Move(data.InputFiles[i],data.OutputFiles[i]);
											} else {
												File.Copy(data.InputFiles[i],data.OutputFiles[i]);
											}
										} catch(Exception ex) {
											if(i==(data.InputFiles.Length-1)) {
												MainClass.Msg.Show(this,ex);
											} else {
												if(MainClass.Msg.Show(this,ex.Message+"\n"+MainClass.Language.Translate(MSG_ABORT,CLASS_NAME),MsgType.Question)==DialogResult.Yes) {
													return;
												}
											}
										}
									}
								}
							} else {
								ImageProcessorData ipdata=null;
								ImageProcessor imgproc=null;
								ViewerControls.LosslessRewriter lwr=null;
								Services.PictureIOService picSv=null;
								// * Image command
								if(data.Cmd is ImageCommandMultiInput) {
									// Every input is loaded up front, because the command takes
									// all the bitmaps at once.
									Bitmap[] bmps=new Bitmap[data.InputFiles.Length];
									for(int i=0;i<data.InputFiles.Length;i++) {
										PerformShowProgress(i,data.InputFiles.Length,MainClass.Language.Translate("Loading image",CLASS_NAME)+" #"+i.ToString());
										Image tmpimage=ViewerControls.SafeLoader.LoadImage(data.InputFiles[i],true);
										// On a failed load or a stop, the bitmaps loaded so far
										// (indices 0 to i-1) are disposed before returning.
										if(tmpimage==null || CheckStop()) {
											if(tmpimage==null) MainClass.Msg.Show(this,"At least one image could not be loaded.",MsgType.Error,CLASS_NAME);
											for(int d=0;d<i;d++) {
												bmps[d].Dispose();
											}
											return;
										} else {
											bmps[i]=(Bitmap)tmpimage;
										}
									}
									ipdata=new ImageProcessorData(data.Cmd,bmps);
									imgproc=new ImageProcessor();
									// Forwards the processor's progress and its stop polling to
									// this job.
									imgproc.ShowProgress+=new ShowProgressEventHandler(ImageProcessorOnShowProgress);
									imgproc.CheckStopEvent+=new CheckStopDelegate(ImageProcessorOnCheckStop);
									try {
										imgproc.Start(ipdata);
									} catch(Exception ex) {
										MainClass.Msg.Show(this,ex);
										return;
									}
									// The result is read from Bitmaps[0] and saved only to
									// OutputFiles[0]. The return after saving skips the delete
									// step.
									if(ipdata.Bitmaps[0]==null) return;
									Pictures.Picture picture=new Pictures.Picture();
									picture.Bitmap=ipdata.Bitmaps[0];
									picSv=new Services.PictureIOService();
									picSv.SavePicture(picture,data.OutputFiles[0],data.Conversion,data.ConversionInfo,false);
									picture.Dispose();
									return;
								} else if(data.Cmd is ImagingShop.Commands.LosslessRotationCommand) {
									lwr=new ViewerControls.LosslessRewriter(MainClass.Language);
								} else {
									// A single ImageProcessorData is reused for every file, with
									// its bitmap replaced each pass. Only the stop handler is
									// wired here, so progress comes from this loop alone.
									ipdata=new ImageProcessorData(data.Cmd,null);
									imgproc=new ImageProcessor();
									picSv=new Services.PictureIOService();
									imgproc.CheckStopEvent+=new CheckStopDelegate(ImageProcessorOnCheckStop);
								}
								for(int i=0;i<data.InputFiles.Length;i++) {
									if(data.OutputFiles[i]!="") {
										if(CheckStop()) {
											return;
										}
										// The message uses the zero-based index, for example
										// "Processing file 0 of 3...".
										string text=MainClass.Language.Translate("Processing file",CLASS_NAME)+" "+i.ToString()+" "+MainClass.Language.Translate("of",CLASS_NAME)+" "+data.InputFiles.Length.ToString()+"...";
										PerformShowProgress(i,data.InputFiles.Length,text);
										if(data.Cmd is ImagingShop.Commands.LosslessRotationCommand) {
											ViewerControls.LosslessRewriterData lwrdata=new ViewerControls.LosslessRewriterData(new string[] { data.InputFiles[i] },new string[] { data.OutputFiles[i] },((ImagingShop.Commands.LosslessRotationCommand)data.Cmd).Clockwise);
											lwr.Start(lwrdata);
											// The rewriter reports failure through message, and a
											// non-empty message offers to abort.
											if(!lwrdata.message.Equals(String.Empty)) {
												string msg=lwrdata.message+"\n"+MainClass.Language.Translate(MSG_ABORT,CLASS_NAME);
												if(MainClass.Msg.Show(this,msg,MsgType.Question).Equals(DialogResult.Yes)) {
													return;
												}
											}
										} else {
											try {
												PropertyItem[] propertyItems=null;
												SizeF resolution=SizeF.Empty;
												// A fresh one-element array each pass lets the
												// finally block dispose only this file's bitmap.
												ipdata.Bitmaps=new Bitmap[1];
												// The property items and resolution read here are
												// copied onto the saved picture.
												ipdata.Bitmaps[0]=picSv.LoadBitmap(data.InputFiles[i],ref propertyItems,ref resolution);
												ipdata.Path=data.InputFiles[i];
												imgproc.Start(ipdata);													
												Pictures.Picture p=new Pictures.Picture();
												p.Bitmap=ipdata.Bitmaps[0];
												p.PropertyItems=propertyItems;
												p.Resolution=resolution;
												picSv.SavePicture(p,data.OutputFiles[i],data.Conversion,data.ConversionInfo,false);
												p.Dispose();
											} catch(Exception ex) {
												// Unlike the other loops, this one asks even on the
												// last file.
												if(MainClass.Msg.Show(this,ex.Message+"\n"+MainClass.Language.Translate(MSG_ABORT,CLASS_NAME),MsgType.Question)==DialogResult.Yes) {
													return;
												}
											} finally {
												if(ipdata.Bitmaps!=null && ipdata.Bitmaps[0]!=null) {
													ipdata.Bitmaps[0].Dispose();
												}
											}
										}
									}
								}
							}
							// Early returns above, a stop among them, skip this step. Inputs whose
							// path equals their output are kept, and delete failures are ignored.
							if(data.Delete) {
								for(int i=0;i<data.InputFiles.Length;i++) {
									if(File.Exists(data.InputFiles[i]) && !RenamingService.SamePath(data.InputFiles[i],data.OutputFiles[i])) {
										try {
											File.Delete(data.InputFiles[i]);
										} catch {}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Relays progress from ImageProcessor as this job's progress.
		/// </summary>
		private void ImageProcessorOnShowProgress(object obj,ShowProgressEventArgs spea) {
			PerformShowProgress(spea.Covered,spea.Total,spea.Message);
		}
		/// <summary>
		/// Lets ImageProcessor poll this job's stop request.
		/// </summary>
		private bool ImageProcessorOnCheckStop() {
			return CheckStop();
		}

		#endregion
	}
}
