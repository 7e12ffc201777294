using System;
using System.Windows.Forms;

namespace lanviTor.Windows
{
	/// <summary>
	/// Pairs a key with the text shown; the combo box displays ToString, which is DisplayValue.
	/// </summary>
	public struct ComboBoxItem<TKey>
	{
		public TKey Key { get; private set; }
		public string DisplayValue { get; private set; }

		public ComboBoxItem(TKey key, string displayValue):this()
		{
			Key = key;
			DisplayValue = displayValue;
		}

		public override string ToString()
		{
			return DisplayValue;
		}
	}

	/// <summary>
	/// Shortcuts for <see cref="ComboBox"/>
	/// </summary>
	public static class ComboBoxExtensions
	{
		/// <summary>
		/// Gets the selected item on a selected item is exists. Otherwise returns default.
		/// </summary>
		/// <typeparam name="T">Type of item</typeparam>
		/// <param name="comboBox">Combobox.</param>
		/// <returns>The selected item.</returns>
		public static T GetSelectedItem<T>(this ComboBox comboBox)
		{
			object item = comboBox.SelectedItem;
			// Returns default when nothing is selected or the item is of another type.
			return item is T ? (T)item : default(T);
		}

		/// <summary>
		/// Selects the first item that matches the predicate.
		/// </summary>
		/// <typeparam name="T">Type of item</typeparam>
		/// <param name="comboBox">Combobox.</param>
		/// <param name="predicate">Predicate to match.</param>
		public static void SetSelectedItem<T>(this ComboBox comboBox, Func<T, bool> predicate)
		{
			// Picks the first match; with none, the selection is left unchanged.
			for (int i = 0; i < comboBox.Items.Count; i++)
			{
				if (comboBox.Items[i] is T && predicate((T)comboBox.Items[i]))
				{
					comboBox.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// Adds the key value.
		/// </summary>
		/// <typeparam name="TKey">The type of the t key.</typeparam>
		/// <param name="collection">The collection.</param>
		/// <param name="key">The key.</param>
		/// <param name="displayValue">The display value.</param>
		public static void AddKeyValue<TKey>(this ComboBox.ObjectCollection collection,
											TKey key,
											string displayValue)
		{
			collection.Add(new ComboBoxItem<TKey>(key, displayValue));
		}

		/// <summary>
		/// Gets the selected key.
		/// </summary>
		/// <typeparam name="TKey">The type of the t key.</typeparam>
		/// <param name="comboBox">The combo box.</param>
		/// <returns>TKey.</returns>
		public static TKey GetSelectedKey<TKey>(this ComboBox comboBox)
		{
			// With nothing selected this gives default(TKey), such as 0 for int.
			return GetSelectedItem<ComboBoxItem<TKey>>(comboBox).Key;
		}

		/// <summary>
		/// Sets the selected key.
		/// </summary>
		/// <typeparam name="TKey">The type of the t key.</typeparam>
		/// <param name="comboBox">The combo box.</param>
		/// <param name="key">The key.</param>
		public static void SetSelectedKey<TKey>(this ComboBox comboBox, TKey key)
		{
			comboBox.SetSelectedItem<ComboBoxItem<TKey>>(item => item.Key.Equals(key));
		}

		/// <summary>
		/// Adds the enum.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <param name="enumValue">The enum value.</param>
		/// <param name="displayValue">The display value.</param>
		public static void AddEnum(this ComboBox.ObjectCollection collection, Enum enumValue, string displayValue)
		{
			// Enums are stored as int keys; a value outside the int range throws
			// OverflowException.
			collection.AddKeyValue(Convert.ToInt32(enumValue), displayValue);
		}

		/// <summary>
		/// Adds the enum.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <param name="enumValue">The enum value.</param>
		public static void AddEnum(this ComboBox.ObjectCollection collection, Enum enumValue)
		{
			collection.AddKeyValue(Convert.ToInt32(enumValue), enumValue.ToString());
		}

		/// <summary>
		/// Gets the selected enum.
		/// </summary>
		/// <typeparam name="TEnum"> </typeparam>
		/// <param name="comboBox">The combo box.</param>
		/// <returns>TEnum.</returns>
		/// <exception cref="System.ArgumentException">T must be an enum!</exception>
		public static TEnum GetSelectedEnum<TEnum>(this ComboBox comboBox)
		{
			if (!typeof(TEnum).IsEnum)
				throw new ArgumentException("T must be an enum!");
			// A boxed int unboxes only to an enum whose underlying type is int; others throw
			// InvalidCastException. No selection yields the enum value 0.
			return (TEnum)(object)GetSelectedKey<int>(comboBox);
		}

		/// <summary>
		/// Sets the selected enum.
		/// </summary>
		/// <param name="comboBox">The combo box.</param>
		/// <param name="enumValue">The enum value.</param>
		public static void SetSelectedEnum(this ComboBox comboBox, Enum enumValue)
		{
			comboBox.SetSelectedKey(Convert.ToInt32(enumValue));
		}

		/// <summary>
		/// attach / remove an event for auto adjust the combobox items while drop down
		/// it doesnt have win api to auto adjust the drop down width, so do it manually
		/// </summary>
		public static void SetAutoAdjustItems(this ComboBox comboBox, bool adjust)
		{
			// Each call with true adds another subscription; each false removes one.
			if (comboBox == null) return;
			if (adjust)
				comboBox.DropDown += AdjustWidthComboBox_DropDown;
			else
				comboBox.DropDown -= AdjustWidthComboBox_DropDown;
		}
		private static void AdjustWidthComboBox_DropDown(object sender, EventArgs e)
		{
			ComboBox senderComboBox = (ComboBox)sender;
			int width = senderComboBox.DropDownWidth;
			System.Drawing.Graphics g = senderComboBox.CreateGraphics();
			System.Drawing.Font font = senderComboBox.Font;
			// Room for the scroll bar is added only when the list holds more items than it shows
			// at once.
			int vertScrollBarWidth = (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;

			int newWidth;
			foreach (object item in senderComboBox.Items)
			{
				if (item != null)
				{
					newWidth = (int)g.MeasureString(item.ToString(), font).Width
					   + vertScrollBarWidth;
					// The width only grows. Example: current 120, longest item measures 150,
					// scroll bar 17: width becomes 167.
					if (width < newWidth)
					{
						width = newWidth;
					}
				}
			}
			g.Dispose();
			senderComboBox.DropDownWidth = width;
		}
	}
}
