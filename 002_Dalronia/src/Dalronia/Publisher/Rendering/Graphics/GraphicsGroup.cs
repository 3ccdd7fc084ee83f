using System;
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Publisher.Rendering.Metadata;
using Dalronia.Text;


namespace Dalronia.Publisher.Rendering.Graphics {
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using TextLayoutFactory = Dalronia.Formatting.Layout.Direction;
    using Sides = Dalronia.SideHelper;
    using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
    /// <summary>
    /// Группа элементов.
    /// </summary>
    internal class GraphicsGroup : GraphicsElement {
        private List<IGraphicsGroup> items;
        private AffineMatrix transform;
        private IVisibilityFilter optionalContent;
        private Brush2 clip;
        private StateTrackingCanvas mask;

        /// <summary>
        /// Takes a reference on each shared state object. Dispose(bool) releases the same three.
        /// </summary>
        internal GraphicsGroup(GraphicsState state) {
            transform = state.Matrix;
            Utils.AddRef(optionalContent = state.FillContent);
            Utils.AddRef(clip = state.FillPattern);
            Utils.AddRef(mask = state.Mask);
            items = new List<IGraphicsGroup>();
        }

        /// <summary>
        /// Transformation matrix.
        /// </summary>
        public AffineMatrix Transform {
            get {
				if (disposed) {
                    throw new ObjectDisposedException("GrGroup"); 
                }
                return transform;
            }
            internal set {
                transform = value;
            }
        }

        /// <summary>
        /// Опциональное содержимое
        /// </summary>
        public IVisibilityFilter OptionalContent {
            get {
				if (disposed) {
                    throw new ObjectDisposedException("GrGroup");
                }
                return optionalContent;
            }
        }

        public Brush2 Clip {
            get {
                if (disposed) {
                    throw new ObjectDisposedException("GrGroup");
                }
                return clip;
            }
            set {
                clip = value;
            }
        }

        /// <summary>
        /// Внутренние элементы группы.
        /// </summary>
        public List<IGraphicsGroup> Items {
            get {
                return items;
            }
        }

        public StateTrackingCanvas Mask {
			get {
				if (disposed) {
                    throw new ObjectDisposedException("GrGroup");
                }
                return mask;
            }
            internal set {
                mask = value;
            }
        }

		public GraphicsGroup Simplify(Document2 document) {
			// An empty group is returned unchanged. SimplifyInto disposes empty groups instead.
			if (items.Count == 0) {
				return this;
			}

			// Если
			// 	- группа состоит из единственного вложенного элемента Group
			//	- у обеих групп пустое отсечение
			// то схлопнуть
			if (items.Count == 1) {
				GraphicsGroup inner = items[0] as GraphicsGroup;
				if (!ReferenceEquals(inner, null) 
						&& Brush2.IsNullOrEmpty(clip)
						&& Brush2.IsNullOrEmpty(inner.clip)
						&& ReferenceEquals(mask, null)) {
					// The outer transform is the left operand, so the inner matrix still applies
					// first after the outer group goes away.
					inner.transform = AffineMatrix.Multiply(transform, inner.transform);
					// The registry's CombineOr returns the one non-null filter directly, or null
					// when both are null.
					inner.optionalContent = document.OptionalContent.CombineOr(optionalContent, inner.optionalContent);
					inner.clip = Brush2.Intersect(clip, inner.clip);
					// The outer group is emptied and the inner group returned in its place, so
					// callers must use the return value.
					items.Clear();
					return inner;
				}
			}
			// Иначе
            // Если группа содержит несколько идущих друг за другом подряд элементов Text
			// с одинаковыми атрибутами, то следует объединить их в один элемент.
			else {
				List<IGraphicsGroup> merged = new List<IGraphicsGroup>();
				TextElement previous = null;
				// A text run joins the preceding run only if their attributes match and their text
				// ranges touch. Otherwise it starts a new run.
				foreach (IGraphicsGroup item in items) {
					TextElement text = item as TextElement;
					if (text != null) {
						if ((previous != null) && HasSameAttributes(previous, text)
								&& IsContiguous(previous, text)) {
							Merge(previous, text);
						}
						else {
							previous = text;
							merged.Add(previous);
						}
					}
					else {
						merged.Add(item);
						// A non-text item breaks the sequence, so text on either side of it is
						// never merged.
						previous = null;
					}
				}
				items = merged;
			}
			return this;
		}

