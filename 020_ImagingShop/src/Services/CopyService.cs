using System;
using System.IO;
using System.Windows.Forms;

using ImagingShop;
using ImagingShop.Controls;
using ImagingShop.Commands;

using CommandInterface;

namespace ImagingShop.Services
{
	/// <summary>
	/// Spouští se v rámci JobProgressDialogu.
	/// </summary>
	public sealed class CopyService : Job
	{
		private const string CLASS_NAME = "CopyService";

		private IWin32Window parentForm;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public CopyService(IWin32Window parentFrm)
		{
			parentForm = parentFrm;
		}

		/// <summary>
		/// Kontroluje, zdali nejsou <srcDir> a <destDir> stejné, popřípadě zdali není <destDir> jakožto podadresář
		/// <srcDir>.
		/// </summary>
		public bool CanCopyMove(string srcDir, string destDir, ref string message)
		{
			// normalizace na malá písmena atd.
			srcDir = FoldCase(srcDir.Replace("\\\\", "\\"));
			// Folders are compared case-insensitively where the file system is (Windows).
			if(srcDir[srcDir.Length - 1] == Path.DirectorySeparatorChar)
				srcDir = srcDir.Remove(srcDir.Length - 1, 1);

			destDir = FoldCase(destDir.Replace("\\\\", "\\"));
			if(destDir[destDir.Length - 1] == Path.DirectorySeparatorChar)
				destDir = destDir.Remove(destDir.Length - 1, 1);

			// cíl je nadřazený adresář zdroje nebo leží uvnitř zdroje (a whole folder name: "a" holds "a\b", not "ab")
			if(destDir == Path.GetDirectoryName(srcDir) || (destDir + Path.DirectorySeparatorChar).IndexOf(srcDir + Path.DirectorySeparatorChar) == 0)
			{
				message = MainClass.Language.Translate("Cannot copy file(s) over itself.", CLASS_NAME);
				return false;
			}

			return true;
		}

		/// <summary>
		/// A name as the file system compares it: lowercase where names ignore case (Windows),
		/// unchanged where "a.jpg" and "A.jpg" are two files (Unix).
		/// </summary>
		private static string FoldCase(string name)
		{
			return Path.DirectorySeparatorChar == '\\' ? name.ToLower() : name;
		}

		/// <summary>
		/// Skutečný postup při zpracování úlohy. Spustí ji PerformStart().
		/// </summary>
		protected override void Run()
		{
			// Runs only for a FileCommand payload; anything else ends without reporting finish.
			if(spea == null || spea.Data == null || !(spea.Data is FileCommand))
				return;

			// zdroj je soubor poslední spuštěné úlohy
			FileCommand data = (FileCommand) spea.Data;

			PerformShowProgress(0, 1, MainClass.Language.Translate("Counting files...", CLASS_NAME));

			int processedFiles = 0;
			int totalFiles = 0;

			// načítání informací o zdroji
			for(int i=0; i<data.Source.Length; i++)
			{
				if(CheckStop())
					break;

				// Folders are counted recursively; a file counts as one.
				if(data.Source[i].Directory)
					CountFiles(data.Source[i].Path, ref totalFiles);
				else
					totalFiles++;
			}

			// samotné kopírování nebo přesun
			try
			{
				string title = (data.Move ? MainClass.Language.Translate("Moving", CLASS_NAME) : MainClass.Language.Translate("Copying", CLASS_NAME));
				string foot = MainClass.Language.Translate("files...", CLASS_NAME);
				string message = title + " " + foot;

				// zvednutí z metody, při jednom zpracované cyklu operace je možné ustanovit stav
				OverwriteMode overwriteMode = OverwriteMode.None;
				CopyMoveRestriction restriction = CopyMoveRestriction.No;

				CopyMoveDirectory(data.Destination, data.Source, ref processedFiles, totalFiles, message, ref overwriteMode, ref restriction, data.Move);
			}catch(IOException ioE)
			{
				MainClass.Msg.Show(this, ioE);
			}

			PerformFinish(true);
		}

		/// <summary>
		/// Spočítá soubory v adresáři <dir>. Rekurze zahrnuje i podadresáře. 
		/// </summary>
		private void CountFiles(string dir, ref int totalFiles)
		{
			if(CheckStop())
				return;

			totalFiles += Directory.GetFiles(dir).Length;
			
			string[] subDirectories = Directory.GetDirectories(dir);
			foreach(string subDirectory in subDirectories)
			{
				if(CheckStop())
					break;
				CountFiles(subDirectory, ref totalFiles);
			}
		}

