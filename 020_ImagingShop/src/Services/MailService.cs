using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;

using CommandInterface;

namespace ImagingShop.Services
{
	/// <summary>
	/// A person of the address list used by the e-mail export.
	/// </summary>
	public sealed class Contact
	{
		private string name;
		private string eMail;

		public string Name
		{
			get { return name; }
		}

		public string EMail
		{
			get { return eMail; }
		}

		public Contact(string name, string eMail)
		{
			this.name = name;
			this.eMail = eMail;
		}

		public override string ToString()
		{
			return name + " <" + eMail + ">";
		}
	}

	/// <summary>
	/// What the e-mail export sends: the files, the addresses and texts, and how the message
	/// leaves (the mail program through MAPI, or an SMTP server).
	/// </summary>
	public sealed class MailServiceData
	{
		private string[] files;
		private string from;
		private string[] to;
		private string[] cc;
		private string[] bcc;
		private string subject;
		private string body;
		private bool outlook;
		private string host;
		private int port;
		private bool authorization;
		private string login;
		private string password;
		private bool unicode;
		private FileOptimizerData optimizerData = null;

		public string[] Files { get { return files; } }
		public string From { get { return from; } }
		public string[] To { get { return to; } }
		public string[] CC { get { return cc; } }
		public string[] BCC { get { return bcc; } }
		public string Subject { get { return subject; } }
		public string Body { get { return body; } }
		/// <summary>
		/// True: the message is handed to the mail program (Outlook) through MAPI; false: it is
		/// sent to the SMTP server Host:Port.
		/// </summary>
		public bool Outlook { get { return outlook; } }
		public string Host { get { return host; } }
		public int Port { get { return port; } }
		public bool Authorization { get { return authorization; } }
		public string Login { get { return login; } }
		public string Password { get { return password; } }
		/// <summary>
		/// True: subject and body go out in UTF-8; false: in US-ASCII.
		/// </summary>
		public bool Unicode { get { return unicode; } }

		/// <summary>
		/// When set, the pictures are optimized (JPEG) into the temporary folder and those files
		/// are attached instead of the originals.
		/// </summary>
		public FileOptimizerData OptimizerData
		{
			get { return optimizerData; }
			set { optimizerData = value; }
		}

		public MailServiceData(string[] files, string from, string[] to, string[] cc, string[] bcc, string subject, string body,
			bool outlook, string host, int port, bool authorization, string login, string password, bool unicode)
		{
			this.files = files;
			this.from = from;
			this.to = to;
			this.cc = cc;
			this.bcc = bcc;
			this.subject = subject;
			this.body = body;
			this.outlook = outlook;
			this.host = host;
			this.port = port;
			this.authorization = authorization;
			this.login = login;
			this.password = password;
			this.unicode = unicode;
		}
	}

	/// <summary>
	/// Sends pictures by e-mail. Runs in the job progress dialog with a MailServiceData.
	/// </summary>
	public sealed class MailService : Job
	{
		private const string CLASS_NAME = "MailService";

		/// <summary>
		/// The job that sends the given data (the data itself is passed again when the job starts).
		/// </summary>
		public static Job FromServiceData(MailServiceData data)
		{
			return new MailService();
		}

		protected override void Run()
		{
			MailServiceData data = (MailServiceData)spea.Data;
			string[] attachments = data.Files;
			bool ok = false;

			try
			{
				if (data.OptimizerData != null)
				{
					// The optimized copies keep the names of the pictures, with the .jpg the
					// optimizer always writes.
					if (!Directory.Exists(MainClass.TempDirectory))
						Directory.CreateDirectory(MainClass.TempDirectory);
					attachments = new string[data.Files.Length];
					for (int i = 0; i < data.Files.Length; i++)
						attachments[i] = MainClass.TempDirectory + GetFileName(data.Files[i], false) + ".jpg";
					data.OptimizerData.OutputFiles = attachments;

					FileOptimizer optimizer = new FileOptimizer();
					optimizer.ShowProgress += new ShowProgressEventHandler(FileOptimizerOnShowProgress);
					optimizer.CheckStopEvent += new CheckStopDelegate(CheckStop);
					optimizer.Start(data.OptimizerData);
				}

				if (!CheckStop())
				{
					PerformShowProgress(0, 1, MainClass.Language.Translate("Sending e-mail...", CLASS_NAME));
					if (data.Outlook)
						SendMapi(data, attachments);
					else
						SendSmtp(data, attachments);
					PerformShowProgress(1, 1, MainClass.Language.Translate("Sending e-mail...", CLASS_NAME));
					ok = true;
				}
			}
			catch (Exception ex)
			{
				MainClass.Msg.Show(this, ex);
			}
			finally
			{
				if (attachments != data.Files)
					foreach (string file in attachments)
						try { File.Delete(file); } catch { }
			}

			PerformFinish(ok);
		}

