/*
 * A context menu built from IconMenuItem entries, optionally calling Extend on each one. Every
 * popup replaces each item's text with language.Translate of that text for the group, then runs
 * the base popup.
 */
using System;
using Languages;

namespace WelmeRa.Components {
	public sealed class TContextMenu: System.Windows.Forms.ContextMenu {
		private Language language;
		private string group;

		public TContextMenu(IconMenuItem[] ami, Language language, string group, bool extended) {
			this.language = language;
			this.group = group;

			if(extended) {
				foreach(IconMenuItem imi in ami) {
					imi.Extend();
				}
			}

			MenuItems.AddRange(ami);
		}

		protected override void OnPopup(EventArgs ea) {
			if(language != null) {
				for(int i = 0; i < MenuItems.Count; i++) {
					((IconMenuItem)MenuItems[i]).Text = language.Translate(((IconMenuItem)MenuItems[i]).Text, group);
				}
			}
			base.OnPopup(ea);
		}
	}
}
