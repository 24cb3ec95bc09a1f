/*
 * Carries the settings of one named selection as a copyable value: its points as a string,
 * opacity, blur and an inverse flag. Clone builds a new instance from the same five fields, and
 * Equals compares those five fields.
 */
#region Using directives

using System;
using System.Windows.Forms;

using Languages;

#endregion

namespace CommandInterface
{
	/// <summary>
	/// Summary description for SelectionInfo.
	/// </summary>
	public sealed class SelectionInfo : ICloneable
	{
		#region Constructors
		
		public SelectionInfo(string name, string points, ushort opacity, ushort blur, bool inverse)
		{
			this.name		= name;
			this.points		= points;

			this.opacity	= opacity;
			this.blur		= blur;
			this.inverse	= inverse;
		}
		/// <summary>
		/// Defaults are empty name and points, opacity 0, blur 4 and not inverted.
		/// </summary>
		public SelectionInfo()
		{
			this.name		= "";
			this.points		= "";

			this.inverse	= false;
			this.opacity	= 0;
			this.blur		= 4;
		}

		#endregion

		#region Fields

		private string name;
		private string points;

		private ushort opacity;
		private ushort blur;
		private bool inverse;

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name					= value;
			}
		}
		public string Points
		{
			get
			{
				return points;
			}
			set
			{
				points					= value;
			}
		}

		public bool Inverse
		{
			get
			{
				return inverse;
			}
			set
			{
				inverse					= value;
			}
		}
		public ushort Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				opacity					= value;
			}
		}
		public ushort Blur
		{
			get
			{
				return blur;
			}
			set
			{
				blur					= value;
			}
		}

		#endregion

		#region Methods

		public object Clone()
		{
			return new SelectionInfo(name, points, opacity, blur, inverse);
		}
		/// <summary>
		/// Strings compare by content with ==, so two separately built infos with the same fields
		/// are equal. For any object that is not a SelectionInfo, including null, it falls back to
		/// object.Equals, which compares references and so returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj is SelectionInfo)
			{
                SelectionInfo selInfo	= (SelectionInfo) obj;
				return (Name == selInfo.Name && Points == selInfo.Points && Inverse == selInfo.Inverse
					&& Opacity == selInfo.Opacity && Blur == selInfo.Blur);
			}

			else
				return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion
	}
}
