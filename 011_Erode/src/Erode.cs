/*
 * Describes the erode filter to the host under the Edges category, with preview enabled and no
 * about box. It hands out a new ErodeCommand for each request and reads its icon and per-language
 * XML text from resources embedded in this assembly.
 */
using CommandInterface;
using Languages;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Erode {
  public sealed class Erode : PluginBase {

    private const string PATH_ICON = "Erode.Icon.ico";
    private const string PATH_LANGUAGE_PREFIX = "Erode.Language_";

    public override string InterfaceVersion {
      get {
        return "1.10";
      }
    }

    public override string Category {
      get {
        return "Edges";
      }
    }

    public override string Name {
      get {
        return "Erode";
      }
    }

    public override string Description {
      get {
        return "Erodes edges in image";
      }
    }

    public override Icon Icon {
      get {
        // A new Icon is built from the embedded resource stream every time this property is read.
        return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
      }
    }

    public override bool AllowPreview {
      get {
        return true;
      }
    }

    public override bool AboutBox {
      get {
        return false;
      }
    }

    public override string GroupName {
      get {
        return "Erode";
      }
    }

    public override Form CreateAboutBox(Language language) {
      return null;
    }

    public override ImageCommand CreateCommand(Language language) {
      return new ErodeCommand(language);
    }

    public override Stream GetLanguageStream(string code) {
      // The resource name is built from the language code, so code "en" looks up
      // "Erode.Language_en.xml".
      return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
    }

  }

}
