/*
 * Holds one relationship from a .rels part: its type, whether it points outside the package, and
 * its target path. For internal targets, the constructor turns the target into an absolute part
 * name, and GetTargetPart looks that name up in the owning collection's package.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;

using Zip.Archive;


namespace Dalronia.Packaging
{
	internal class PackageRelationship
	{
		private RelationshipCollection collection;
		private RelationshipType type;
		private bool isExternal;
		private string targetPath;

		/// <summary>
		/// A relative target resolves against the source part's URI, and a leading-slash target
		/// against the package base URI. The result is made relative to the base URI, unescaped and
		/// prefixed with "/". Without a source, the target only gets a "/" prefix.
		/// </summary>
		internal PackageRelationship(RelationshipCollection collection, string relationshipType, string target, bool external, PackagePart source)
		{
			this.collection = collection;
			type = RelationshipType.Create(relationshipType);
			this.targetPath = target;
			this.isExternal = external;
			if (this.isExternal == false)
			{
				if (source != null)
				{
					Uri targetUri;
					if (target.StartsWith("/"))
					{
						target = target.Substring("/".Length);
						targetUri = new Uri(source.Package.BaseUri, target);
					}
					else
					{
						targetUri = new Uri(source.Uri, target);
					}

					#region Skip
					
					// Hak for find a function
					#region Function for Mono

					try
					{
						// Uses the non-public UnescapePath when it exists, otherwise the public
						// UnescapeDataString; any exception is swallowed, and targetPath keeps
						// whatever value it held at that point.
						System.Reflection.MethodInfo unescapePath = typeof(System.Uri).GetMethod("UnescapePath" ,System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
						targetPath = source.Package.BaseUri.MakeRelativeUri(targetUri).OriginalString;

						if (unescapePath == null)							
						    targetPath = "/" + ((string)typeof(System.Uri).GetMethod("UnescapeDataString", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Invoke(null, new object[] { targetPath }));
						else
							targetPath = "/" + ((string)typeof(System.Uri).GetMethod("UnescapePath", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { targetPath, true }));

						
					}
					catch(Exception ex)
					{
                        string s = ex.Message;
					}
					#endregion

                    #endregion
				}
				else
				{
					targetPath = "/" + target;
				}
			}
		}

		public RelationshipType Type
		{
			get
			{
				return this.type;
			}
		}

		public bool IsExternal
		{
			get
			{
				return this.isExternal;
			}
		}

		public string TargetPath
		{
			get
			{
				return this.targetPath;
			}
		}

		/// <summary>
		/// Only external relationships have a standalone URI; internal ones throw.
		/// </summary>
		public Uri ToUri()
		{
			if (!this.isExternal)
			{
				throw new Exception();
			}
			return new Uri(this.targetPath);
		}

		/// <summary>
		/// If the stored path is not a registered part, its first segment is dropped once, and the
		/// shorter path is kept for later calls: "/xl/worksheets/sheet1.xml" becomes
		/// "/worksheets/sheet1.xml". A path with no second slash returns null and leaves path
		/// empty.
		/// </summary>
		public PackagePart GetTargetPart(out string path)
		{
			path = string.Empty;
			if ((this.isExternal == false) && (this.collection.Package[this.targetPath] == null))
			{
				int index = this.targetPath.IndexOf("/", 1);
				if (index == -1)
				{
					return null;
				}
				this.targetPath = this.targetPath.Substring(index);
			}
			path = this.targetPath;
			return this.collection.Package[this.targetPath];
		}

		/// <summary>
		/// Performs the same lookup and shortening without reporting the path.
		/// </summary>
		public PackagePart GetTargetPart()
		{
			if ((this.isExternal == false) && (this.collection.Package[this.targetPath] == null))
			{
				int index = this.targetPath.IndexOf("/", 1);
				if (index == -1)
				{
					return null;
				}
				this.targetPath = this.targetPath.Substring(index);
			}
			return this.collection.Package[this.targetPath];
		}
	}
}
