/*
 * Carries a field's name, caption and read-only flag as plain settable properties, with no checks
 * on the values.
 */
namespace Dalronia.Formatting.Fields
{
	internal class FieldResult
	{
		private string _Caption;
		private bool _IsReadOnly;
		private string _Name;

		public FieldResult()
		{
		}

		/// <summary>
		/// Sets only Name; Caption stays null and IsReadOnly false until assigned.
		/// </summary>
		public FieldResult(string name)
		{
			Name = name;
		}


		public string Caption 
		{
			get 
			{
				return _Caption;
			}
			set 
			{
				_Caption = value;
			}
		}

		public bool IsReadOnly
		{
			get 
			{
				return _IsReadOnly;
			}
			set 
			{
				_IsReadOnly = value;
			}
		}

		public string Name
		{
			get 
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}
	}
}