		private void SendSmtp(MailServiceData data, string[] attachments)
		{
			// UTF-8 without a byte-order mark; ASCII as such (Encoding.Default is UTF-8 under Mono).
			Encoding encoding = data.Unicode ? new UTF8Encoding(false) : Encoding.ASCII;
			MailMessage message = new MailMessage();
			message.From = new MailAddress(data.From);
			AddAddresses(message.To, data.To);
			AddAddresses(message.CC, data.CC);
			AddAddresses(message.Bcc, data.BCC);
			// Mono sends characters the encoding lacks as UTF-8: ASCII gets its "?" for them here.
			message.Subject = encoding.GetString(encoding.GetBytes(data.Subject));
			message.SubjectEncoding = encoding;
			message.Body = encoding.GetString(encoding.GetBytes(data.Body));
			message.BodyEncoding = encoding;
			foreach (string file in attachments)
			{
				Attachment attachment = new Attachment(file);
				attachment.Name = GetFileName(file, true);
				message.Attachments.Add(attachment);
			}

			SmtpClient client = new SmtpClient(data.Host, data.Port);
			if (data.Authorization)
				client.Credentials = new NetworkCredential(data.Login, data.Password);
			try
			{
				client.Send(message);
			}
			finally
			{
				message.Dispose();
				client.Dispose();
			}
		}

		/// <summary>
		/// The address fields hold what the user typed, split at commas; empty parts (and the ";"
		/// the page gives for an empty To field) are no addresses.
		/// </summary>
		private static void AddAddresses(MailAddressCollection collection, string[] addresses)
		{
			if (addresses == null)
				return;
			foreach (string address in addresses)
				if (address.Trim(' ', ';').Length != 0)
					collection.Add(new MailAddress(address.Trim(' ', ';')));
		}

		/// <summary>
		/// The file name of a path that may use either separator.
		/// </summary>
		private static string GetFileName(string path, bool extension)
		{
			string name = path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
			return extension ? name : Path.GetFileNameWithoutExtension(name);
		}

		private void FileOptimizerOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			PerformShowProgress(spea.Covered, spea.Total, spea.Message);
		}

		#region MAPI
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiMessage
		{
			public int Reserved;
			public string Subject;
			public string NoteText;
			public string MessageType;
			public string DateReceived;
			public string ConversationID;
			public int Flags;
			public IntPtr Originator;
			public int RecipCount;
			public IntPtr Recips;
			public int FileCount;
			public IntPtr Files;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiRecipDesc
		{
			public int Reserved;
			public int RecipClass;
			public string Name;
			public string Address;
			public int EIDSize;
			public IntPtr EntryID;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private class MapiFileDesc
		{
			public int Reserved;
			public int Flags;
			public int Position;
			public string PathName;
			public string FileName;
			public IntPtr FileType;
		}

		private const int MAPI_LOGON_UI = 0x1;
		private const int MAPI_DIALOG = 0x8;
		private const int MAPI_TO = 1;
		private const int MAPI_CC = 2;
		private const int MAPI_BCC = 3;
		private const int MAPI_USER_ABORT = 1;

		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
		private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

		/// <summary>
		/// Hands the message to the system's mail program, which shows it for sending.
		/// </summary>
		private void SendMapi(MailServiceData data, string[] attachments)
		{
			ArrayList recipients = new ArrayList();
			AddRecipients(recipients, data.To, MAPI_TO);
			AddRecipients(recipients, data.CC, MAPI_CC);
			AddRecipients(recipients, data.BCC, MAPI_BCC);

			MapiMessage message = new MapiMessage();
			message.Subject = data.Subject;
			message.NoteText = data.Body;
			message.RecipCount = recipients.Count;
			message.Recips = ToUnmanaged(recipients, typeof(MapiRecipDesc));
			ArrayList files = new ArrayList();
			foreach (string file in attachments)
			{
				MapiFileDesc desc = new MapiFileDesc();
				desc.Position = -1;
				desc.PathName = file;
				desc.FileName = GetFileName(file, true);
				files.Add(desc);
			}
			message.FileCount = files.Count;
			message.Files = ToUnmanaged(files, typeof(MapiFileDesc));

			try
			{
				int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
				if (result > MAPI_USER_ABORT)
					throw new ServiceException(MainClass.Language.Translate("The mail program cannot send the message.", CLASS_NAME) + " (MAPI " + result.ToString() + ")");
			}
			finally
			{
				FreeUnmanaged(message.Recips, recipients.Count, typeof(MapiRecipDesc));
				FreeUnmanaged(message.Files, files.Count, typeof(MapiFileDesc));
			}
		}

		private static void AddRecipients(ArrayList recipients, string[] addresses, int recipClass)
		{
			if (addresses == null)
				return;
			foreach (string address in addresses)
			{
				if (address.Trim(' ', ';').Length == 0)
					continue;
				MapiRecipDesc desc = new MapiRecipDesc();
				desc.RecipClass = recipClass;
				desc.Name = address.Trim(' ', ';');
				desc.Address = "SMTP:" + desc.Name;
				recipients.Add(desc);
			}
		}

		private static IntPtr ToUnmanaged(ArrayList items, Type type)
		{
			if (items.Count == 0)
				return IntPtr.Zero;
			int size = Marshal.SizeOf(type);
			IntPtr block = Marshal.AllocHGlobal(size * items.Count);
			for (int i = 0; i < items.Count; i++)
				Marshal.StructureToPtr(items[i], new IntPtr(block.ToInt64() + i * size), false);
			return block;
		}

		private static void FreeUnmanaged(IntPtr block, int count, Type type)
		{
			if (block == IntPtr.Zero)
				return;
			int size = Marshal.SizeOf(type);
			for (int i = 0; i < count; i++)
				Marshal.DestroyStructure(new IntPtr(block.ToInt64() + i * size), type);
			Marshal.FreeHGlobal(block);
		}
		#endregion
	}
}
