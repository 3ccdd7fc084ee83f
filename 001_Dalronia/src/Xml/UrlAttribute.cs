using System;
using Dalronia.SVG;

namespace Dalronia.Xml
{
	/// <summary>
	/// Summary description for UrlAttribute.
	/// </summary>
	internal class UrlAttribute : XmlAttribute
	{
		/// <summary>
		/// Holds the value.
		/// </summary>
		protected string ParsedValue;
		/// <summary>
		/// Whether the referenced resource is not a local file.
		/// </summary>
		protected bool RemoteFlag;


		/// <summary>
		/// The URI of this href
		/// </summary>
		private Uri hrefUri = null;
		/// <summary>
		/// Gets the URI of the path containing the element of this href,
		/// or null if the href doesn't point to an outside.
		/// </summary>
		public Uri Uri{get{return hrefUri;}}

		/// <summary>
		/// Extension of element referred by the href.
		/// </summary>
		private string extension = "";
		/// <summary>
		/// Extension of element referred by the href.
		/// </summary>
		public string Extension{get{return extension;}}
		/// <summary>
		/// Constructs the object.
		/// </summary>
		public UrlAttribute(XmlLoader context) : base(context){}
		/// <summary>
		/// Constructs the object.
		/// </summary>
		/// <param name="value">The name of the attribute to be created.</param>
		public UrlAttribute(XmlLoader context, string value) : base(context, value){}
        
		/// <summary>
		/// Constructs the object.
		/// </summary>
		/// <param name="value">The value of the attribute.</param>
		/// <param name="uri">URI where the attribute is defined.</param>
		public UrlAttribute(XmlLoader context, string value, System.Uri uri) : base(context)
		{
			this.hrefUri = uri;
			Parse(value);
		}
		/// <summary>
		/// Constructs the object.
		/// </summary>
		/// <param name="value">The value of the attribute.</param>
		/// <param name="name">The name of the attribute.</param>
		public UrlAttribute(XmlLoader context, string value, string name) : base(context, value, name){}

		/// <summary>
		/// Parses the href value, turns it to a relative path, and extracts the external part of it, if there is one.
		/// </summary>
		/// <param name="value">The value to be parsed.</param>
		protected override void Parse(string value)
		{
			if(value == null || value.Length == 0)
				return;

			if(value.StartsWith("url("))
			{
				value = value.Trim();
				value = value.Substring(4, value.Length - 5);
			}		
			value = value.Replace('\'', '"');
			value = value.Replace('(', '"');
			value = value.Replace(')', '"');
			value = value.Replace('\'', '"');

			if(value.Length > 0)
			{
				if(value[0].Equals('"'))
				{
					value = value.Remove(0, 1);
					value = value.Remove(value.Length - 1, 1);
				}
			}
			
			
			string resolved = value;
			System.Uri baseUri;
			if(context != null)
			{
				try
				{
					baseUri = new System.Uri(context.sourcePath, true);
					resolved = ResolveUrl(baseUri, value);
				}
				catch(System.Exception)
				{
					resolved = value;
				}
			}
			
			if(value.StartsWith("#"))
				resolved = value;
						
			string localPath = resolved;
			if (hrefUri != null)
			{
				hrefUri = new System.Uri(hrefUri, resolved);
				localPath = hrefUri.LocalPath;
			}

			int nameStart, dotIndex;
			if(System.IO.File.Exists(localPath))
			{
				RemoteFlag = false;
				extension = new System.IO.FileInfo(localPath).Extension.ToLower();
			}
			else
			{
				RemoteFlag = true;
				nameStart = resolved.LastIndexOfAny(new char[]{'/', ':'}) + 1;
				dotIndex = resolved.LastIndexOf(".", resolved.Length - 1, resolved.Length - nameStart);
				if(dotIndex != -1)			
					extension = resolved.Substring(dotIndex).ToLower();
			}
		

			ParsedValue = resolved;
		}

