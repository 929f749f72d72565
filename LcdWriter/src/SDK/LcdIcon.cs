#pragma warning disable 1574
using System.Collections;

namespace LcdWriter.SDK
{
	/// <summary>
	/// Represents a custom character to use on the LCD.
	/// </summary>
	public class LcdIcon : System.IComparable
	{
		private IconType iconType;
		private byte[] iconValue;

		/// <summary>
		/// Gets or sets the type of this icon.
		/// </summary>
		/// <value>The type of icon.</value>
		public IconType IconType
		{
			get { return iconType; }
			set { iconType = value; }
		}

		/// <summary>
		/// Gets or sets the character this icon uses.
		/// </summary>
		/// <value>The icon value.</value>
		public byte[] IconValue
		{
			get { return iconValue; }
			set { iconValue = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LcdIcon"/> class.
		/// </summary>
		/// <param name="IconType">Type of the icon.</param>
		/// <param name="IconValue">The icon value.</param>
		public LcdIcon(IconType IconType, byte[] IconValue)
		{
			this.IconType = IconType;
			this.IconValue = IconValue;
		}

		#region IComparable Members

		/// <summary>
		/// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
		/// </summary>
		/// <param name="obj">An object to compare with this instance.</param>
		/// <returns>
		/// A value that indicates the relative order of the objects being compared. The return value has these meanings: 
		///     Value 
		///     Meaning 
		///     Less than zero 
		///     This instance precedes <paramref name="obj"/> in the sort order.
		///     Zero 
		///     This instance occurs in the same position in the sort order as <paramref name="obj"/>. 
		///     Greater than zero 
		///     This instance follows <paramref name="obj"/> in the sort order.
		/// </returns>
		public int CompareTo(object obj)
		{
			if (obj is LcdIcon)
			{
				LcdIcon temp = (LcdIcon)obj;
				return this.iconType.CompareTo(temp.iconType);
			}
			return 1;
		}

		#endregion
	}

	/// <summary>
	/// Stores a sorted list of all custom characters to load onto the LCD.
	/// </summary>
	public class LcdIconCollection : ArrayList
	{
		/// <summary>
		/// Adds the specified o.
		/// </summary>
		/// <param name="o">The o.</param>
		public void Add(LcdIcon o)
		{
			base.Add(o);
			this.Sort();
		}

		/// <summary>
		/// Removes the o.
		/// </summary>
		/// <param name="o">The o.</param>
		public void Remove(LcdIcon o)
		{
			base.Remove(o);
			this.Sort();
		}

		/// <summary>
		/// Gets or sets the <see cref="LcdIcon"/> at the specified i.
		/// </summary>
		public new LcdIcon this[int i]
		{
			get { return (LcdIcon)base[i]; }
			set { base[i] = value; }
		}
	}
}
