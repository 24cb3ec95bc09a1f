using CommandInterface;
using Languages;

namespace PluginPrototype
{
	/// <summary>
	/// About box of the median plug-in: its icon, name and description, closed with OK.
	/// </summary>
	public sealed class AboutBox : PluginAboutBox
	{
		public AboutBox(Language language) : base(new Median(), MedianCommand.NAME, language)
		{
		}
	}
}