		/// <summary>
		///	Модифицировать группу так, чтобы она не содержала посторонних внутренних
		///	группу и ненужных вспомогательных элементов, путём объединения их с внешней группой
		/// </summary>
		///	<param name="output">Выходная коллекция, куда будет добавлена внешняя группа,
		///		в случае если впоследствии останется хотя бы один её элемент</param>
		public void SimplifyInto(List<IGraphicsGroup> output, Document2 document) {
			// Если группа содержит 0 элементов - выкинуть её
			if (items.Count == 0) {
				// Empty groups are dropped, not added to output.
				Dispose();
				return;
			}

			// Если
			// 	- группа состоит из единственного вложенного элемента Group
			//	- у обеих групп пустое отсечение
			// то схлопнуть
			if (items.Count == 1) {
				GraphicsGroup inner = items[0] as GraphicsGroup;
				if (!ReferenceEquals(inner, null) 
						&& Brush2.IsNullOrEmpty(clip)
						&& Brush2.IsNullOrEmpty(inner.clip)
						&& ReferenceEquals(mask, null)) {
					inner.transform = AffineMatrix.Multiply(transform, inner.transform);
					inner.optionalContent = document.OptionalContent.CombineOr(optionalContent, inner.optionalContent);
					inner.clip = Brush2.Intersect(clip, inner.clip);
					output.Add(inner);
					// Items are cleared before Dispose, so the disposed outer group no longer
					// holds the inner group that was moved to output.
					items.Clear();
					Dispose();
					return;
				}
			}
			// Иначе
            // Если группа содержит несколько идущих друг за другом подряд элементов Text
			// с одинаковыми атрибутами, то следует объединить их в один элемент.
			else {
				List<IGraphicsGroup> merged = new List<IGraphicsGroup>();
				TextElement previous = null;
				foreach (IGraphicsGroup item in items) {
					TextElement text = item as TextElement;
					if (text != null) {
						if ((previous != null) && HasSameAttributes(previous, text)
								&& IsContiguous(previous, text)) {
							Merge(previous, text);
						}
						else {
							previous = text;
							merged.Add(previous);
						}
					}
					else {
						merged.Add(item);
						previous = null;
					}
				}
				items = merged;
			}
			output.Add(this);
		}

		private bool HasSameAttributes(TextElement first, TextElement second) {
			if (first.Style != second.Style || first.Flags != second.Flags) {
				return false;
			}
			if ((first.Flags & PaintMode.Fill) != 0 && !first.Fill.Equals(second.Fill)) {
				return false;
			}
			if ((first.Flags & PaintMode.Stroke) != 0 && !first.Stroke.Equals(second.Stroke)) {
				return false;
			}

			// The second run must start where the first ends, e.g. the first transform shifted by
			// first.Width along its end side, within a tolerance of 0.001.
			Side leftordin = TextLayoutFactory.Create(0, first.Style).End;
			Vector scale = Sides.ToVector(leftordin, first.Width);
			AffineMatrix expected = first.Transform.Multiply(1, 0, 0, 1, scale.X, scale.Y);
			return expected.Equals(second.Transform, 0.001);
		}

		private bool IsContiguous(TextElement first, TextElement second) {
			TextRange range = first.Text;
			return range.EndCursor.Equals(second.Text.StartCursor);
		}

		private void Merge(TextElement first, TextElement second) {
			// Widths add, so later checks compare against the merged run's end.
			TextRange range = new TextRange(first.Text.startCursor, second.Text.endCursor);
			first.Text = range;
			first.Width += second.Width;
		}

		public override GraphicsKind Kind {
			get { return GraphicsKind.Group; }
		}

		/// <summary>
		/// Releases the references taken in the constructor only on the first disposing call,
		/// before the base sets the flag.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && !disposed) {
				Utils.Release(ref optionalContent);
				Utils.Release(ref clip);
				Utils.Release(ref mask);
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Группа элементов.
	/// </summary>
	internal class PlainGraphicsGroup : GraphicsGroup {
		internal PlainGraphicsGroup(GraphicsState state)
			: base(state) {
		}
	}
}
