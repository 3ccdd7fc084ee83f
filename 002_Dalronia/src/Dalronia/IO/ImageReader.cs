using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Dalronia.IO
{
	/// <summary>
	/// Images already read within one document (the scope a resource shares with its children),
	/// keyed by the content of their stream: the same picture linked twice is decoded once.
	/// Each call reads the stream from its start and sets it back there, so the stream must be
	/// seekable.
	/// </summary>
	internal class ImageReader
	{
		private readonly Dictionary<string, object> _images = new Dictionary<string, object>();

		/// <summary>Whether an image with the same content was read before in this scope.</summary>
		public bool CanParse(Stream stream)
		{
			string key = GetKey(stream);
			lock (_images)
				return _images.ContainsKey(key);
		}

		/// <summary>The image read before from the same content, or null.</summary>
		public T Parse<T>(Stream stream) where T : class
		{
			string key = GetKey(stream);
			object image;
			lock (_images)
				_images.TryGetValue(key, out image);
			return image as T;
		}

		/// <summary>Keeps <paramref name="image"/> as the image of this content and returns it.</summary>
		public T Replace<T>(Stream stream, T image) where T : class
		{
			string key = GetKey(stream);
			lock (_images)
				_images[key] = image;
			return image;
		}

		private static string GetKey(Stream stream)
		{
			stream.Position = 0;
			byte[] hash;
			using (SHA1 sha = SHA1.Create())
				hash = sha.ComputeHash(stream);
			stream.Position = 0;
			return Convert.ToBase64String(hash) + ":" + stream.Length;
		}
	}
}
