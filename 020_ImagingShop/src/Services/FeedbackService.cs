using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace ImagingShop.Services
{
	/// <summary>
	/// Sends a user's feedback message to the feedback page of the program's web site (a form
	/// post). The address may be replaced through the environment variable
	/// IMAGINGSHOP_FEEDBACK_URL, e.g. to point at a local server.
	/// </summary>
	public sealed class FeedbackService
	{
		#region Constants
		private const string CLASS_NAME = "FeedbackService";
		private const string PATH_FEEDBACK_PAGE = "http://updates.example/feedback/feedback.php";
		private const string VARIABLE_FEEDBACK_URL = "IMAGINGSHOP_FEEDBACK_URL";
		#endregion

		#region Properties
		/// <summary>
		/// The page the feedback is posted to.
		/// </summary>
		public string FeedbackPage
		{
			get
			{
				string url = Environment.GetEnvironmentVariable(VARIABLE_FEEDBACK_URL);
				return (url == null || url.Length == 0) ? PATH_FEEDBACK_PAGE : url;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Posts the message (fields "message", "version", "system", "language").
		/// </summary>
		/// <param name="message">The user's text.</param>
		/// <param name="systemInfo">Adds the program version, system and language to the post.</param>
		/// <param name="errors">Receives the reason when sending fails.</param>
		/// <returns>True when the page accepted the message.</returns>
		public bool SendFeedback(string message, bool systemInfo, ref string errors)
		{
			NameValueCollection values = new NameValueCollection();
			values.Add("message", message);
			if (systemInfo)
			{
				values.Add("version", "1.32");
				values.Add("system", Environment.OSVersion.ToString() + ", CLR " + Environment.Version.ToString());
				values.Add("language", MainClass.RegSettings.appLanguage);
			}

			WebClient web = new WebClient();
			web.Encoding = Encoding.UTF8;
			try
			{
				web.UploadValues(FeedbackPage, "POST", values);
				return true;
			}
			catch (Exception ex)
			{
				errors += MainClass.Language.Translate("Cannot send the feedback.", CLASS_NAME) + " " + ex.Message;
				return false;
			}
			finally
			{
				web.Dispose();
			}
		}
		#endregion
	}
}
