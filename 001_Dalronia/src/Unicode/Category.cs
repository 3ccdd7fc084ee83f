/*
 * Holds named byte constants in lettered groups and nothing else, apart from an empty constructor.
 */
namespace Dalronia.Unicode
{
	/// <summary>
	/// Summary description for Category.
	/// </summary>
	internal sealed class Category
	{
		/// <summary>
		/// GroupA runs from 0 to 9, with one constant per value.
		/// </summary>
		public const byte GroupA0 = 0;
		public const byte GroupA1 = 1;
		public const byte GroupA2 = 2;
		public const byte GroupA3 = 3;
		public const byte GroupA4 = 4;
		public const byte GroupA5 = 5;
		public const byte GroupA6 = 6;
		public const byte GroupA7 = 7;
		public const byte GroupA8 = 8;
		public const byte GroupA9 = 9;

		/// <summary>
		/// GroupB reuses 0 to 7, so a byte equal to GroupB3 also equals GroupA3; a value alone does
		/// not tell which group it belongs to.
		/// </summary>
		public const byte GroupB0 = 0;
		public const byte GroupB1 = 1;
		public const byte GroupB2 = 2;
		public const byte GroupB3 = 3;
		public const byte GroupB4 = 4;
		public const byte GroupB5 = 5;
		public const byte GroupB6 = 6;
		public const byte GroupB7 = 7;

		/// <summary>
		/// GroupC starts at 1 rather than 0 and runs to 36, so 0 is not a GroupC value.
		/// </summary>
		public const byte GroupC1 = 1;
		public const byte GroupC2 = 2;
		public const byte GroupC3 = 3;
		public const byte GroupC4 = 4;
		public const byte GroupC5 = 5;
		public const byte GroupC6 = 6;
		public const byte GroupC7 = 7;
		public const byte GroupC8 = 8;
		public const byte GroupC9 = 9;
		public const byte GroupC10 = 10;
		public const byte GroupC11 = 11;
		public const byte GroupC12 = 12;
		public const byte GroupC13 = 13;
		public const byte GroupC14 = 14;
		public const byte GroupC15 = 15;
		public const byte GroupC16 = 16;
		public const byte GroupC17 = 17;
		public const byte GroupC18 = 18;
		public const byte GroupC19 = 19;
		public const byte GroupC20 = 20;
		public const byte GroupC21 = 21;
		public const byte GroupC22 = 22;
		public const byte GroupC23 = 23;
		public const byte GroupC24 = 24;
		public const byte GroupC25 = 25;
		public const byte GroupC26 = 26;
		public const byte GroupC27 = 27;
		public const byte GroupC28 = 28;
		public const byte GroupC29 = 29;
		public const byte GroupC30 = 30;
		public const byte GroupC31 = 31;
		public const byte GroupC32 = 32;
		public const byte GroupC33 = 33;
		public const byte GroupC34 = 34;
		public const byte GroupC35 = 35;
		public const byte GroupC36 = 36;

		/// <summary>
		/// The Kind groups D, E and F also start at 1; D and E stop at 4, and F stops at 6.
		/// </summary>
		public const byte KindD1 = 1;
		public const byte KindD2 = 2;
		public const byte KindD3 = 3;
		public const byte KindD4 = 4;

		public const byte KindE1 = 1;
		public const byte KindE2 = 2;
		public const byte KindE3 = 3;
		public const byte KindE4 = 4;

		public const byte KindF1 = 1;
		public const byte KindF2 = 2;
		public const byte KindF3 = 3;
		public const byte KindF4 = 4;
		public const byte KindF5 = 5;
		public const byte KindF6 = 6;

		/// <summary>
		/// GroupG starts at 0 again and stops at 5.
		/// </summary>
		public const byte GroupG0 = 0;
		public const byte GroupG1 = 1;
		public const byte GroupG2 = 2;
		public const byte GroupG3 = 3;
		public const byte GroupG4 = 4;
		public const byte GroupG5 = 5;

		/// <summary>
		/// KindI holds 1 to 3; no group in the class uses the letter H.
		/// </summary>
		public const byte KindI1 = 1;
		public const byte KindI2 = 2;
		public const byte KindI3 = 3;

		/// <summary>
		/// The constructor does nothing; every member is a constant reached through the type name.
		/// </summary>
		public Category()
		{
		}
	}
}
