/*
 * Keeps a table of font entries found in one directory, in the installed system fonts, or in the
 * fixed set of standard Type1 fonts, and can write that table as XML and read it back. Each key is
 * the source file path; fonts of a collection file get the separator and their index appended, and
 * standard fonts get a prefix plus their name. Refresh rescans the source, copies the entries of
 * files not written since lastUpdate, re-reads the rest, and sets the caller's flag when anything
 * was re-read or the count changed. Equality and hashing use only the path.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using Dalronia.IO;

using System.Xml;

namespace Dalronia
{
	namespace Fonts
	{
		namespace Callbacks
		{
			using FontSource = Dalronia.ContentFile;
			#region === FontsFolder ===

			public class FontFolder : IEquatable<FontFolder>
			{
				#region === fields ===

				/// <summary>
				/// Adding uses Dictionary.Add, so a second font under an existing key throws
				/// instead of replacing the first.
				/// </summary>
				private Dictionary<String, FontKey> fonts = new Dictionary<String, FontKey>();
				private const String SystemFontsPath = "System Fonts";
				private const String CollectionIndexSeparator = "Collection Index = ";
				private const String Type1FontsPath = "PDF Type1 Fonts";
				private const String Type1FontPrefix = "PDF Type1 Font ";

				/// <summary>
				/// Created by the first CreateStandardFonts call and returned by every later call,
				/// whatever options those later calls pass.
				/// </summary>
				private static FontFolder standardFonts = null;

				private String path = null;
				/// <summary>
				/// Time of the last scan; Refresh compares file write times against it to decide
				/// whether to copy an entry or re-read the file.
				/// </summary>
				private DateTime lastUpdate;

				#endregion

				#region === ctor ===
				/// <summary>
				/// Instances come only from the static factories, which set path and lastUpdate
				/// themselves.
				/// </summary>
				private FontFolder() { }
				#endregion

				#region === private methods ===
				/// <summary>
				/// For example, a font named X is stored under "PDF Type1 Font X"; two fonts with
				/// the same name would throw.
				/// </summary>
				private void AddStandardFont(FontKey font)
				{
					this.fonts.Add(Type1FontPrefix + font.Name, font);
				}

				/// <summary>
				/// A font with a null or empty source path is dropped silently rather than stored
				/// under an empty key.
				/// </summary>
				private void AddFont(FontKey font)
				{
					if (String.IsNullOrEmpty(font.Source.Path)) return;
					this.fonts.Add(font.Source.Path, font);
				}

				/// <summary>
				/// The key is the path plus the separator plus the list position, so the third font
				/// of a.pfb is stored under "a.pfbCollection Index = 2".
				/// </summary>
				private void AddCollection(List<FontKey> collection)
				{
					for (var i = 0; i < collection.Count; i++)
					{
						this.fonts.Add(collection[i].Source.Path + CollectionIndexSeparator + i.ToString(), collection[i]);
					}
				}

				/// <summary>
				/// Matching on the path plus the separator keeps a file such as a.ttf from picking
				/// up the entries of a.ttf2.
				/// </summary>
				private void CopyEntries(String path, FontFolder target)
				{
					// Copies the entry stored under the plain path and every font of a collection file.
					foreach (var entry in this.fonts)
						if (entry.Key == path || entry.Key.StartsWith(path + CollectionIndexSeparator, StringComparison.Ordinal))
							target.fonts.Add(entry.Key, entry.Value);
				}

				private static void SkipElement(XmlReader reader)
				{
					// An empty element has no children to skip, so the reader stays on the last node
					// of what is skipped and the caller's next Read moves to the following sibling.
					if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
					{
						// The starting depth is saved so that nested elements closing inside do
						// not end the skip; the loop stops at the matching end element or at the
						// end of input.
						var depth = reader.Depth;
						while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)) { }
					}
				}
				#endregion

				#region === Properties and methods ===

				public int Count { get { return this.fonts.Count; } }
				public String Path { get { return this.path; } }

				public static FontFolder LoadSystemFonts(FileProvider fileProvider, FaceOptions options)
				{
					var fontsFolder = new FontFolder();
					fontsFolder.path = SystemFontsPath;
					// The timestamp is taken before scanning, so a file written during the scan
					// counts as newer and is re-read by the next Refresh.
					fontsFolder.lastUpdate = DateTime.Now;

					var fontDirs = InstalledFontFinder.GetInstalledFontFiles().Keys;

					foreach (var path in fontDirs)
					{
						var file = fileProvider.Create(path);

						if (!FontSource.IsReadable(file)) continue;

						if (Font.IsFontFile(file))
						{
							var fontDir = FontKey.Create(file, options);
							if (fontDir != null) 
								fontsFolder.AddFont(fontDir);
						}
						else if (Font.IsPfbFile(file))
						{
							var fontDirs2 = Font.ReadCollection(file, options);
							if (fontDirs2 != null && fontDirs2.Count != 0)
								fontsFolder.AddCollection(fontDirs2);
						}
					}
					return fontsFolder;
				}

				public static FontFolder CreateStandardFonts(FaceOptions options)
				{
					if (standardFonts != null) return standardFonts;

					standardFonts = new FontFolder();
					standardFonts.path = Type1FontsPath;
					standardFonts.lastUpdate = DateTime.Now;

					// Creates ids 0 through 13 in order; the options only matter on the first
					// call, since later calls return the cached folder.
					for(int i = 0; i < 14; i++)
						standardFonts.AddStandardFont(FontKey.Create((FontNameId)i, options));

					return standardFonts;
				}

				/// <summary>
				/// Expects the reader on a fonts-folder element as written by Save. Returns null
				/// when the path attribute is missing or names a directory that does not exist.
				/// </summary>
				public static FontFolder Create(XmlReader reader, FileProvider fileProvider, FaceOptions options)
				{
					var ff = new FontFolder();

					if (reader.MoveToFirstAttribute())
					{
						do
						{
							if (reader.LocalName == "last-update")
								DateTime.TryParse(reader.Value, out ff.lastUpdate);
							else if (reader.LocalName == "path")
								ff.path = reader.Value;
						} while (reader.MoveToNextAttribute());
						// Moves the reader from the attributes back to the element, so that
						// IsEmptyElement and the Read loop start from the element itself.
						reader.MoveToElement();
					}

					if (ff.path == null || !Directory.Exists(ff.path))
						return null;

					if (reader.IsEmptyElement)
						return ff;

					// Child elements named font become entries and all other nodes are skipped.
					// Because skipped elements are consumed up to their own end tag, the first end
					// element seen here closes the folder.
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								if (reader.LocalName == "font")
								{
									var font = FontKey.Create(reader, fileProvider, options);
									// The fonts of one collection file share its path, so their
									// index keeps their keys apart, as in AddCollection.
									if (font != null && font.sourceKind == 1)
										ff.fonts.Add(font.Source.Path + CollectionIndexSeparator + font.FaceIndex.ToString(), font);
									else if (font != null)
										ff.AddFont(font);
								} else SkipElement(reader);
								break;

							case XmlNodeType.EndElement:
								return ff;

							default:
								SkipElement(reader);
								break;
						}
					}
					return ff;
				}

				/// <summary>
				/// Scans the files the provider lists for the folder, using the same classification
				/// as LoadSystemFonts; unlike the XML factory, it does not check that the directory
				/// exists.
				/// </summary>
				public static FontFolder Create(String folder, FileProvider fileProvider, FaceOptions options)
				{
					var ff = new FontFolder();
					ff.lastUpdate = DateTime.Now;
					ff.path = folder;

					foreach (var file in fileProvider.GetFiles(folder))
					{
						if (!FontSource.IsReadable(file)) continue;

						if (Font.IsFontFile(file))
						{
							var fontDir = FontKey.Create(file, options);
							if (fontDir != null)
								ff.AddFont(fontDir);
						}
						else if (Font.IsPfbFile(file))
						{
							var fontDirs = Font.ReadCollection(file, options);
							if (fontDirs != null && fontDirs.Count != 0)
								ff.AddCollection(fontDirs);
						}
					}
					return ff;
				}

				#endregion

				#region === public methods ===

				/// <summary>
				/// Two folders are equal when their paths match, whatever fonts they hold.
				/// </summary>
				public bool Equals(FontFolder other)
				{
					return this.path == other.path;
				}

				public override int GetHashCode()
				{
					return this.path.GetHashCode();
				}

				/// <summary>
				/// The flag is only ever set to true and never cleared, so one variable can collect
				/// changes across several folders.
				/// </summary>
				public void Refresh(ref Boolean changed, FileProvider fileProvider, FaceOptions options)
				{
					if (this.path == SystemFontsPath)
					{
						var keys = InstalledFontFinder.GetInstalledFontFiles().Keys;
						var fonts = new FontFolder();
						foreach (var key in keys)
						{
							// An installed file not written since the last scan keeps its copied
							// entries; any other file is re-read and marks a change, even when it
							// yields no font.
							if (File.GetLastWriteTime(key) < this.lastUpdate)
								CopyEntries(key, fonts);
							else
							{
								var file = fileProvider.Create(key);
								if (FontSource.IsReadable(file))
								{
									if (Font.IsFontFile(file))
									{
										var fontDir = FontKey.Create(file, options);
										if (fontDir != null)
											fonts.AddFont(fontDir);
									}
									else if (Font.IsPfbFile(file))
									{
										var fontDirs = Font.ReadCollection(file, options);
										if (fontDirs != null && fontDirs.Count != 0)
											fonts.AddCollection(fontDirs);
									}
								}
								changed = true;
							}
						}
						// Files no longer installed set no flag inside the loop; the count
						// comparison is what reports their loss.
						if (this.fonts.Count != fonts.Count) 
							changed = true;
						this.fonts = fonts.fonts;
						this.lastUpdate = DateTime.Now;
						return;
					}

					var dir = new DirectoryInfo(this.path);
					if (!dir.Exists)
					{
						// This is the field table: if the directory is gone, its entries are
						// dropped, and a change is flagged only when there were any.
						if (fonts.Count != 0)
						{
							changed = true;
							fonts.Clear();
						}
						lastUpdate = DateTime.Now;
						return;
					}

					// If the directory itself was not written since the last scan, the entries are
					// kept as they are and only the timestamp moves forward.
					if (dir.LastWriteTime <= lastUpdate)
					{
						lastUpdate = DateTime.Now;
						return;
					}

					var fts = new FontFolder();
					foreach (var file in fileProvider.GetFiles(this.path))
					{
						if (String.IsNullOrEmpty(file.Path)) continue;

						// Files older than the last scan keep their loaded entries, including every
						// font of a collection file; files that held no font keep none.
						if (file.LastWriteTime < lastUpdate)
						{
							CopyEntries(file.Path, fts);
						}
						else
						{
							if (FontSource.IsReadable(file))
							{
								if (Font.IsFontFile(file))
								{
									var fontDir = FontKey.Create(file, options);
									if (fontDir != null)
										fts.AddFont(fontDir);
								}
								else if (Font.IsPfbFile(file))
								{
									var fontDirs = Font.ReadCollection(file, options);
									if (fontDirs != null && fontDirs.Count != 0)
										fts.AddCollection(fontDirs);
								}
							}
							changed = true;
						}
					}
					// A removed file never appears in the loop, so only a difference in the count
					// can report it.
					if (this.fonts.Count != fts.Count) 
						changed = true;
					this.fonts = fts.fonts;
					this.lastUpdate = DateTime.Now;
				}

				/// <summary>
				/// Writes the path, last-update as DateTime.ToString text (which the XML factory
				/// reads back with TryParse), and then each font's own element.
				/// </summary>
				public void Save(XmlTextWriter writer)
				{
					writer.WriteStartElement("fonts-folder");
					writer.WriteAttributeString("path", this.path);
					writer.WriteAttributeString("last-update", this.lastUpdate.ToString());

					foreach (var fontDir in this.fonts.Values)
						fontDir.Save(writer);

					writer.WriteEndElement();
				}

				/// <summary>
				/// Exposes the live values of the table rather than a snapshot.
				/// </summary>
				internal ICollection<FontKey> FontList { get { return this.fonts.Values; } }

				#endregion
			}
			#endregion
		}
	}
}
