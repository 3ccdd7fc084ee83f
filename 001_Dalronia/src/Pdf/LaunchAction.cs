namespace Dalronia.Pdf
{
	/// <summary>
	/// A launch action: opens or prints a file (F), with the Windows launch parameters (Win).
	/// </summary>
	internal class LaunchAction : Action
	{
		public const string Type = "Launch";

		public LaunchAction(PdfDirectObject dictionary) : base(dictionary) { }

		/// <summary>
		/// S is set before the dictionary is wrapped, as in the other actions' Create.
		/// </summary>
		public static LaunchAction Create(bool makeIndirect, string fileName, LaunchOptions parameters)
		{
			PdfDictionary hashtable = PdfFactory.CreateDictionary();
			hashtable["S"] = PdfFactory.CreateName(Type);
			LaunchAction launch = Resources.Get(hashtable, typeof(LaunchAction)) as LaunchAction;
			if (makeIndirect) PdfFactory.MakeIndirect(hashtable);
			hashtable["F"] = PdfFactory.CreateString(fileName);
			if (parameters != null)
				hashtable["Win"] = parameters.Entries;
			return launch;
		}
	}
}
