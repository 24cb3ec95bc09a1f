namespace CommandInterface
{
	/// <summary>
	/// Kind of message <see cref="Msg.Show(object, string, MsgType)">Msg.Show</see> displays: it
	/// sets the buttons, the icon and the caption.
	/// </summary>
	public enum MsgType
	{
		Error,
		Information,
		Question,
		QuestionCancel,
		Warning,
		YesNo,
		YesNoQuestion,
		Critical,
		ExclamationYesNo
	}
}
