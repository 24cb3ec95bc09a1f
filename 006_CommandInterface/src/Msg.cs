/*
 * Shows Windows Forms message boxes whose buttons, icon and caption are chosen from a MsgType,
 * with captions translated through the Language given to the constructor. The overloads all funnel
 * into Show(object, string, MsgType), which makes the one MessageBox.Show call and returns the
 * button pressed. The exception overloads always use the Error style and discard that result.
 */
using System.Resources;
using System.Windows.Forms;
using System;
using Languages;

namespace CommandInterface
{
	public sealed class Msg
	{
		private const string CLASS_NAME = "Msg";
		private Language language;

		public Msg(Language language)
		{
			this.language = language;
		}

		public void Show(object obj, string additionalMessage, Exception e)
		{
			// The exception text follows the caller's message after a blank line; e must not be
			// null, since its Message is read directly.
			Show(obj, additionalMessage + "\n\n" + e.Message, MsgType.Error);
		}

		public void Show(object obj, Exception e)
		{
			// Keeps only the last dotted segment of the object's text, so
			// "CommandInterface.Tools.CircleSelectionTool" becomes "CircleSelectionTool"; a null
			// object gives an empty string.
			string[] arrStr = obj == null ? null : obj.ToString().Split('.');
			Show(arrStr == null ? "" : arrStr[arrStr.Length - 1], e.Message, MsgType.Error);
		}

		public DialogResult Show(object obj, string text, MsgType type, string group)
		{
			// The text is translated within the given group before display, while captions are
			// always looked up under CLASS_NAME.
			return Show(obj, language.Translate(text, group), type);
		}

		public DialogResult Show(object obj, string text, MsgType type)
		{
			MessageBoxButtons msgButtons = MessageBoxButtons.OK;
			MessageBoxIcon msgIcon = MessageBoxIcon.None;
			// A MsgType not matched by any case keeps these defaults: an OK button, no icon and an
			// empty caption.
			string strCaption = "";
            
			switch(type)
			{
				case MsgType.Error:
				{
					msgButtons = MessageBoxButtons.OK;
					msgIcon = MessageBoxIcon.Hand;
					strCaption = language.Translate("Error", CLASS_NAME);
					break;
				}
				case MsgType.Information:
				{
					msgButtons = MessageBoxButtons.OK;
					msgIcon = MessageBoxIcon.Information;
					strCaption = language.Translate("Information", CLASS_NAME);
					break;
				}
				case MsgType.Question:
				{
					msgButtons = MessageBoxButtons.YesNo;
					msgIcon = MessageBoxIcon.Question;
					strCaption = language.Translate("Question", CLASS_NAME);
					break;
				}
				case MsgType.QuestionCancel:
				{
					msgButtons = MessageBoxButtons.YesNoCancel;
					msgIcon = MessageBoxIcon.Question;
					strCaption = language.Translate("Question", CLASS_NAME);
					break;
				}
				case MsgType.YesNo:
				case MsgType.YesNoQuestion:
				{
					msgButtons = MessageBoxButtons.YesNo;
					msgIcon = MessageBoxIcon.Question;
					strCaption = language.Translate("Question", CLASS_NAME);
					break;
				}
				case MsgType.ExclamationYesNo:
				{
					msgButtons = MessageBoxButtons.YesNo;
					msgIcon = MessageBoxIcon.Exclamation;
					strCaption = language.Translate("Warning", CLASS_NAME);
					break;
				}
				case MsgType.Warning:
				{
					msgButtons = MessageBoxButtons.OK;
					msgIcon = MessageBoxIcon.Exclamation;
					strCaption = language.Translate("Warning", CLASS_NAME);
					break;
				}
				// Critical differs from Error only in using the Stop icon; both share the
				// translated "Error" caption.
				case MsgType.Critical:
				{
					msgButtons = MessageBoxButtons.OK;
					msgIcon = MessageBoxIcon.Stop;
					strCaption = language.Translate("Error", CLASS_NAME);
					break;
				}
			}
			
			return System.Windows.Forms.MessageBox.Show(text, strCaption, msgButtons, msgIcon);
		}
	}
}
