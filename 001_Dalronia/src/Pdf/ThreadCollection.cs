namespace Dalronia.Pdf
{
  class ThreadCollection : PdfArrayCollection
  {
    /// <summary>
    /// Passes create as false in every case.
    /// </summary>
    public ThreadCollection(PdfDirectObject array)
      : base(array, false) { }

    public static ThreadCollection Create(Document document)
    {
      // Reads the catalog's Threads entry; if it is missing or not a direct object, the cast passes
      // null.
      return new ThreadCollection(document.Catalog["Threads"] as PdfDirectObject);
    }

    internal override object CreateItem(PdfDirectObject obj)
    {
      return Resources.Get(obj, typeof(ArticleThread));
    }

    public ArticleThread this[int index]
    {
      get { return GetItem(index) as ArticleThread; }
      set { SetItem(index, value, value.Content); }
    }

    public void Add(ArticleThread value) { this[Count] = value; }

    public void Remove(ArticleThread value) { RemoveItem(value); }

    public void RemoveAt(int index) { RemoveItemAt(index); }
  }
}
