/*
 * Reads one w:r run element child by child and writes its content as XSL-FO. Before the first
 * child that needs formatting, it merges in the run style's resolved formatting from the
 * stylesheet, then the parent properties. Each child kind goes to its own writer, and shared
 * reader flags and counters are updated along the way. Tab index and smallest font size are passed
 * by reference so the caller's counters carry across runs. Field data, color and a kept break are
 * exposed through getters.
 */
namespace Dalronia.WordML {
	internal class RunReader {
		public RunReader(WordMlReader reader, FoWriter auxWriter, FoWriter writer, ParagraphProperties paragraphProperties, RunProperties parentProperties, ref int tabIndex, ref int minFontSize) {
			InitializeRunState();
			ReadRunContent(reader, auxWriter, writer, paragraphProperties, parentProperties, ref tabIndex, ref minFontSize);
		}
		/// <summary>
		/// This constructor also attaches a field context, which is passed to InlineRunWriter for
		/// text children.
		/// </summary>
		public RunReader(WordMlReader reader, FoWriter auxWriter, FoWriter writer, ParagraphProperties paragraphProperties, RunProperties parentProperties, ref int tabIndex, ref int minFontSize, DocumentField runContext) {
			InitializeRunState();
			RunContext = runContext;
			ReadRunContent(reader, auxWriter, writer, paragraphProperties, parentProperties, ref tabIndex, ref minFontSize);
		}
		protected void ReadRunContent(WordMlReader reader, FoWriter auxWriter, FoWriter writer, ParagraphProperties paragraphProperties, RunProperties parentProperties, ref int tabIndex, ref int minFontSize) {
			bool stylesMerged = false;
			reader.isInComment = false;
			// Returns on an end tag before any counter changes, so a reader left on a closing tag
			// is not read as a new run.
			if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
				return;
			bool inList = false;
			if ((paragraphProperties.GetListProperties() != null)) {
				inList = true;
			}
			reader.tableCount++;
			reader.MoveToElement();
			if (!reader.IsEmptyElement) {
				// LocalName ignores the prefix, so the loop ends at the run's closing tag however
				// it is prefixed. A nested run's end tag is consumed inside its own RunReader.
				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("r"))) {
					switch (reader.LocalName) {
						case "rPr":
							// A later rPr replaces the empty default, so children before it see
							// the empty RunProperties from InitializeRunState.
							runProperties = new RunProperties(reader);
							break;
						case "tab":
							// stylesMerged makes the style-then-parent merge happen once per run,
							// even when several tabs, breaks or text children follow.
							if (!stylesMerged) {
								if (runProperties.GetRunStyle() != null) {
									if (runProperties.GetRunStyle().GetValue() != null) {
										if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
											runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
											runProperties.MergeFrom(parentProperties);
										} else {
											runProperties.MergeFrom(parentProperties);
										}
									} else {
										runProperties.MergeFrom(parentProperties);
									}
								} else {
									runProperties.MergeFrom(parentProperties);
								}
								stylesMerged = true;
							}
							// The writer gets the current tabIndex before the caller's counter
							// moves on. In a paragraph starting at 0, the first tab gets 0 and the
							// second gets 1.
							new TabRunWriter(reader, writer, paragraphProperties.GetTabs(), tabIndex, runProperties);
							tabIndex++;
							break;
						case "br":
							if (!stylesMerged) {
								if (runProperties.GetRunStyle() != null) {
									if (runProperties.GetRunStyle().GetValue() != null) {
										if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
											runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
											runProperties.MergeFrom(parentProperties);
										} else {
											runProperties.MergeFrom(parentProperties);
										}
									} else {
										runProperties.MergeFrom(parentProperties);
									}
								} else {
									runProperties.MergeFrom(parentProperties);
								}
								stylesMerged = true;
							}
							SectionBreak sectionBreak = new SectionBreak(reader, writer, true, inList, runProperties);
							// pageCount rises for every break. Only a break whose SkipBlock is set
							// is kept in LineBreak for the caller.
							reader.pageCount++;
							if (sectionBreak.SkipBlock) {
								LineBreak = sectionBreak;
							}
							break;
						case "hlink":
							// Link output is skipped in field state 2. The start tag opens
							// fo:basic-link, and the link's own end tag closes it when it later
							// reaches this case as hlink. An empty hlink is opened and closed at
							// once.
							if (reader.GetNestingTracker().GetFieldState() != 2) {
								if (reader.NodeType == System.Xml.XmlNodeType.Element) {
									writer.WriteStartElement("fo:basic-link");
									if (reader.GetAttribute("w:bookmark") != null)
										writer.WriteAttributeString("internal-destination", reader.GetAttribute("w:bookmark"));
									if (reader.GetAttribute("w:dest") != null)
										writer.WriteAttributeString("external-destination", reader.GetAttribute("w:dest"));
									if (reader.GetAttribute("w:target") != null) {
										if (reader.GetAttribute("w:target").Equals("_blank"))
											writer.WriteAttributeString("show-destination", "new");
										else
											writer.WriteAttributeString("show-destination", "replace");
									}
								}
								if (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement) {
									writer.WriteEndElement();
								}
							}
							break;
						case "r":
							// A nested run gets this run's parent properties, not its merged ones.
							// It shares the same tab and font-size counters.
							new RunReader(reader, auxWriter, writer, paragraphProperties, parentProperties, ref tabIndex, ref minFontSize);
							break;
						case "annotation":
							new AnnotationReader(reader, auxWriter, writer, paragraphProperties, parentProperties, ref tabIndex, ref minFontSize);
							break;

