/*
 * Collects the TabStop objects of one w:tabs element in document order and offers the operations
 * used to combine tab lists. These are merging another list in, dropping cleared positions,
 * keeping only list tabs, and picking a list or left tab. The tab leader is set only through its
 * setter; ReadXml leaves it null.
 */
using System.Collections;
using System.Xml;

namespace Dalronia.WordML
{
    /// <summary>
    /// Описывает позиции табуляции используемые в данном параграфе. 
    /// В спецификации: CT_TabStops.
    /// 
    /// </summary>
    internal class TabStops
    {
        /// <summary>
        /// Holds TabStop objects only; every method casts its items to TabStop.
        /// </summary>
        private ArrayList tabs; // TabStop
        private string tabLeader;

        public TabStops()
        {
            Initialize();
        }

        /// <summary>
        /// The new list holds the same TabStop objects as other, so a setter call on one changes
        /// both; tabLeader is not copied.
        /// </summary>
        public TabStops(TabStops other)
        {
            Initialize();

            if (other == null)
            {
                return;
            }

            for (int i = 0; i < other.tabs.Count; ++i)
            {
                this.tabs.Add(other.tabs[i] as TabStop);
            }
        }
    
        public TabStops(WordMlReader reader)
        {
            Initialize();

            ReadXml(reader);
        }

        protected void ReadXml(WordMlReader reader)
        {
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                // Reads until the closing w:tabs; each node named w:tab becomes a TabStop read
                // from its attributes, and other nodes are skipped. An empty w:tabs leaves the
                // list empty.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("w:tabs"))
                    {
                        break; // while
                    }

                    switch (reader.Name)
                    {
                        case "w:tab":
                            tabs.Add(new TabStop(reader));
                            break;
                    } // switch 
                } // while
            }
        }

        public ArrayList GetTabs()
        {
            return tabs;
        }

        public string GetTabLeader()
        {
            return tabLeader;
        }

        public void SetTabLeader(string leader)
        {
            tabLeader = leader;
        }


        /// <summary>
        /// Appends other's tabs after this list's own. tabs.Count is checked on each pass: while
        /// this list holds one "clear" tab, incoming tabs at the same position string are skipped.
        /// E.g. this [clear 720] and other [left 720, right 1440] gives [clear 720, right 1440];
        /// once anything is added the count is 2, so every later tab is appended.
        /// </summary>
        public void MergeFrom(TabStops other)
        {
            if (other == null)
            {
                return;
            }
            
            for (int i = 0; i < other.tabs.Count; ++i)
            {
                if (tabs.Count == 1)
                {
                    TabStop first = tabs[0] as TabStop;
                    if (first.GetValue() == "clear")
                    {
                        if (first.GetPosition() != ((TabStop)other.tabs[i]).GetPosition())
                        {
                            this.tabs.Add(other.tabs[i] as TabStop);
                        }
                    }
                    else
                    {
                        this.tabs.Add(other.tabs[i] as TabStop);
                    }
                }
                else
                {
                    this.tabs.Add(other.tabs[i] as TabStop);
                }
            }
        }

        public void RemoveNonList()
        {
            // Walks backwards so that removing an item does not shift the items still to be
            // checked.
            for (int i = tabs.Count - 1; i >= 0; --i)
            {
                if (((TabStop)tabs[i]).GetValue() != "list")
                {
                    tabs.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Removes every "clear" tab and every other tab whose position string equals a cleared
        /// one, keeping the rest in order. E.g. [left 720, clear 720, right 1440] gives [right
        /// 1440]. Positions are compared as strings, so "720" and "0720" differ.
        /// </summary>
        public void RemoveCleared()
        {
            ArrayList kept = new ArrayList();
            ArrayList cleared = new ArrayList();
            for (int i = 0; i < tabs.Count; i ++)
            {
                if (((TabStop)tabs[i]).GetValue() == "clear")
                {
                    cleared.Add((TabStop)tabs[i]);
                }
            }

            for (int i = 0; i < tabs.Count; i++)
            {
                if (((TabStop)tabs[i]).GetValue() != "clear")
                {
                    bool keep = true;
                    for (int j = 0; j < cleared.Count; j++)
                    { 
                        if (((TabStop) tabs[i]).GetPosition() == ((TabStop) cleared[j]).GetPosition())
                        {
                            keep = false;
                        }
                    }

                    if (keep)
                    {
                        kept.Add((TabStop) tabs[i]);

                    }
                }
            }

            tabs.Clear();
            for (int i = 0; i < kept.Count; i++)
            {
                tabs.Add((TabStop) kept[i]);
            }
        }

        /// <summary>
        /// Returns the first "list" tab, else the first "left" tab, else null, which is also the
        /// result for an empty list.
        /// </summary>
        public TabStop GetListOrLeftTab()
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                if (((TabStop)tabs[i]).GetValue() == "list")
                {
                    return tabs[i] as TabStop;
                }
            }

            for (int i = 0; i < tabs.Count; i++)
            {
                if (((TabStop)tabs[i]).GetValue() == "left")
                {
                    return tabs[i] as TabStop;
                }
            }

            return null;
        }


        protected void Initialize()
        {
            tabs = new ArrayList(); // TabStop
            tabLeader = null;
        }
    }
}
