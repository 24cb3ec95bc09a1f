using System;
using System.Collections;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Returns true if all items in the stack have the same value,
	/// false otherwise.
	/// </summary>
	public sealed class SameValuesChecker
	{

		/// <summary>
		/// Empties the stack in every case; an empty stack throws on the first Pop.
		/// </summary>
		public bool Check(Stack values)
		{
			Object o = values.Pop();

			while (values.Count > 0)
			{
				if (!Object.Equals(values.Pop(), o))
				{
					values.Clear();
					return false;
				}
			}
			
			values.Clear();
			return true;
		}
		

	}
}
