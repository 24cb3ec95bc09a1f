// Stand-in for the Finisar.SQLite provider (not served by any package here): only the members
// that ImagingShop's DBService calls, each handed on to Mono's Mono.Data.Sqlite (Debian's libsqlite3).
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace Finisar.SQLite
{
	/// <summary>
	/// A connection to one database file ("Data Source=path;New=True;Version=3;...").
	/// </summary>
	public sealed class SQLiteConnection : IDisposable
	{
		private SqliteConnection connection;

		public SQLiteConnection(string connectionString)
		{
			this.connection = new SqliteConnection(MapConnectionString(connectionString));
		}

		public void Open()
		{
			this.connection.Open();
		}

		public void Close()
		{
			this.connection.Close();
		}

		public void Dispose()
		{
			this.connection.Dispose();
		}

		public SQLiteCommand CreateCommand()
		{
			return new SQLiteCommand(this.connection.CreateCommand());
		}

		/// <summary>
		/// Keeps the keys Mono.Data.Sqlite knows and writes the file path with this system's
		/// separator, since libsqlite3 opens the name as given.
		/// </summary>
		private static string MapConnectionString(string connectionString)
		{
			string result = string.Empty;
			foreach (string part in connectionString.Split(';'))
			{
				int pos = part.IndexOf('=');
				if (pos < 0)
					continue;
				string key = part.Substring(0, pos).Trim();
				string value = part.Substring(pos + 1).Trim();
				if (key.Equals("Data Source", StringComparison.OrdinalIgnoreCase))
				{
					if (Path.DirectorySeparatorChar != '\\')
						value = value.Replace('\\', Path.DirectorySeparatorChar);
					result += "Data Source=" + value + ";";
				}
				else if (key.Equals("Version", StringComparison.OrdinalIgnoreCase))
					result += "Version=" + value + ";";
			}
			return result;
		}
	}

	public sealed class SQLiteCommand : IDisposable
	{
		private SqliteCommand command;
		private SQLiteParameterCollection parameters;

		internal SQLiteCommand(SqliteCommand command)
		{
			this.command = command;
			this.parameters = new SQLiteParameterCollection(command.Parameters);
		}

		public string CommandText
		{
			set { this.command.CommandText = value; }
		}

		public SQLiteParameterCollection Parameters
		{
			get { return this.parameters; }
		}

		public int ExecuteNonQuery()
		{
			return this.command.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			return this.command.ExecuteScalar();
		}

		public SQLiteDataReader ExecuteReader()
		{
			return new SQLiteDataReader(this.command.ExecuteReader());
		}

		public void Dispose()
		{
			this.command.Dispose();
		}
	}

	public sealed class SQLiteParameterCollection
	{
		private SqliteParameterCollection parameters;

		internal SQLiteParameterCollection(SqliteParameterCollection parameters)
		{
			this.parameters = parameters;
		}

		public void Add(SQLiteParameter parameter)
		{
			this.parameters.Add(parameter.Parameter);
		}

		public void Clear()
		{
			this.parameters.Clear();
		}
	}

	public sealed class SQLiteParameter
	{
		private SqliteParameter parameter;

		public SQLiteParameter(string name, DbType type)
		{
			this.parameter = new SqliteParameter(name, type);
		}

		public object Value
		{
			set { this.parameter.Value = value; }
		}

		internal SqliteParameter Parameter
		{
			get { return this.parameter; }
		}
	}

	public sealed class SQLiteDataReader
	{
		private SqliteDataReader reader;

		internal SQLiteDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		/// <summary>
		/// The value of the column; a REAL column comes as a double (Mono.Data.Sqlite gives a
		/// float for the declared type REAL, read again here at full precision).
		/// </summary>
		public object this[string name]
		{
			get
			{
				int ordinal = this.reader.GetOrdinal(name);
				object value = this.reader.GetValue(ordinal);
				return (value is float) ? (object)this.reader.GetDouble(ordinal) : value;
			}
		}

		public bool Read()
		{
			return this.reader.Read();
		}

		public void Close()
		{
			this.reader.Close();
		}
	}
}
