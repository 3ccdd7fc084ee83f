/*
 * Reads flags and a count from the grandchildren of one definition node, once, in the constructor;
 * the properties only expose what was read. IsLocked returns _backMain, IsVisible returns
 * _backRotated and ColumnSpan returns copies.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.Charting
{
	using StyledElement = Dalronia.Numbering.StyledElement;
	class LayoutReader
	{
        public int ColumnSpan
        {
            get { return copies; }
        }

        System.Nullable<bool> _backMain;
        System.Nullable<bool> _backRotated;


        public IXmlNode Root
        {
            get { return definition; }
        }

        public System.Nullable<bool> IsVisible
        {
            get { return _backRotated; }
        }

        public System.Nullable<bool> IsLocked
        {
            get { return _backMain; }
            set { _backMain = value; }
        }


		private readonly IXmlNode definition;
		private int copies = 1;
		public LayoutReader(IXmlNode definition)
		{
			this.definition = definition;
			ReadData();
		}

		private void ReadData()
		{
			foreach (IXmlNode e in definition.Children)
			{
				switch (e.Name.LocalName.Id)
				{
					case 5441:
						{
							foreach (StyledElement le in e.Children)
							{
								switch (le.Name.LocalName.Id)
								{
									case 2533:
										// True only when the attribute exists and its Type is 1. A
										// flag stays null if its element never appears, and a
										// later matching element overwrites an earlier one.
										this._backMain = le.Attributes[486545120] != null && le.Attributes[486545120].Type == 1;
										break;
									case 5950:
										this._backRotated = le.Attributes[486545120] != null && le.Attributes[486545120].Type == 1;
										break;
									case 2383:
										// The length is truncated to int, and values below 1, such
										// as 0 or -3, become 1.
										copies = (int)le.GetLength(486545120);
										if (copies < 1)
											copies = 1;
										break;
								}
							}
							break;
						}
				}
			}
		}
	}
}
