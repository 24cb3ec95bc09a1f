/*
 * Builds the Filter menu from loaded plugins. The constructor creates a separator and an "All
 * Filters..." item, loads plugins, then calls CreateFilterMenu, which regroups one item per plugin
 * under category submenus, sorts them, and puts those two items last. Clicking a plugin item turns
 * its tagged plugin into an image command handed to IMenuFilterCmds, and "All Filters..." calls
 * AllFilters on that same object.
 */
namespace ImagingShop.Forms
{
	using System;
	using System.Windows.Forms;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using CommandInterface;
	using WelmeRa.Components;

	/// <summary>
	///		Takes care of the Filter menu for Imaging Shop.
	/// </summary>
	public sealed class MenuFilter : MenuItemProvider
	{
		#region Data members

		/// <summary>
		/// Receives what both click handlers forward.
		/// </summary>
		private IMenuFilterCmds		menuFilterCmds;

		#endregion

		#region Constructors

		/// <summary>
		///		Initializes new instance of the class.
		/// </summary>
		/// <param name="defaultItems">Default visibility status of its children.</param>
		/// <param name="menuFilterCmds">Commands to interact with.</param>
		public MenuFilter(bool[] defaultItems, IMenuFilterCmds menuFilterCmds)
		{
			this.menuFilterCmds											= menuFilterCmds;

			IconMenuItem				imcFiltr						= new IconMenuItem("Filter");
			// These two must stay the last children, since CreateFilterMenu keeps the last two
			// items as its fixed tail.
			imcFiltr.MenuItems.Add(new IconMenuItem("-"));
			imcFiltr.MenuItems.Add(new IconMenuItem("All Filters...", 0, "Set-up or apply any digital filter", new EventHandler(MenuFilterAll)));
			this.menuItem												= imcFiltr;

			Services.PluginService		ps							= new Services.PluginService();
			ps.LoadPlugins();
			ps											= null;
			CreateFilterMenu();
		}												

		#endregion

		#region Component creation methods

		/// <summary>
		///		Creates Filter menu.
		/// </summary>
		public void CreateFilterMenu()
		{
			// Precondition: the menu has at least two children, and the last two are the separator
			// and "All Filters..." items; they are re-added after the rebuild, so the method can
			// run again.
			int							count						= menuItem.MenuItems.Count;

			MenuItem[]					defaults					= new MenuItem[2];
			defaults[0]												= menuItem.MenuItems[count-2];
			defaults[1]												= menuItem.MenuItems[count-1];

			/* Clear the Filter menu */
			menuItem.MenuItems.Clear();

			EventHandler				menuFilterOnClick			= new EventHandler(MenuFilterOnClick);
			// One image list is shared by every plugin item; an icon's index is its position in
			// this list, and -1 means the item has no icon.
			ImageList					imageList					= new ImageList();
			imageList.ColorDepth									= ColorDepth.Depth32Bit;
			imageList.ImageSize										= new Size(16, 16);
			ArrayList					arrMenus					= new ArrayList();

			/* Add all plugins provided by plugins */
			foreach(Services.Plugin plugin in Services.PluginService.Plugins)
			{
				int						imageIndex					= -1;
				Icon					icon						= plugin.Instance.Icon;

				if(icon != null)
				{
					imageList.Images.Add(icon);
					imageIndex										= imageList.Images.Count - 1;
				}

				System.IO.Stream		st							= null;
				string					name						= plugin.Instance.Name;
				string					category					= plugin.Instance.Category;
				string					description					= plugin.Instance.Description;
				
				// A missing or failing language stream leaves the name, category and description
				// untranslated; exceptions are swallowed and the stream is closed either way.
				try
				{
					st											= plugin.Instance.GetLanguageStream(MainClass.RegSettings.appLanguage);

					if(st != null && !st.Equals(System.IO.Stream.Null))
					{
						Languages.Language	language				= new Languages.Language();
						language.Load(st);
						name									= language.Translate(name, plugin.Instance.GroupName);
						category								= language.Translate(category, plugin.Instance.GroupName);							
						description								= language.Translate(description, plugin.Instance.GroupName);
						language								= null;
					}				
				}																					// Try
				catch
				{
					
				}																					// Catch
				finally
				{
					if(st != null && !st.Equals(System.IO.Stream.Null))
						st.Close();
				}																					// Finally

				IconMenuItem		menuItem						= new IconMenuItem(name, imageIndex, description, menuFilterOnClick);
				menuItem.ImageList									= imageList;
				menuItem.Tag										= plugin;
				menuItem.Translatable								= false;

				if(!MainClass.SafeMode)
					menuItem.Extend();

				// Categories match case-insensitively: arrMenus holds lowercase names, so "Blur"
				// and then "blur" land in one submenu titled "Blur".
				string					categoryLower				= category.ToLower();
				int						menuIndex					= arrMenus.BinarySearch(categoryLower);
				if(menuIndex >= 0 && menuIndex < arrMenus.Count)	
				{
					/* find the category in the menu items */
					for(int i = 0; i < this.menuItem.MenuItems.Count; i++)
					{
						string			menuText					= this.menuItem.MenuItems[i].Text.ToLower();
						if(menuText.Equals(categoryLower))
						{
							this.menuItem.MenuItems[i].MenuItems.Add(menuItem);
							break;
						}
					}
				}
				else
				{
					/* add the category as a new item into the Filter menu */
					arrMenus.Add(categoryLower);
					// Re-sorting after each add keeps the BinarySearch above valid.
					arrMenus.Sort();

					IconMenuItem		menu						= new IconMenuItem(category);

					if(!MainClass.SafeMode)
						menu.Extend();
					
					menu.MenuItems.Add(menuItem);
					this.menuItem.MenuItems.Add(menu);
				}
			}

			if(this.menuItem.MenuItems.Count != 0)
			{
				// Submenus are reordered by ArrayList.Sort, which relies on the menu items' own
				// comparison; the two fixed items are hidden when no plugin produced a submenu.
				ArrayList				arrList						= new ArrayList(this.menuItem.MenuItems);
				this.menuItem.MenuItems.Clear();
				arrList.Sort();
				this.menuItem.MenuItems.AddRange((MenuItem[])arrList.ToArray(typeof(MenuItem)));
	
				foreach(MenuItem it in defaults)
					it.Visible									= true;

			}
			else
			{
				foreach(MenuItem it in defaults)
					it.Visible									= false;
			}
			this.menuItem.MenuItems.AddRange(defaults);
		}											// Event handlers

		private void MenuFilterOnClick(object obj, EventArgs ea)
		{
			try
			{
				// The clicked item's Tag holds its Plugin; the language stream is opened again
				// here, and any failure is shown through MainClass.Msg instead of being thrown.
				Services.Plugin			plugin						= (Services.Plugin)((IconMenuItem)obj).Tag;
				Languages.Language		language					= new Languages.Language();
				language.Load(plugin.Instance.GetLanguageStream(MainClass.RegSettings.appLanguage));
				ImageCommand			cmd							= plugin.Instance.CreateCommand(language);
				menuFilterCmds.DoImageCommand(cmd);
			}
			catch(Exception ex)
			{
				MainClass.Msg.Show(this, ex);				
			}
		}

		private void MenuFilterAll(object obj, EventArgs ea)
		{
			menuFilterCmds.AllFilters();
		}

		#endregion
		
	}
}
