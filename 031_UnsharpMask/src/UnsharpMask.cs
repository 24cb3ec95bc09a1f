/*
 * Plugin entry point that describes the Unsharp Mask filter to the host through fixed metadata
 * strings and creates its command. The icon and the per-language XML texts are read from resources
 * embedded in this assembly, so resource names built from PATH_ICON and PATH_LANGUAGE_PREFIX must
 * match the embedded file names exactly. No about box is offered: AboutBox is false and
 * CreateAboutBox returns null.
 */
#region Using directives

using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Reflection;

using Languages;
using CommandInterface;

#endregion

namespace UnsharpMask 
{
    public sealed class UnsharpMask: PluginBase 
    {
        private const string PATH_ICON = @"UnsharpMask.Icon.ico";
        private const string PATH_LANGUAGE_PREFIX = @"UnsharpMask.Language_";

        #region Interface Properties
        public override string InterfaceVersion {
            get { return "1.10";
            }
        }

        public override string Category {
            get { return "Sharpness";
            }
        }

        public override string Name {
            get { return "Unsharp Mask";
            }
        }

        public override string Description {
            get { return "Sharpen image";
            }
        }


        public override Icon Icon {
            // A new Icon is built from the embedded stream on every read; if the resource name
            // does not match, GetManifestResourceStream returns null.
            get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
            }
        }

        public override string GroupName {
            get { return "UnsharpMask";
            }
        }

        public override bool AllowPreview {
            get { return true;
            }
        }

        public override bool AboutBox {
            get { return false; 
            }
        }
        #endregion

        #region Interface Methods
        public override Form CreateAboutBox(Language language) {
            return null;
        }

        public override ImageCommand CreateCommand(Language language) {
            return new UnsharpMaskCommand(language);
        }

        /// <summary>
        /// For code "en" this looks up "UnsharpMask.Language_en.xml"; a code with no embedded file
        /// yields null.
        /// </summary>
        public override Stream GetLanguageStream(string code) {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(
                PATH_LANGUAGE_PREFIX + code + ".xml"
            );
        }
        #endregion
    }
}