		/// <summary>
		/// Resolves the path against the base URI to make it absolute.
		/// Differentiates the http reference from file path reference.
		/// For instance, the source of "file.svg" and of an absolute http path
		/// ending in "images/file.svg" would be the same, because the source path
		/// of the file.svg is a part of the "http:" path.
		/// If we don't make this difference, the link to the first file would try to find the file.svg
		/// in the subdirectory of the "http:", and obviously it fails to find it.
		/// </summary>
		/// <param name="documentUri">The base URI of the document containing this attribute.</param>
		/// <param name="value">The value to be parsed.</param>
		/// <returns>The absolute path.</returns>
		public string ResolveUrl(System.Uri documentUri, string value)
		{
			if(value == null)
			{
				if(documentUri != null)
					return documentUri.Authority;
				else 
					return value;
			}
			
			if(value.Length == 0 || value == "url()")
			{
				if(documentUri != null)
					return documentUri.Authority;
				else 
					return value;
			}
			if(value.Length > 4)
			{
				string _prefix = value.Substring(0, 4);
				if(_prefix.Equals("url("))
				{
				value = value.Trim();
					value = value.Substring(4, value.Length - 5);
				}
			}
			if(value.IndexOf(":") != -1)
				return value;

			if(documentUri == null)
				return value;

			if(!documentUri.IsFile)
			{
				System.Uri baseUri = documentUri;
				if(baseUri != null)
				{
					string _topPath = baseUri.Host;
					string _path = baseUri.AbsoluteUri;
					if(baseUri.Query != null && baseUri.Query.Length > 0)
						_path = _path.Remove(_path.Length - baseUri.Query.Length, baseUri.Query.Length);

					if(value[0] != '/')
					{
						int _changedSegments = 0;
						if( baseUri.Segments.Length > 0 && !baseUri.Segments[baseUri.Segments.Length-1].EndsWith("/"))
						{
							_path = _path.Remove(_path.Length -baseUri.Segments[baseUri.Segments.Length-1].Length, baseUri.Segments[baseUri.Segments.Length-1].Length);
							_path = _path.Remove(_path.Length-1,1);
							_changedSegments = 1;
						}
						string _u = (string)value.Clone();
						int _i = 0;

						while(_u.IndexOf("../") != -1)
						{
							_u = _u.Remove(0, 3);
							_i++;
						}
						for(int j = 0; j < _i; j++)
						{
							if(baseUri.Segments.Length - 1 - j - _changedSegments > 0)
								_path = _path.Remove(_path.Length - baseUri.Segments[baseUri.Segments.Length - 1 - j - _changedSegments].Length, baseUri.Segments[baseUri.Segments.Length - 1 - j - _changedSegments].Length);
						}
						value = value.Remove(0, _i*3);
						value = "/" + value;
						_path = _path + value;
					}
					else
						_path = baseUri.GetLeftPart(UriPartial.Authority) + value;

					if(_path.IndexOf("://") == -1 && _path.IndexOf("http:\\") == -1)
						_path = "http://"+_path;

					return _path;
				}
			}
			else
			{
				System.Uri baseUri = documentUri;
				if(baseUri != null)
				{
					string _topPath = baseUri.Host;
					string _path = baseUri.AbsolutePath;
					if(value[0] == '/' && value[1] == '/')
						return value;
					
					if(value[0] == '\\' && value[1] == '\\')
						return value;
					

					if(value[0] != '/')
					{
						int _cs =0;
						if(baseUri.Segments.Length>0 && !(baseUri.Segments[baseUri.Segments.Length-1].EndsWith("/")))
						{
							_path = _path.Remove(_path.Length-baseUri.Segments[baseUri.Segments.Length-1].Length,baseUri.Segments[baseUri.Segments.Length-1].Length);
							_path = _path.Remove(_path.Length-1,1);
							_cs = 1;
						}
						string _u = (string)value.Clone();
						int _i = 0;

						while(_u.IndexOf("../") != -1)
						{
							_u = _u.Remove(0, 3);
							_i++;
						}
						for(int j=0; j<_i; j++)
						{
							if(baseUri.Segments.Length-1-j-_cs > 0)
								_path = _path.Remove(_path.Length-baseUri.Segments[baseUri.Segments.Length-1-j-_cs].Length,baseUri.Segments[baseUri.Segments.Length-1-j-_cs].Length);
						}
						value = value.Remove(0, _i*3);
						value = "/" + value;
						_path =_path + value;
						if(_topPath != null && _topPath.Length > 0)
							_path = "//" + _topPath + _path;
					}
					else
					{
						if(_path.IndexOf(":/") == -1)
							return value;
						else
						{
							string _prefix = _path.Substring(0, _path.IndexOf(":/") + 2);
							if(_topPath != null && _topPath.Length > 0)
								_path = "//" + _topPath + _prefix + value;
							else
								_path = _prefix + value;
						}
					}

					return _path;
				}
			}
			return value;
		}

		/// <summary>
		/// Creates a new object with no value.
		/// </summary>
		protected override void InitDefaults()
		{
			ParsedValue = "";
			RemoteFlag = true;
		}

		/// <summary>
		/// Gets or sets the value of the attribute.
		/// </summary>
		public string Value
		{
			get{return ParsedValue;}
			set{ParsedValue = value;}
		}

		/// <summary>
		/// Gets if the pointee attribute is external(is defined in an external file).
		/// </summary>
		public bool IsRemote{get{return RemoteFlag;}}
		public override string ToString()
		{
			return ParsedValue;
		}
	}
}
