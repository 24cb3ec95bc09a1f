/*
 * Works on the metadata records of the database service in two ways. GetDBItems reads the size and
 * creation time of every record and returns them sorted from oldest to newest. Run, as a job,
 * deletes either the records whose file is gone from disk or the records created before a given
 * time, choosing by the DatabaseManagerData passed in. It reports progress and checks for stop
 * requests after each record.
 */
using System;
using System.Collections;
using System.IO;
using AppInfo;

namespace ImagingShop.Services {
    /// <summary>
    /// Items are ordered only by date; two items with the same date compare equal whatever their
    /// size.
    /// </summary>
    public sealed class DBItem : IComparable {
        private long size;
        private long date;

        public long Size { get { return size; } }
        public long Date { get { return date; } }

        public DBItem(long size, long date) {
            this.size = size;
            this.date = date;
        }

        public int CompareTo(object obj) { return date.CompareTo(((DBItem) obj).date); }
    }

    /// <summary>
    /// The constructor used decides the branch Run takes: the bool one sets the orphan flag, while
    /// the long one leaves it false and supplies the cut-off time in ticks.
    /// </summary>
    public sealed class DatabaseManagerData {
        private bool removeOrphans;
        private long earliestDate;

        public bool RemoveOrphans { get { return removeOrphans; } }
        public long EarliestDate { get { return earliestDate; } }

        public DatabaseManagerData(bool removeOrphans) {
            this.earliestDate = DateTime.MaxValue.Ticks;
            this.removeOrphans = removeOrphans;
        }

        public DatabaseManagerData(long earliestDate) {
            this.earliestDate = DateTime.MaxValue.Ticks;
            this.earliestDate = earliestDate;
        }
    }

    public sealed class DatabaseManager : CommandInterface.Job {
        public DBItem[] GetDBItems() {
            DBService dbService = MainClass.DBService;

            ArrayList mcs = dbService.GetMetadata(new TagKey[] {TagKey.FileCreationTime, TagKey.FileSize}, string.Empty);

            // A null result from the service is passed on as null, not as an empty array.
            if (mcs == null) return null;

            DBItem[] items = new DBItem[mcs.Count];

            for (int i = 0; i < mcs.Count; i++) {
                MetadataCollection mc = (MetadataCollection) mcs[i];
                items[i] = new DBItem(Convert.ToInt64(mc.GetTag(TagKey.FileSize).Data), Convert.ToInt64(mc.GetTag(TagKey.FileCreationTime).Data));
            }

            // Uses CompareTo, so the oldest creation time comes first.
            Array.Sort(items);

            return items;
        }

        protected override void Run()
        {			
			// Without a DatabaseManagerData the job returns at once, without reporting completion.
			if (spea.Data == null || !(spea.Data is DatabaseManagerData))
			{
				return;
			}
			
			DatabaseManagerData dbdata = (DatabaseManagerData) spea.Data;
			
			ArrayList mcs = null;			

			if (dbdata.RemoveOrphans)
			{
				mcs = MainClass.DBService.GetMetadata(new TagKey[] {TagKey.VolumeSerialNumber, TagKey.DirectoryHash, TagKey.FileCreationTime, TagKey.FileWriteTime, TagKey.FilePath, TagKey.FileName, TagKey.FileExtension}, string.Empty);
				spea.Total = mcs.Count;					
				for (int i = 0; i < mcs.Count; i++)
				{
					MetadataCollection mc = (MetadataCollection) mcs[i];	
					
					try 
					{
						// Folder, name and extension are joined as stored, without adding
						// separators.
						string path = (string) mc.GetTag(TagKey.FilePath).Data + (string) mc.GetTag(TagKey.FileName).Data + (string) mc.GetTag(TagKey.FileExtension).Data;
						
						// Only records whose file is missing are deleted; a record that fails to
						// read or delete is skipped by the empty catch and the loop goes on.
						if (!File.Exists(path)) 
						{
							mc.Action = MetadataCollectionAction.Delete;
							MainClass.DBService.UpdateMetadata(mc);						
						}
					}
					catch {}				
					
					// A stop request ends the loop after the current record; the finish call below
					// is still made.
					if (base.CheckStop()) break;					
					base.PerformShowProgress(i, spea.Total, string.Empty);
				}
			}
			else
			{
				// The filter selects records whose creation time is below EarliestDate, so every
				// record created before that cut-off is deleted.
				mcs = MainClass.DBService.GetMetadata(new TagKey[] {TagKey.VolumeSerialNumber, TagKey.DirectoryHash, TagKey.FileName, TagKey.FileExtension, TagKey.FileCreationTime, TagKey.FileWriteTime} , TagKey.FileCreationTime.ToString() + " < " + dbdata.EarliestDate.ToString());
				spea.Total = mcs.Count;
				for (int i = 0; i < mcs.Count; i++)
				{
					MetadataCollection mc = (MetadataCollection) mcs[i];
					mc.Action = MetadataCollectionAction.Delete;
					MainClass.DBService.UpdateMetadata(mc);
					if (base.CheckStop()) break;
					base.PerformShowProgress(i, spea.Total, string.Empty);
				}
			}
			
			// Reached after a full pass or a stop, in both branches.
			base.PerformFinish(true);
        }
	}
}