		/// <summary>
		/// Není-li zdrojový soubor v <dest>, bude v něm kopírován. Pokud zde existuje, je volán dialog starostí o to,
		/// co se souborem vyplnit.
		/// </summary>
		/// <param name="dest">Cíl.</param>
		/// <param name="src">Zdroj</param>
		/// <param name="processedFiles">Počet aktuální počet zkopírovaných souborů.</param>
		/// <param name="totalFiles">Celkový počet souborů časti, které se mají kopírovat.</param>
		/// <param name="ovrMode">Režim přepisování souborů se určuje v dialogu, zde je pouze zvednut.</param>
		private void CopyMoveDirectory(string dest, FileItem[] src, ref int processedFiles, int totalFiles, string message, 
			ref OverwriteMode ovrMode, ref CopyMoveRestriction restriction, bool move)
		{
			// pokud je <overwriteMode> Cancel, jedná se o událost ze starých cyklů
			if(ovrMode == OverwriteMode.Cancel)
				return;

			// zprostředkování poslední nastavení hodnoty <dest>
			if(dest[dest.Length - 1] == Path.DirectorySeparatorChar)
				dest = dest.Remove(dest.Length - 1, 1);

			// naplnění <dest1[]> nalezenými soubory v adresáři
			string[] sub1File = Directory.GetFiles(dest);
			// Names in the target are case-folded (FoldCase) and sorted so BinarySearch can find
			// collisions as the file system sees them.
			string[] sub1Dir  = Directory.GetDirectories(dest);

			// naplnění <sub1[]> všemi restřelenci v <dest1[]>
			string[] sub1 = new string[sub1File.Length + sub1Dir.Length];
			int i;
			for(i=0; i<sub1File.Length; i++)
				sub1[i] = sub1File[i];

			// Folder names are appended after the file names in the same array; sub1Dir separately
			// tells whether a hit is a folder.
			int bar = sub1File.Length;
			for(int j=0; bar<sub1File.Length + sub1Dir.Length; j++, bar++)
				sub1[bar] = sub1Dir[j];

			// převod všech položek na lowercase
			for(i=0; i<sub1Dir.Length; i++)
				sub1Dir[i] = FoldCase(Path.GetFileName(sub1Dir[i]));
			for(i=0; i<sub1.Length; i++)
				sub1[i] = FoldCase(Path.GetFileName(sub1[i]));

			// setřídění pro binární vyhledávání
			Array.Sort(sub1Dir);
			Array.Sort(sub1);
			

			// postupně kopíruji nalezene zdroje na místo určení
			for(int j=0; j<src.Length; j++)
			{
				if(CheckStop())
					return;

				// pokud se jedná o neexistující adresář, neprovádí se nic...
				if(src[j].Directory && !Directory.Exists(src[j].Path))
					continue;

				// a samotná kontrola - jestli se nejedná o neexistující soubor
				if(!src[j].Directory && !File.Exists(src[j].Path))
				{
					// A missing file still counts as processed so progress can reach totalFiles; a
					// missing folder was never counted.
					processedFiles++;
					continue;
				}

				// na adresu, která je plně kvalifikovaná
				string currF = src[j].Path;
				// samotný název zdroje
				string currA = Path.GetFileName(src[j].Path);
				string dir   = Path.Combine(dest, currA);

				// provést binární vyhledávání
				int res = Array.BinarySearch(sub1, FoldCase(currA));

				// znamená to, že byl nalezen stejný název na stejné destinaci
				if(res >= 0 && res < sub1.Length)
				{
					string newFile = "";
					ImagingShop.Controls.FileInfo src1 = new ImagingShop.Controls.FileInfo(src[j].Path, src[j].Directory);

					// jedná se o scénář, kdy jsou nastavovány atributy při kolizi souborů
					// napřed je zjištěno, zdali nejsou srovnávány vůči výsledku
					int rez = Array.BinarySearch(sub1Dir, sub1[res]);
					bool dir1 = (rez >= 0 && rez < sub1Dir.Length);

					ImagingShop.Controls.FileInfo ovr = new ImagingShop.Controls.FileInfo(Path.Combine(dest, sub1[res]), dir1);

					// The dialog is shown only for modes that apply to one item; the "All" modes
					// reuse the earlier answer without asking.
					if(ovrMode == OverwriteMode.None || ovrMode == OverwriteMode.Skip || ovrMode == OverwriteMode.Overwrite || ovrMode == OverwriteMode.Rename)
					{
						FileExistsDialog fed = new FileExistsDialog(currA, dest,  src1.ToString(), ovr.ToString(), src[j].Directory);
						fed.ShowDialog(parentForm);

						ovrMode = fed.OverwriteMode;
						restriction = fed.Restriction;
						newFile = fed.NewName;

						fed.Dispose();
					}

					// Cancel stays in ovrMode, so every caller up the recursion returns at its
					// first check.
					if(ovrMode == OverwriteMode.Cancel)
						break;

					// obecná kontrola      (parametr CopyMody xxxAll zachovávají hodnotu, kdežto kolizní např. nikoliv)
					if(ovrMode == OverwriteMode.Skip || ovrMode == OverwriteMode.SkipAll)
						continue;
					// scénář, kdy se vytváří restrikce pro overwrite
					if(ovrMode == OverwriteMode.Overwrite || ovrMode == OverwriteMode.OverwriteAll)
					{
						// jsou příslušné podmínky dle nastaveni <restriction>
						if(restriction != CopyMoveRestriction.No)
						{
							switch(restriction)
							{
								// jedná se o starsi soubory
								case CopyMoveRestriction.Older:
									// Older: continues only when the source was created later than
									// the existing item.
									if(src1.CreationTime <= ovr.CreationTime)
										continue;
									break;
								// jedná se o novější soubory
								case CopyMoveRestriction.Newer:
									// Newer: continues only when the source was created earlier
									// than the existing item.
									if(src1.CreationTime >= ovr.CreationTime)
										continue;
									break;
								// jedná se o menší soubory
								case CopyMoveRestriction.Smaller:
									// Smaller: continues only when the source is larger than the
									// existing item.
									if(src1.Length <= ovr.Length)
										continue;
									break;
								// jedná se o větší soubory
								case CopyMoveRestriction.Larger:
									// Larger: continues only when the source is smaller than the
									// existing item.
									if(src1.Length >= ovr.Length)
										continue;
									break;
							}
						}
					}

					// The new name comes from the dialog, which is always shown when the mode is
					// Rename.
					if(ovrMode == OverwriteMode.Rename)
						dir = Path.Combine(dest, newFile);
				}

				if(move)
				{
					if(src[j].Directory)
					{
						// A folder moved onto an existing folder is merged item by item. The
						// source folder is removed only if it ends up empty, for example when
						// items were skipped.
						if(Directory.Exists(dir))
						{
							string[] currAr1 = Directory.GetFiles(currF);
							string[] currAr2 = Directory.GetDirectories(currF);

							FileItem[] cAr = new FileItem[currAr1.Length + currAr2.Length];
							for(i=0; i<currAr1.Length; i++)
								cAr[i]= new FileItem(currAr1[i], false);

							int count = currAr1.Length;
							for(int bar1=0; count<currAr1.Length + currAr2.Length; bar1++, count++)
								cAr[count]= new FileItem(currAr2[bar1], true);

							CopyMoveDirectory(dir, cAr, ref processedFiles, totalFiles, message, ref ovrMode, ref restriction, move);

							if(Directory.GetFiles(currF).Length + Directory.GetDirectories(currF).Length == 0)
								Directory.Delete(currF);
						}else
							Directory.Move(currF, dir);
					}else	// jedná se o soubor
					{
						// pokud je přemísťován soubor, ohledně metody File.Move() je pokoušen
						// problém "cannot create an already existing file", proto je zde tato kontrola
						if(File.Exists(dir))
							File.Delete(dir);

						// je nutné použít File.Move(), protože pokud budou adresáře kopírovány, některé zůstanou prázdné
						// nehledě na názvy (vytvoří se pár vzájemně si odpovídajících nových)
						File.Move(currF, dir);

						processedFiles++;
					}
				}else{
					if(src[j].Directory)
					{
						Directory.CreateDirectory(dir);

						string[] currAr1 = Directory.GetFiles(currF);
						string[] currAr2 = Directory.GetDirectories(currF);

						FileItem[] cAr = new FileItem[currAr1.Length + currAr2.Length];
						for(i=0; i<currAr1.Length; i++)
							cAr[i]= new FileItem(currAr1[i], false);

						int count = currAr1.Length;
						for(int bar1=0; count<currAr1.Length + currAr2.Length; bar1++, count++)
							cAr[count] = new FileItem(currAr2[bar1], true);

						CopyMoveDirectory(dir, cAr, ref processedFiles, totalFiles, message, ref ovrMode, ref restriction, move);
					}else{
						// Copy overwrites, because collisions have already been settled above.
						File.Copy(currF, dir, true);
						processedFiles++;
					}
				}

				// Progress is reported after each top-level item, with its name appended to the
				// message.
				PerformShowProgress(processedFiles, totalFiles, message + " (" + currA + ")");
			}
		}
	}
}
