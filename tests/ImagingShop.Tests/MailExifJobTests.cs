using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ImagingShop.Commands;
using ImagingShop.Services;
using Xunit;

// The e-mail's encodings and File > EXIF > Rotate Image of a
// 1-bit picture, as the program runs them.
public class MailExifJobTests
{
	static string Folder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mej" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Sends the text by SMTP to a listener on 127.0.0.1; returns the message's lines.</summary>
	static string[] Mail(string body, bool unicode)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		StringBuilder message = new StringBuilder();
		Thread thread = new Thread(delegate()
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				// Latin-1 keeps every byte of the message as one character
				StreamReader reader = new StreamReader(client.GetStream(), Encoding.GetEncoding(28591));
				StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
				writer.AutoFlush = true;
				writer.NewLine = "\r\n";
				writer.WriteLine("220 test");
				bool data = false;
				string line;
				while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
				{
					if (data && line != ".") { message.Append(line).Append('\n'); continue; }
					writer.WriteLine(line.StartsWith("DATA") ? "354 go" : "250 OK");
					data = line.StartsWith("DATA");
				}
				writer.WriteLine("221 bye");
			}
			listener.Stop();
		});
		thread.Start();
		MailServiceData mail = new MailServiceData(new string[0], "me@example.test", new[] { "you@example.test" }, null, null,
			"Hello", body, false, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, false, "", "", unicode);
		MailService.FromServiceData(mail).Start(mail);
		thread.Join(10000);
		return message.ToString().Split('\n');
	}

	[Fact]
	public void MailSaysUsAsciiForAsciiAndSendsUtf8WithoutAByteOrderMark()
	{
		string[] ascii = Mail("Grüße", false);
		Assert.Contains("Content-Type: text/plain; charset=us-ascii", ascii);
		Assert.Contains("Gr??e", ascii);
		string[] utf8 = Mail("Grüße", true);
		Assert.Contains("Content-Type: text/plain; charset=utf-8", utf8);
		// the body's only line: the UTF-8 bytes of the text alone (a mark would come first, "77u/")
		Assert.Contains(Convert.ToBase64String(new UTF8Encoding(false).GetBytes("Grüße")), utf8);
	}

	[Fact]
	public void ExifRotateKeepsThePaletteOfA1BitPicture()
	{
		string path = Path.Combine(Folder(), "flag.png");
		using (Bitmap b = new Bitmap(6, 4, PixelFormat.Format1bppIndexed))
		{
			ColorPalette palette = b.Palette;
			palette.Entries[0] = Color.Red;
			palette.Entries[1] = Color.White;
			b.Palette = palette;
			b.Save(path, ImageFormat.Png);
		}

		// as File > EXIF > Rotate Image, saved into the same folder
		new FileProcessor().Start(new FileProcessorData(new[] { path }, new[] { path }, true, new LosslessRotationCommand(true), false, null, false, false));

		using (Image turned = Image.FromFile(path))
		{
			Assert.Equal(new Size(4, 6), turned.Size);
			Assert.Equal(PixelFormat.Format1bppIndexed, turned.PixelFormat);
			Assert.Equal(Color.Red.ToArgb(), turned.Palette.Entries[0].ToArgb());
			Assert.Equal(Color.White.ToArgb(), turned.Palette.Entries[1].ToArgb());
		}
	}
}
