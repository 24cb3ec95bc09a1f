using CommandInterface;
using Languages;

namespace Fractal
{
	/// <summary>
	/// About box of the fractal plug-in: its icon, name and description, closed with OK.
	/// </summary>
	public sealed class AboutBox : PluginAboutBox
	{
		public AboutBox(Language language) : base(new Fractal(), FractalCommand.NAME, language)
		{
		}
	}
}
