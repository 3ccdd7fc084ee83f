/*
 * Holds one relationship from a relationships part: its type as a shared PackageRelationshipType,
 * an external flag and a target. External targets keep their text. Internal ones become package
 * paths starting with "/", so GetPart can look them up in the package, and GetBase64Content reads
 * that part's stream into a base64 string.
 */
using System;
using System.IO;
using System.Reflection;

namespace Dalronia.Packaging.Flat
{
	internal class PackageRelationship
	{
		private RelationshipsPart owner;

		private PackageRelationshipType relationshipType;

		private bool external;

		private string target;

		internal PackageRelationship(RelationshipsPart owner, string type, string target, bool external, PackagePart sourcePart)
		{
			this.owner = owner;
			relationshipType = PackageRelationshipType.Create(type);
			this.target = target;
			this.external = external;
			if (this.external)
			{
				return;
			}
			if (sourcePart == null)
			{
				// Without a source part the target is only rooted, so "word/document.xml" becomes
				// "/word/document.xml".
				this.target = target.StartsWith("/") ? target : "/" + target;
				return;
			}
			Uri uri;
			// A relative target resolves against the source part's URI; a rooted one resolves
			// against the package base URI after its leading slash is removed.
			if (!target.StartsWith("/"))
			{
				uri = new Uri(sourcePart.Uri, target);
			}
			else
			{
				target = target.Substring(1);
				uri = new Uri(sourcePart.Package.BaseUri, target);
			}
			// If any step throws, the exception is swallowed and target keeps whatever value it
			// had reached by then.
			try
			{
				// The non-public unescape method is looked up by reflection; when it is absent,
				// the public UnescapeDataString is used instead, and either result gets a leading
				// "/".
				MethodInfo method = typeof(Uri).GetMethod("UnescapePath", BindingFlags.Static | BindingFlags.NonPublic);
				this.target = sourcePart.Package.BaseUri.MakeRelative(uri);
				if (method == null)
				{
					this.target = ("/" + (string)typeof(Uri).GetMethod("UnescapeDataString", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[]
					{
						this.target
					}));
					return;
				}
				this.target = "/" + (string)method.Invoke(null, new object[]
				{
					this.target,
					true
				});
				return;
			}
			catch (System.Exception)
			{
			}
		}

		public PackageRelationshipType Type
		{
			get
			{
				return this.relationshipType;
			}
		}

		public bool IsExternal
		{
			get
			{
				return this.external;
			}
		}

		public string Target
		{
			get
			{
				return this.target;
			}
		}

		public System.Uri ToUri()
		{
			if (this.external)
			{
				return new System.Uri(this.target);
			}
			// Only external relationships convert to a Uri; internal ones throw.
			throw new System.Exception();
		}

		public string GetBase64Content()
		{
			if (this.external)
			{
				return this.target;
			}
			// Internal only: the part is read in 1024-byte blocks, and an empty string comes back
			// when the package has no part at the target.
			PackagePart part = this.GetPart();
			if (part != null)
			{
				Stream stream = part.GetStream();
				MemoryStream memoryStream = new MemoryStream();
				byte[] array = new byte[1024];
				int count;
				while ((count = stream.Read(array, 0, array.Length)) != 0)
				{
					memoryStream.Write(array, 0, count);
				}
				stream.Close();
				string result = System.Convert.ToBase64String(memoryStream.ToArray());
				memoryStream.Close();
				return result;
			}
			return "";
		}

		/// <summary>
		/// Other name of GetPart, as the DOCX converter calls it.
		/// </summary>
		public PackagePart GetTargetPart()
		{
			return GetPart();
		}

		public PackagePart GetPart()
		{
			if (!this.external)
			{
				// Looks the normalized target path up in the package of the relationships part;
				// external relationships throw.
				return this.owner.Package[this.target];
			}
			throw new System.Exception();
		}
	}
}
