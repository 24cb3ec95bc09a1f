/*
 * Stores named settings. A Preset pairs a name with parallel arrays of setting names and values,
 * PresetCollection holds presets, and CommandItem ties a command name to its collection.
 */
using System;
using System.Collections;

namespace CommandInterface
{
	public sealed class Preset
	{
		private const string NAME_DEFAULT = "default";
		
		private string name;
		private string[] names;
		private string[] values;

		public string Name
		{
			get {return name;}
			set {name = value;}
		}
		
		public string[] Names
		{
			get {return names;}
		}
		
		public string[] Values
		{
			get {return values;}
		}

		public Preset(string name, string[] names, string[] values)
		{
			this.name = name;
			this.names = names;
			this.values = values;
		}
		
		public Preset(string[] names, string[] values)
		{
			// A preset built without a name is called "default".
			name = NAME_DEFAULT;
			this.names = names;
			this.values = values;
		}

		/// <summary>
		/// String that represents this object.
		/// </summary>
		/// <returns>The <see cref="Preset.Name">Name</see>.</returns>
		public override string ToString()
		{
			return name;
		}
	}
	
	public class PresetCollection : CollectionBase
	{
		public void Add(Preset preset)
		{
			// Null is ignored instead of being stored.
			if(preset == null)
			{
				return;
			}
			List.Add(preset);
		}
		
		public void Remove(Preset preset)
		{
			if(preset == null)
			{
				return;
			}
			List.Remove(preset);
		}
		
		public virtual Preset this[int index]
		{
			get
			{
				// An out-of-range index returns null instead of throwing, so callers must check
				// the result. For example, index 3 with three presets gives null.
				if(index < 0 || index >= Count)
				{
					return null;
				}
				return (Preset)List[index];
			}
		}
	}

	public sealed class CommandItem
	{
		private string name;
		private PresetCollection presets;
		
		public string Name
		{
			get {return name;}
		}
		
		public PresetCollection Presets
		{
			get {return presets;}
		}

		public CommandItem(string name, PresetCollection presets)
		{
			this.name = name;
			this.presets = presets;
		}
	}
}
