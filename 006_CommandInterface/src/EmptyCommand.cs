namespace CommandInterface
{
	/// <summary>
	/// Represents a command that acts as an empty placeholder
	/// </summary>
	public sealed class EmptyCommand : ICommand
	{
		private ICommandPerformer cmdPerformer;

		public string Text
		{
			// Placeholder text always shown for this empty command.
			get {return "-";}
		}

		public ICommandPerformer CommandPerformer
		{
			get {return cmdPerformer;}
			set {cmdPerformer = value;}
		}
		
		/// <summary>
		/// Constructs a <see cref="EmptyCommand">EmptyCommand</see> object.
		/// </summary>
		public EmptyCommand()
		{
			// empty
		}
	}
}
