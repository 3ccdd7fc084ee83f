/*
 * Reads the src attribute of an image element into a single string, which is null when the
 * attribute is missing or empty, and returns the reader to the element node afterward.
 */
namespace Dalronia.WordML
{
	/// <summary>
	/// image source
	/// </summary>
	internal class ImageSource
	{
		private string source;

		public ImageSource()
		{
			Reset();
		}

		public ImageSource(ImageSource other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			source = other.GetSource();
		}

		public ImageSource(WordMlReader reader)
		{
			Reset();

			ReadImageSource(reader);
		}

		protected void ReadImageSource(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string value = null;

				value = reader.GetAttribute("src");

				if (value != null && value.Length != 0)
				{
					source = value;
				}
			}

			reader.MoveToElement();
		}

		public string GetSource()
		{
			return source;
		}

		protected void Reset()
		{
			source = null;
		}
	}
}
