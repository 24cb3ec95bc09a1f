namespace ImagingShop.Controls
{
	/// <summary>
	/// List box item with a display name and an attached object.
	/// </summary>
	public sealed class ListBoxItem
	{
		private string name;
		private object tag;

		public string Name
		{
			get {return name;}
			set {name = value;}
		}
		
		public object Tag {
			get {return tag; }
		}
		public ListBoxItem(string name, object tag)
		{
			this.name = name;
			this.tag = tag;
		}
		/// <summary>
		/// List boxes display an item through ToString, so the name is what the user sees.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
