using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

using CommandInterface;

using Finisar.SQLite;

namespace ImagingShop.Services
{
	#region DBService
	/// <summary>
	/// Service for working with database.
	/// </summary>
	public sealed class DBService : Control
	{
		#region Constants
		public const string TABLE_IMAGES = "Images";							// the table containing metadata
		
		#region Private
		private const string CLASS_NAME = "DBService";
		/// <summary>
		/// Database filename
		/// The DB file will contain the current version, i.e.: ImagingShop.Images.132.db
		/// </summary>
		private const string FILE_DB_NAME = "ImagingShop.Images";
		private const string FILE_DB_EXTENSION = ".db";
		#endregion
		
		#region Messages
		//Confirm database removal.
		private const string MSG_DELETE_DB = "Delete photo database?";
		#endregion
		#endregion
		
		#region Private fields
		private SQLiteConnection connection;
		#endregion
		
		#region Public properties
		/// <summary>
		/// Path to the database file
		/// </summary>
		public string PathDB
		{
			get
			{
				string filename = FILE_DB_NAME + "." +
				                                        "1.32".Replace(".","") + FILE_DB_EXTENSION;
				// Example: with the name and extension above, the file is
				// <LocalApplicationData>\ImagingShop\ImagingShop.Images.132.db, a folder the user can write,
				// joined with the system's separator for Path.GetDirectoryName and SQLite.
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ImagingShop"), filename); 
			}
		}
		private bool NewDB
		{
			get
			{
				return !File.Exists(PathDB); // database doesn't exist
			}
		}
		private string ConnectionString
		{
			get
			{
				return "Data Source=" + PathDB +
				        ";New=" + NewDB + ";Version=3;UTF8Encoding=True";
			}
		}
		#endregion
		
		#region Delegates
		private delegate void FinalizeDelegate();
		private delegate ArrayList GetMetadataDelegate(AppInfo.TagKey[] columns, string condition);
		private delegate void UpdateMetadataDelegate(MetadataCollection tags);
		#endregion
		
		#region Constructors
		public DBService()
		{
			
		}
		#endregion

		#region Methods
		#region Interface for service
		/// <summary>
		/// Initialize service.
		/// </summary>
		public void InitializeService()
		{
			// condition for new base
			bool newDB = NewDB;
			
			// Check if an existing DB file is empty:
			string pathDB = this.PathDB;
			if(!newDB) 
			{
				FileInfo info = new FileInfo(pathDB);
				// A zero-length file is treated like a missing one, so the table and indexes get
				// created in it.
				if(info.Length == 0)
					newDB = true;
				info = null;
			}
			
			// Make sure the target directory exists
			string pathDir = Path.GetDirectoryName(pathDB);
			if(!Directory.Exists(pathDir))
				Directory.CreateDirectory(pathDir);
			
			// ConnectionString reads NewDB again, so New= is false for an existing empty file. The
			// CREATE statements below still run for that file.
			connection = new SQLiteConnection(ConnectionString);
			connection.Open();
			
			if(newDB) 
			{
				SQLiteCommand command = connection.CreateCommand();
				string text = "CREATE TABLE IF NOT EXISTS " + TABLE_IMAGES + " (";
				
				MetadataTranslationItem item;
				// The column names are the TagKey enum names, and GetMetadata reads the columns
				// back by these same names.
				foreach(int key in MetadataService.TranslationTable.SupportedTags) 
				{
					item = (MetadataTranslationItem)MetadataService.TranslationTable[key];
					text += ((AppInfo.TagKey)key).ToString() + " " + item.DBType.ToString() + ",";
				}
				
				// Removes the last comma. This assumes at least one supported tag; with none, the
				// "(" would be removed.
				text = text.Remove(text.Length-1, 1) + ")";
				command.CommandText = text;
				command.ExecuteNonQuery();
				
				// Create index hints to speed up the queries
				command.CommandText = "CREATE INDEX IF NOT EXISTS VolumeSerialNumbers "
										+ "ON Images (" + AppInfo.TagKey.VolumeSerialNumber.ToString() + ")";
				command.ExecuteNonQuery();
				
				command.CommandText = "CREATE INDEX IF NOT EXISTS DirectoryHashes "
										+ "ON Images (" + AppInfo.TagKey.DirectoryHash.ToString() + ")";
				command.ExecuteNonQuery();
				
				command.Dispose();
			}
		}
		
