/*
 * Loads list markup into lookup tables: picture bullets, list definitions and list instances, each
 * keyed by its own id, plus a resolved table mapping each list instance id to the definition its
 * list index names. ReadLists first collects the three kinds of children into temporary lists
 * while reading to the end of w:lists. It then fills the tables, and only after that resolves
 * instances against definitions, so a definition placed after the list that uses it still
 * resolves. The getters return the tables themselves, and the copying constructor relies on that.
 */
using System;
using System.Xml;
using System.Collections;
using System.Xml.XPath;
using System.IO;

namespace Dalronia.WordML
{
    /// <summary>
    /// Numbering Definitions
    /// 
    /// <numbering>
    ///  <num numId="45">
    ///    <abstractNumId w:val="0"/>
    ///    <lvlOverride w:ilvl="0">
    ///      <startOverride w:val="1"/>
    ///    </lvlOverride>
    ///  </num>
    /// </numbering>
    /// </summary>
    internal class NumberingLoader
    {
        /// <summary>
        /// List definitions by definition id; when an id repeats, the first definition is kept and
        /// later ones are dropped.
        /// </summary>
        private System.Collections.Hashtable listDefinitions;

        /// <summary>
        /// List instances by instance id, with the same first-one-wins rule as the definitions.
        /// </summary>
        private System.Collections.Hashtable actuals;

        private System.Collections.Hashtable listPicBullets;

        /// <summary>
        /// Instance id to ListDefinition, filled only for instances whose list index names a
        /// definition already in listDefinitions.
        /// </summary>
        private System.Collections.Hashtable numberingDefMap;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public NumberingLoader()
        {
            InitializeTables();
        }

        /// <summary>
        /// Takes the other loader's table objects instead of copying their entries, so both loaders
        /// then share the same four tables; the empty tables from InitializeTables are replaced at
        /// once.
        /// </summary>
        public NumberingLoader(NumberingLoader list)
        {
            InitializeTables();
            listDefinitions = list.GetListDefinitions(); 
            actuals = list.GetListInstances(); 
            listPicBullets = list.GetPictureBullets();
            numberingDefMap = list.numberingDefMap;
        }

        /// <summary>
        /// Parameterized contructor to set the Element and attributes to the
        /// class properties
        /// </summary>
        /// <param name="reader">Reader positioned on the lists element</param>
        public NumberingLoader(WordMlReader reader)
        {
            InitializeTables();
            ReadLists(reader);
        }

        protected void ReadLists(WordMlReader reader)
        {
            ArrayList numDefinitions = new ArrayList();
            ArrayList nums = new ArrayList();
            ArrayList picbullets = new ArrayList();

            // MoveToElement brings the reader back from an attribute to its element, so
            // IsEmptyElement describes w:lists itself; an empty w:lists leaves every table empty.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                // Reads until the closing w:lists tag or the end of input; nodes other than the
                // three child kinds are passed over.
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement ||
                    !reader.Name.Equals("w:lists")))
                {
                    switch (reader.Name)
                    {
                        case "w:listPicBullet":
                            picbullets.Add(new ListPictureBullet(reader));
                            break;
                        case "w:listDef":
                            numDefinitions.Add(new ListDefinition(reader));
                            break;
                        case "w:list":
                            nums.Add(new ListInstance(reader));
                            break;
                        default:
                            break;
                    }
                }
            }

            int i;

            // Bullets without an id are left out; unlike the two loops below, a second bullet
            // whose id is already present reaches Hashtable.Add, which throws ArgumentException
            // for an existing key.
            for (i = 0; i < picbullets.Count; i++)
            {
                ListPictureBullet item = picbullets[i] as ListPictureBullet;
                if (item.GetBulletId() != null)
                    listPicBullets.Add(item.GetBulletId(), item);
            }

            for (i = 0; i < numDefinitions.Count; i++)
            {
                ListDefinition item = numDefinitions[i] as ListDefinition;
                if (item.GetListDefinitionId() != null && !listDefinitions.ContainsKey(item.GetListDefinitionId()))
                    listDefinitions.Add(item.GetListDefinitionId(), item);
            }

            for (i = 0; i < nums.Count; i++)
            {
                ListInstance item = nums[i] as ListInstance;
                if (item.GetListInstanceId() != null && !actuals.ContainsKey(item.GetListInstanceId()))
                    actuals.Add(item.GetListInstanceId(), item);
            }

            // Runs after every definition is stored, so markup order does not matter. Example:
            // instance "3" with list index "1" maps "3" to definition "1"; with index "9" and no
            // definition "9", nothing is mapped and no warning is raised; with a null index, a
            // warning is recorded and nothing is mapped.
            foreach (string key in actuals.Keys)
            {
                //traversing through nums elements list
                ListInstance arrItm = actuals[key] as ListInstance;

                if (arrItm.GetListIndex().GetValue() != null && listDefinitions[arrItm.GetListIndex().GetValue()] != null)
                {
                    numberingDefMap.Add(key, listDefinitions[arrItm.GetListIndex().GetValue()] as ListDefinition);
                }
                else if (arrItm.GetListIndex().GetValue() == null)
                {
                    // The problem is recorded in the reader's warnings rather than thrown, so the
                    // remaining instances are still resolved.
                    reader.Resources.Warnings.Add(new Dalronia.Core.Warning(
                        "Incorrect tag. Null returned in w:val attribute." +
                        "Used default instead", "Dalronia.WordML", ElementLocation.Create(reader, "null ")));
                }
            }
        }

        /// <summary>
        /// Method to get list Definitions
        /// </summary>
        /// <returns>Hashtable: of ListDefinitions</returns>
        public System.Collections.Hashtable GetListDefinitions()
        {
            return listDefinitions;
        }

        /// <summary>
        ///  Method to get the List Collections
        /// </summary>
        /// <returns>Hashtable: of List Collections</returns>
        public System.Collections.Hashtable GetListInstances()
        {
            return actuals;
        }

        public System.Collections.Hashtable GetPictureBullets()
        {
            return listPicBullets;
        }

        /// <summary>
        /// Method to get the list definition resolved for each list
        /// </summary>
        /// <returns>Hashtable: of list definitions by list id</returns>
        public System.Collections.Hashtable GetResolvedListDefinitions()
        {
            return numberingDefMap;
        }

        
        /// <summary>
        /// Creates the four empty tables; every constructor calls it first.
        /// </summary>
        protected void InitializeTables()
        {
            listDefinitions = new System.Collections.Hashtable();
            actuals = new System.Collections.Hashtable();
            listPicBullets = new System.Collections.Hashtable();
            numberingDefMap = new System.Collections.Hashtable();
        }
    }
}
