using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using Languages;
using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Thumbnail of a filter plug-in: the sample picture with the filter applied in its last used
	/// settings, the plug-in icon and the filter name.
	/// </summary>
	public sealed class FilterThumbnail : ImageThumbnail
	{
		#region variables

		private Plugin plugin;
		private string filterName;
		private Language pluginLanguage;
		private Bitmap sample;

		#endregion
		#region constructor

		public FilterThumbnail( Plugin plugin, string filterName, Language pluginLanguage, Bitmap sample ) : base( true )
		{
			this.plugin = plugin;
			this.filterName = filterName;
			this.pluginLanguage = pluginLanguage;
			this.sample = sample;
			Path = plugin.AssemblyPath;
			// the filter painters draw the name over the icon themselves
			DrawText = false;
		}

		#endregion
		#region properties

		public Plugin Plugin
		{
			get
			{
				return plugin;
			}
		}
		public Language PluginLanguage
		{
			get
			{
				return pluginLanguage;
			}
		}
		public string FilterName
		{
			get
			{
				return filterName;
			}
		}

		#endregion
		#region methods

		public override string[] GetLines()
		{
			return new string[] { filterName };
		}

		/// <summary>
		/// Runs the filter with its last used settings on a copy of the sample.
		/// </summary>
		public override void LoadThumbnail()
		{
			if( State != ThumbnailState.None )
				return;
			Bitmap _bmp = null;
			try
			{
				ImageCommandSingle _cmd = plugin.Instance.CreateCommand( pluginLanguage ) as ImageCommandSingle;
				if( _cmd == null || sample == null )
				{
					State = ThumbnailState.LoadedWrong;
					return;
				}
				_cmd.LoadLastPreset();
				lock( sample )
				{
					_bmp = (Bitmap)sample.Clone();
				}
				BitmapJobSingle _job = _cmd.CreateJob();
				_job.Run( ref _bmp, _cmd, new Rectangle( 0, 0, _bmp.Width, _bmp.Height ) );
			}
			catch
			{
				if( _bmp != null )
					_bmp.Dispose();
				State = ThumbnailState.LoadedWrong;
				return;
			}
			SetImage( _bmp, _bmp.Size );
			State = ThumbnailState.Loaded;
		}

		public override object Clone()
		{
			FilterThumbnail _ft = new FilterThumbnail( plugin, filterName, pluginLanguage, sample );
			Clone( (ImageThumbnail)_ft );
			return _ft;
		}

		public override string ToString()
		{
			return filterName;
		}

		#endregion
		#region painting

		protected override void OnPaint( PaintEventArgs pea )
		{
			if( ( ThumbnailControl == null ) || ( ThumbnailControl.ThumbnailPainter == null ) )
				return;
			ThumbnailControl.ThumbnailPainter.Paint( this, pea.Graphics );
		}

		#endregion
	}
}
