namespace Dalronia.Pdf
{
    /// <summary>
    /// A go-to action.
    /// </summary>
    internal class GoToAction : Action
    {
        public const string Type = "GoTo";

        public GoToAction(PdfDirectObject dictionary) : base(dictionary) { }

        /// <summary>
        /// Builds the dictionary, wraps it through Resources.Get, then optionally makes it
        /// indirect. The destination is left unset for the public overloads to fill.
        /// </summary>
        private static GoToAction Create(bool makeIndirect)
        {
            // Create the dictionary first
            PdfDictionary hashtable = PdfFactory.CreateDictionary();
            // S is set first, so the dictionary already names its action type when Resources.Get
            // receives it.
            hashtable["S"] = PdfFactory.CreateName(Type);

            GoToAction goTo = Resources.Get(hashtable, typeof(GoToAction)) as GoToAction;

            if (makeIndirect) PdfFactory.MakeIndirect(hashtable);

            return goTo;
        }

        /// <summary>
        /// Creates a go-to action that references the specified <paramref name="dest"/>.
        /// </summary>
        /// <param name="dest">The destination of the go-to action.</param>
        /// <returns>A go-to action.</returns>
        public static GoToAction Create(Destination dest)
        {
            // This overload always makes the action indirect. Use the bool overload to keep it
            // direct.
            GoToAction goTo = Create(true);
            goTo.Destination = dest;
            return goTo;
        }

        /// <summary>
        /// Creates a go-to action that references the specified <paramref name="dest"/>.
        /// </summary>
        /// <param name="dest">The destination of the go-to action.</param>
        /// <returns>A go-to action.</returns>
        public static GoToAction Create(bool makeIndirect, Destination dest)
        {
            GoToAction goTo = Create(makeIndirect);
            goTo.Destination = dest;
            return goTo;
        }

        /// <summary>
        /// Gets or sets the destination of this go-to action.
        /// </summary>
        public Destination Destination
        {
            get
            {
                PdfDirectObject dict = this.Entries["D"] as PdfDirectObject;
                return Resources.Get(dict, typeof(Destination)) as Destination;
            }
            set
            {
                // Stores the destination's Content rather than the Destination wrapper. A null
                // destination throws.
                this.Entries["D"] = value.Content;
            }
        }
    }
}