		/// <summary>
		/// Select data from base.
		/// </summary>
		/// <param name="columns">Collum keys list. Send null or empty to fetch all columns.</param>
		/// <param name="condition">Filter</param>
		/// <returns>List of metadata collections for each image</returns>
		// The one connection serves the loader thread and the UI thread (a control without a
		// handle invokes nothing), so its users take turns.
		[MethodImpl(MethodImplOptions.Synchronized)]
		public ArrayList GetMetadata(AppInfo.TagKey[] columns, string condition) 
		{
			// Calls from another thread run on the thread that owns this control, once it has a
			// handle.
			if(InvokeRequired)
			{
				GetMetadataDelegate delegat = new GetMetadataDelegate(this.GetMetadata);
				return (ArrayList)Invoke(delegat, new object[]{ columns, condition });
			}

			StringBuilder text = new StringBuilder();
			if(columns == null || columns.Length == 0)
			{
				text.Append("*");
			}
			else
			{
				for(int i=0; i<columns.Length; i++) 
				{
					text.Append(columns[i].ToString());
					if(i < columns.Length-1)
						text.Append(",");
				}
			}
			
			SQLiteCommand cmd = connection.CreateCommand();
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT " + text.ToString() + " FROM " + TABLE_IMAGES);
			// The condition is appended verbatim as SQL. It must not be null, because Equals is
			// called on it; an empty string means no filter.
			if(!condition.Equals(String.Empty)) {
				sb.Append(" WHERE " + condition);
			}
			cmd.CommandText = sb.ToString();

			SQLiteDataReader reader = cmd.ExecuteReader();
			ArrayList metadata = new ArrayList();
			
			int[] cols = null;
			// Need to know keys of the columns
			if(columns == null || columns.Length == 0)
			{
				// With "*" every supported tag is read, so each one needs a column of the same
				// name in the table.
				cols = MetadataService.TranslationTable.SupportedTags;
			}
			else
			{
				cols = new int[columns.Length];
				// converte
				for(int j=0; j<columns.Length; j++) 
				{
					cols[j] = (int)columns[j];
				}
			}

			while(reader.Read())
			{
				// get the field values
				MetadataCollection tags = new MetadataCollection();
				foreach(int key in cols)
				{
					object data = reader[((AppInfo.TagKey)key).ToString()];
					// NULL columns are skipped, so a collection holds only the tags that have
					// values.
					if(data != null && !(data is System.DBNull))
					{
						// The tag type comes from the runtime type of the value and not from the
						// column's declared type.
						TagDBType type = TagDBType.BLOB;
						if(data is long) 
							type = TagDBType.INTEGER;
						else if(data is double) 
							type = TagDBType.REAL;
						else if(data is string) 
							type = TagDBType.TEXT;
						else if(data is byte[]) 
							type = TagDBType.BLOB;
						
						tags.Add(new MetadataTag((AppInfo.TagKey)key, type, data));
					}
				}

				// add received line
				metadata.Add(tags);
			}
			reader.Close();
			cmd.Dispose();
			return metadata;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void UpdateMetadata(MetadataCollection tags) 
		{
			if(InvokeRequired) 
			{
				UpdateMetadataDelegate delegat = new UpdateMetadataDelegate(UpdateMetadata);
				// BeginInvoke does not wait, so when called from another thread the write finishes
				// after this method returns.
				BeginInvoke(delegat, new object[]{ tags });
				return;
			}

			if(tags == null)
				return;

			//the command for bd
			SQLiteCommand command = connection.CreateCommand();

			// determine the action
			switch(tags.Action)
			{
				case MetadataCollectionAction.Add:
					command.CommandText = "SELECT COUNT(*) FROM Images WHERE " + GetUniqueCondition(tags, command);
					if(Convert.ToInt32(command.ExecuteScalar()) > 0) 
					{
						// When a row with the same volume serial, directory hash, creation time
						// and write time already exists, it is removed first, so Add never leaves
						// two rows for one image.
						MakeDeleteCommand(tags, ref command);
						command.ExecuteNonQuery();
					}
					MakeInsertCommand(tags, ref command);
					command.ExecuteNonQuery();
					break;
				
				case MetadataCollectionAction.Delete:
					MakeDeleteCommand(tags, ref command);
					command.ExecuteNonQuery();
					break;
				
				case MetadataCollectionAction.Update:
					MakeDeleteCommand(tags, ref command);
					command.ExecuteNonQuery();
					MakeInsertCommand(tags, ref command);
					command.ExecuteNonQuery();
					break;
			}
			
			command.Dispose();
			// Resets the action so the same collection is not applied again when passed in a
			// second time.
			tags.Action = MetadataCollectionAction.None;
		}
		
		/// <summary>
		/// Delete base (ask for confirmation first).
		/// </summary>
		public void DeleteDatabase()
		{
			// Deletion only happens while no connection is open, so the service must not have been
			// initialized yet.
			if(this.connection != null)
				return;
			
			string pathDB = this.PathDB;
			try {
				if(File.Exists(pathDB))
				{
					if(MainClass.Msg.Show(this,
					                      MSG_DELETE_DB,
					                      MsgType.ExclamationYesNo,
					                      CLASS_NAME).Equals(DialogResult.Yes))
					{
						File.Delete(pathDB);							// delete file
					}
				}
			} catch {
				// tough luck
			}
		}
		
		/// <summary>
		/// Close DB connection.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void FinalizeService() 
		{
			if(InvokeRequired) 
			{
				FinalizeDelegate delegat = new FinalizeDelegate(FinalizeService);
				Invoke(delegat);
				return;
			}

			if(this.connection != null)
			{
				// The connection field is not set to null afterwards, so DeleteDatabase still
				// returns early after this method has run.
				connection.Close();
				connection.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// Build command for inserting data to database.
		/// </summary>
		/// <param name="tags">collection of metadata</param>
		/// <param name="command">command (output parameter)</param>
		private void MakeInsertCommand(MetadataCollection tags, ref SQLiteCommand command) 
		{
			// Clears the parameters that GetUniqueCondition added for the DELETE, leaving only
			// @param0..@paramN-1. For example, three tags give "INSERT INTO Images(A,B,C) VALUES
			// (@param0,@param1,@param2)".
			command.Parameters.Clear();
			string text = "INSERT INTO " + TABLE_IMAGES + "(";
			for(int i=0; i<tags.Count; i++) {
				text += tags.GetTag(i).Key.ToString() + ",";
			}
			// Drops the trailing comma. With an empty collection this removes the "(" instead, and
			// the statement is malformed.
			text = text.Remove(text.Length-1, 1) + ") VALUES (";
			
			for(int i=0; i<tags.Count; i++) {
				text += "@param" + i.ToString() + ",";
			}
			text = text.Remove(text.Length-1, 1) + ")";
			command.CommandText = text;

			for(int i=0; i<tags.Count; i++) {
				DbType type = DbType.Object;
				switch(tags.GetTag(i).Type)
				{
					case TagDBType.INTEGER:
						type = DbType.Int64;
						break;
					case TagDBType.REAL:
						type = DbType.Double;
						break;
					case TagDBType.TEXT:
						type = DbType.String;
						break;
					case TagDBType.BLOB:
						type = DbType.Binary;
						break;
				}
				SQLiteParameter param = new SQLiteParameter("@param" + i.ToString(), type);
				param.Value = tags.GetTag(i).Data;
				command.Parameters.Add(param);
			}
		}

		private void MakeDeleteCommand(MetadataCollection tags, ref SQLiteCommand command) 
		{
			try {
				string text = "DELETE FROM " + TABLE_IMAGES + " WHERE " + GetUniqueCondition(tags, command);
				command.CommandText = text;
			} catch {
				Console.WriteLine();
			}
		}

		/// <summary>
		/// The four key columns together identify an image's row. Any of the four tags that is null
		/// is bound as an empty string, so it matches only rows that store an empty string there.
		/// </summary>
		private string GetUniqueCondition(MetadataCollection tags, SQLiteCommand command) 
		{
			// Clears the parameters because the same command object is reused across COUNT, DELETE
			// and INSERT; parameters left over from an earlier statement would otherwise still be
			// attached.
			command.Parameters.Clear();
			AddTextParameter(command, "@volumeSerial", tags.GetTag(AppInfo.TagKey.VolumeSerialNumber).Data.ToString());
			AddTextParameter(command, "@directoryHash", (string)tags.GetTag(AppInfo.TagKey.DirectoryHash).Data);
			AddTextParameter(command, "@fileCreated", Convert.ToString(tags.GetTag(AppInfo.TagKey.FileCreationTime).Data));
			AddTextParameter(command, "@fileWritten", Convert.ToString(tags.GetTag(AppInfo.TagKey.FileWriteTime).Data));

			return "(" + AppInfo.TagKey.VolumeSerialNumber.ToString() + "=@volumeSerial" +
				" AND " + AppInfo.TagKey.DirectoryHash.ToString() + "=@directoryHash" +
				" AND " + AppInfo.TagKey.FileCreationTime.ToString() + "=@fileCreated" +
				" AND " + AppInfo.TagKey.FileWriteTime.ToString() + "=@fileWritten)";
		}

		private void AddTextParameter(SQLiteCommand command, string name, string value)
		{
			SQLiteParameter param = new SQLiteParameter(name, DbType.String);
			param.Value = (value == null) ? String.Empty : value;
			command.Parameters.Add(param);
		}
		#endregion
	}
	#endregion
}
