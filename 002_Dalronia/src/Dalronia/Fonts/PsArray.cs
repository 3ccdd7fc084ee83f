/*
 * An ordered, growable list of font objects reporting the Array type, with conversions to and from
 * six-number matrices and to integer arrays. A flag given at construction is exposed through
 * IsExecutable. Items are read through a bounds-tolerant indexer or GetItem, and changed through
 * the indexer setter, Add, Insert, RemoveAt and Clear.
 */
using System;
using System.Collections.Generic;
using Dalronia.IO;

namespace Dalronia.Fonts
{
    internal sealed class PsArray : IFontObject
    {
        public PdfObjectType Type
        {
            get { return PdfObjectType.Array; }
        }

        private List<IFontObject> _items = new List<IFontObject>();

        /// <summary>
        /// Every item must implement INumericObject; any other item makes the cast throw
        /// InvalidCastException.
        /// </summary>
        internal int[] ToIntArray()
        {
            int[] rval = new int[_items.Count];
            for (int i = 0; i < _items.Count; i++)
                rval[i] = ((INumericObject)_items[i]).IntValue;
            return rval;
        }

        /// <summary>
        /// Takes the six numbers in order as the Matrix elements m11, m12, m21, m22, dx, dy, each
        /// narrowed to float; any count other than six throws.
        /// </summary>
        internal System.Drawing.Drawing2D.Matrix ToMatrix()
        {
            if (_items.Count != 6)
                throw new Exception("Error : PSArray::ToCTM()");
            
            System.Drawing.Drawing2D.Matrix rval = new System.Drawing.Drawing2D.Matrix(
                (float)((INumericObject)_items[0]).RealValue,(float)((INumericObject)_items[1]).RealValue,
                (float)((INumericObject)_items[2]).RealValue,(float)((INumericObject)_items[3]).RealValue,
                (float)((INumericObject)_items[4]).RealValue,(float)((INumericObject)_items[5]).RealValue);
            
            return rval;
        }

        /// <summary>
        /// Inverse of ToMatrix: copies the six Matrix.Elements into PdfReal items, with the flag
        /// false.
        /// </summary>
        internal static PsArray FromMatrix(System.Drawing.Drawing2D.Matrix matrix)
        {
            PsArray rval = new PsArray(6, false);
            rval[0] = new PdfReal(matrix.Elements[0]);
            rval[1] = new PdfReal(matrix.Elements[1]);
            rval[2] = new PdfReal(matrix.Elements[2]);
            rval[3] = new PdfReal(matrix.Elements[3]);
            rval[4] = new PdfReal(matrix.Elements[4]);
            rval[5] = new PdfReal(matrix.Elements[5]);
            return rval;
        }

        
        private bool _fIsLiteral = false;

        public bool IsExecutable
        {
            get { return _fIsLiteral; }
            set { _fIsLiteral = value; }
        }


        /// <summary>
        /// Every slot starts as the shared PsNull.Instance, so indexed assignment can fill any
        /// position below count.
        /// </summary>
        public PsArray(int count, bool fIsLiteral)
        {
            _fIsLiteral = fIsLiteral;
            for (int i = 0; i < count; i++)
                _items.Add(PsNull.Instance);
        }

        public PsArray(bool fIsLiteral)
        {
            _fIsLiteral = fIsLiteral;
        }

        /// <summary>
        /// Copies the list itself but not the items, so a clone shares its elements with the
        /// source.
        /// </summary>
        private PsArray(List<IFontObject> list, bool fIsLiteral)
        {
            this._items = new List<IFontObject>(list);
            this._fIsLiteral = fIsLiteral;
        }

        public IFontObject Clone()
        {
            return new PsArray(this._items, this._fIsLiteral);
        }


		public IFontObject this[int i]
		{
			// Reading past the end gives null instead of throwing; a negative index still throws
			// from the list, and the setter throws for any index not already present.
			get
			{
				if( i >= _items.Count )
					return null;
				else
					return _items[i];
			}
			set{ _items[i] = value; }
		}

		public int Count
		{
			get{ return _items.Count; }
		}

        public void Clear()
        {
            _items.Clear();
        }

		public void Add(IFontObject o)
		{
            _items.Add(o);
		}

		public void Insert(int index, IFontObject o)
		{
            _items.Insert(index, o);
		}

		public void RemoveAt(int index)
		{
            _items.RemoveAt(index);
		}

        /// <summary>
        /// Unlike the indexer, throws for an index at or past Count.
        /// </summary>
        public IFontObject GetItem(int index)
        {
            return _items[index];
        }
        		
	}

}
