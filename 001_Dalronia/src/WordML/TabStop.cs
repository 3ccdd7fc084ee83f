/*
 * Reads one tab stop from the current element's w:val, w:pos and w:leader attributes and exposes
 * the three strings through getters and setters. The kind and leader are checked against fixed
 * lists; an unknown value adds a warning to reader.Resources.Warnings and is stored as null. The
 * position is kept as the raw string. Defaults are a null kind, a null position and leader "none".
 */
namespace Dalronia.WordML
{
    /// <summary>
    /// Точка вдоль линии в пределах поля абзаца, на которой терминированиется текст.
    /// В спецификации CT_TabStop.
    /// 
    /// </summary>
    internal class TabStop
    {
        /// <summary>
        /// Какой тип позиции табуляции определяет данный tab: left, center, right, decimal. 
        /// В спецификации: val, EnumValues.
        /// </summary>
        private string value;
        /// <summary>
        /// Характер заполнения промежутка, создаваемого табуляцией. В спецификации: leader.
        /// </summary>
        private string leader;
        /// <summary>
        /// Расстояние от левого края (левого отступа) до данной точки позиции табуляции.
        /// </summary>
        private string position;

        public TabStop()
        {
            Initialize();
        }

        /// <summary>
        /// Copies the three strings from another stop; a null source leaves the defaults.
        /// </summary>
        public TabStop(TabStop other)
        {
            Initialize();

            if (other == null)
            {
                return;
            }

            value = other.GetValue();
            position = other.GetPosition();
            leader = other.GetLeader();
        }
    
        public TabStop(WordMlReader reader)
        {
            Initialize();

            ReadXml(reader);
        }

        protected void ReadXml(WordMlReader reader)
        {
            if (reader.HasAttributes)
            {
                string attribute = null;

                attribute = reader.GetAttribute("w:val");
                if (attribute != null && attribute.Length != 0)
                {
                    value = attribute;
                    // "decimal" is mapped to "right" before the check, so a stored kind is never
                    // "decimal".
                    if (value == "decimal")
                    {
                        value = "right";
                    }

                    // Any kind outside this list, e.g. "start", produces a warning and a null
                    // kind.
                    if (value != "none" && value != "clear" && value != "left"
                        && value != "right" && value != "center" && value != "decimal"
                        && value != "bar" && value != "list")
                    {
                        reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unknown attributes value is used ", "Dalronia.WordML",
                            ElementLocation.Create(reader, value)));
                        value = null;
                    }
                }

                attribute = reader.GetAttribute("w:pos");
                if (attribute != null && attribute.Length != 0)
                {
                    position = attribute;
                }

                attribute = reader.GetAttribute("w:leader");
                if (attribute != null && attribute.Length != 0)
                {
                    leader = attribute;
                    // An unknown leader becomes null, not the default "none".
                    if (leader != "none" && leader != "dot" && leader != "hyphen"
                        && leader != "underscore" && leader != "heavy" && leader != "middle-dot")
                    {
                        reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unknown attributes value is used ", "Dalronia.WordML",
                            ElementLocation.Create(reader, leader)));
                        leader = null;
                    }
                }
            }

            // Puts the reader back on the element node.
            reader.MoveToElement();
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public string GetLeader()
        {
            return leader;
        }

        public void SetLeader(string value)
        {
            leader = value;
        }

        public string GetPosition()
        {
            return position;
        }

        public void SetPosition(string value)
        {
            position = value;
        }

        protected void Initialize()
        {
            value = null;
            position = null;
            leader = "none";
        }
    }
}