						case "noBreakHyphen":
							reader.isInFootnote = true;
							reader.isInHeader = false;
							reader.pageCount = 0;
							if (!stylesMerged) {
								if (runProperties.GetRunStyle() != null) {
									if (runProperties.GetRunStyle().GetValue() != null) {
										if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
											runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
											runProperties.MergeFrom(parentProperties);
										} else {
											runProperties.MergeFrom(parentProperties);
										}
									} else {
										runProperties.MergeFrom(parentProperties);
									}
								} else {
									runProperties.MergeFrom(parentProperties);
								}
								stylesMerged = true;
							}
							new HyphenRunWriter(reader, auxWriter, writer, runProperties);
							break;
						case "t":
							// Hidden text is skipped unless vanish is explicitly "off".
							if (runProperties.GetVanish() != null && !(runProperties.GetVanish().GetValue() == "off")) { break; };  //not show hidden text (vanished)
							// In field state 2, with the listed type and nesting exclusions, plain
							// text is not written. Only type 4 with a reference id produces a
							// page-number citation inside a basic link.
							if (reader.GetNestingTracker().GetFieldState() == 2 && reader.GetNestingTracker().GetType() != 5 && reader.GetNestingTracker().GetType() != -1 && !reader.GetNestingTracker().isNestedField) {

								if (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.GetNestingTracker().GetType() == 4 && reader.GetNestingTracker().GetReferenceId() != null) {

									if (!stylesMerged) {
										if (runProperties.GetRunStyle() != null) {
											if (runProperties.GetRunStyle().GetValue() != null) {
												if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
													runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
													runProperties.MergeFrom(parentProperties);
												} else {
													runProperties.MergeFrom(parentProperties);
												}
											} else {
												runProperties.MergeFrom(parentProperties);
											}
										} else {
											runProperties.MergeFrom(parentProperties);
										}
										stylesMerged = true;
									}

									writer.WriteStartElement("fo:basic-link");
									reader.WriteRunProperties(writer, runProperties);
									writer.WriteStartElement("fo:page-number-citation");
									writer.WriteAttributeString("ref-id", reader.GetNestingTracker().GetReferenceId());
									writer.WriteEndElement();
									writer.WriteEndElement();
								}
							} else {
								// Otherwise, text is written only when no end is pending, inside a
								// hyperlink, for type 5, or in a nested field with at most one
								// pending end.
								if (reader.pendingEndCount < 1 || reader.isInHyperlink || reader.GetNestingTracker().GetType() == 5 || (reader.GetNestingTracker().isNestedField && reader.pendingEndCount <= 1)) {
									reader.isInFootnote = true;
									reader.isInHeader = false;
									if (!reader.IsEmptyElement)
										reader.pageCount = 0;
									if (!stylesMerged) {
										if (runProperties.GetRunStyle() != null) {
											if (runProperties.GetRunStyle().GetValue() != null) {
												// A Hyperlink run style inside a field of a type
												// other than 5 is not looked up in the stylesheet.
												// Only the parent properties are merged.
												if (runProperties.GetRunStyle().GetValue() == "Hyperlink" && reader.GetNestingTracker().GetFieldDepth() > 0 && reader.GetNestingTracker().GetType() != 5) {
													runProperties.MergeFrom(parentProperties);
												} else {
													if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
														runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
														runProperties.MergeFrom(parentProperties);
													}
													else {
														runProperties.MergeFrom(parentProperties);
													}
												}
											} else {
												runProperties.MergeFrom(parentProperties);
											}
										} else {
											runProperties.MergeFrom(parentProperties);
										}
										stylesMerged = true;
									}
									InlineRunWriter inlineWriter = new InlineRunWriter(reader, auxWriter, writer, runProperties, RunContext);
									// The color chosen by the inline writer is kept for this run's
									// GetColor.
									color = inlineWriter.GetColor();
								}
							}
							break;
						case "softHyphen":
							reader.isInFootnote = true;
							reader.isInHeader = false;
							reader.pageCount = 0;
							// SoftHyphenWriter writes nothing, so a soft hyphen only changes the
							// shared flags set above.
							new SoftHyphenWriter(reader, auxWriter, writer);
							break;
						case "sym":
							if (reader.GetNestingTracker().GetFieldState() != 2 || reader.GetNestingTracker().GetType() == 5) {
								reader.isInFootnote = true;
								reader.isInHeader = false;
								reader.pageCount = 0;
								if (!stylesMerged) {
									if (runProperties.GetRunStyle() != null) {
										if (runProperties.GetRunStyle().GetValue() != null) {
											if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
												runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
												runProperties.MergeFrom(parentProperties);
											} else {
												runProperties.MergeFrom(parentProperties);
											}
										} else {
											runProperties.MergeFrom(parentProperties);
										}
									} else {
										runProperties.MergeFrom(parentProperties);
									}
									stylesMerged = true;
								}
								new CharacterWriter(reader, auxWriter, writer, runProperties);
							}
							break;
						case "pict":
							// The picture is always read, so the reader moves past it. When these
							// conditions fail, its output goes into StringWriters that are then
							// dropped.
							if (reader.GetNestingTracker().GetFieldState() != 2 || reader.GetNestingTracker().GetType() == 5 || reader.GetNestingTracker().GetType() == -1 || reader.GetNestingTracker().GetType() == 4 || reader.GetNestingTracker().isNestedField) {
								if (reader.pendingEndCount < 1 || reader.isInHyperlink || reader.GetNestingTracker().GetType() == 5 || (reader.GetNestingTracker().isNestedField && reader.pendingEndCount <= 1)) {
									new PictureReader(reader, auxWriter, writer, paragraphProperties);
								} else {
									System.IO.StringWriter discardAuxBuffer = new System.IO.StringWriter();
									FoWriter discardAuxWriter = new FoWriter(discardAuxBuffer);
									System.IO.StringWriter discardBuffer = new System.IO.StringWriter();
									FoWriter discardWriter = new FoWriter(discardBuffer);
									new PictureReader(reader, discardAuxWriter, discardWriter, paragraphProperties);
								}
							} else {
								System.IO.StringWriter skippedAuxBuffer = new System.IO.StringWriter();
								FoWriter skippedAuxWriter = new FoWriter(skippedAuxBuffer);
								System.IO.StringWriter skippedBuffer = new System.IO.StringWriter();
								FoWriter skippedWriter = new FoWriter(skippedBuffer);
								new PictureReader(reader, skippedAuxWriter, skippedWriter, paragraphProperties);
							}
							break;
						case "footnote":
							if (reader.GetNestingTracker().GetFieldState() != 2 || reader.GetNestingTracker().GetType() == 5) {
								// Unlike the cases above, footnote, footnoteRef and instrText
								// merge without checking stylesMerged, so they merge again each
								// time they occur.
								if (runProperties.GetRunStyle() != null && reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
									runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
									runProperties.MergeFrom(parentProperties);
								} else {
									runProperties.MergeFrom(parentProperties);
								}
							} else {
								runProperties.MergeFrom(parentProperties);
							}
							new FootnoteWriter(reader, auxWriter, writer, runProperties);
							break;
						case "footnoteRef":
							if (runProperties.GetRunStyle() != null) {
								if (runProperties.GetRunStyle().GetValue() != null) {
									if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
										runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
										runProperties.MergeFrom(parentProperties);
									} else {
										runProperties.MergeFrom(parentProperties);
									}
								} else {
									runProperties.MergeFrom(parentProperties);
								}
							} else {
								runProperties.MergeFrom(parentProperties);
							}
							new TextRunWriter(reader, auxWriter, writer, runProperties);
							break;
						case "fldChar":
							fieldCharacter = new FieldCharacter(reader);
							break;
						case "instrText":
							if (reader.IsEmptyElement)
								break;
							instructionText = new FieldInstructionText(reader);
							if (runProperties.GetRunStyle() != null) {
								if (runProperties.GetRunStyle().GetValue() != null) {
									if (reader.GetStyleSheet().GetStyles().Contains(runProperties.GetRunStyle().GetValue())) {
										runProperties.MergeFrom(((Style2)(reader.GetStyleSheet().GetStyles()[runProperties.GetRunStyle().GetValue()])).GetResolvedRunFormatting(reader.GetStyleSheet()));
										runProperties.MergeFrom(parentProperties);
									} else {
										runProperties.MergeFrom(parentProperties);
									}
								} else {
									runProperties.MergeFrom(parentProperties);
								}
							} else {
								runProperties.MergeFrom(parentProperties);
							}
							// The merged formatting is wrapped in a new RunProperties and stored
							// on the shared reader as defaultRunProperties.
							RunProperties savedProperties = new RunProperties(runProperties);
							reader.defaultRunProperties = savedProperties;
							break;
						default:
							break;
					}
				}
				reader.tableCount--;
				// Keeps the smallest size seen: a caller value of 24 and a run size of 20 leave
				// minFontSize at 20. This runs only for non-empty runs, since it sits inside that
				// branch.
				if (runProperties.GetFontSize() != null) {
					if (runProperties.GetFontSize().GetValue() != null) {
						int fontSize = System.Convert.ToInt32(runProperties.GetFontSize().GetIntValue());
						if (fontSize < minFontSize) {
							minFontSize = fontSize;
						}
					}
				}
			}
		}
		public RunProperties GetRunProperties() {
			return runProperties;
		}
		public string GetColor() {
			return color;
		}
		/// <summary>
		/// Lets the caller replace the color taken from the inline writer.
		/// </summary>
		public void SetColor(string value) {
			color = value;
		}
		public FieldCharacter GetFieldCharacter() {
			return fieldCharacter;
		}
		public FieldInstructionText GetInstructionText() {
			return instructionText;
		}

		/// <summary>
		/// The empty RunProperties keeps the merge code from dereferencing null when a run has no
		/// rPr.
		/// </summary>
		protected void InitializeRunState() {
			runProperties = new RunProperties();
			color = null;
			fieldCharacter = null;
			instructionText = null;
			RunContext = null;
			LineBreak = null;
		}
		private RunProperties runProperties;
		private string color;
		private FieldCharacter fieldCharacter;
		private FieldInstructionText instructionText;
		public DocumentField RunContext;
		public SectionBreak LineBreak;
	}
}
