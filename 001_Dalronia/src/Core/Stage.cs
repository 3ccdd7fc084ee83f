using System;
using System.Collections;

namespace Dalronia.Core {
    /// <summary>
    /// Represents a stage of processing progress.
    /// </summary>
    internal class Stage : ICollection {
        /// <summary>
        /// Contains descriptions of the standard processing stages.
        /// </summary>
        public sealed class StageNames {
            /// <summary>
            /// Represents "xsl transformation" stage description.
            /// </summary>
            public const string XslFormatting = "XSL Formatting";
            /// <summary>
            /// Represents "parsing fo" stage description.
            /// </summary>
            public const string ParsingFo = "Parsing FO";
            /// <summary>
            /// Represents "formatting fo" stage description.
            /// </summary>
            public const string FormattingFo = "Formatting FO";
            /// <summary>
            /// Represents "saving to pdf" stage description.
            /// </summary>
            public const string SavingToPdf = "Saving to PDF";
            /// <summary>
            /// Represents "font selection" stage description.
            /// </summary>
            public const string FontSelection = "Font Selection";
        }

        private string descriptionText;
        private double weightValue;
        private double cumulativeWeightValue;
        private double progressValue;
        private Stage parentStage;
        /// <summary>
        /// Child stages are appended in start order; the enumeration members below expose only
        /// these direct children, not the whole subtree.
        /// </summary>
        private ArrayList childStages = new ArrayList();
        /// <summary>
        /// Keys are warning messages; each value is a table keyed by source text that holds the
        /// warning itself, as filled in by the warning collection.
        /// </summary>
        private Hashtable warningTable = new Hashtable();
        ///<summary>Constructs a new <see cref="Stage"/> object.</summary>
        ///<param name="description">The description of stage.</param>
        ///<param name="parent">The parent stage of stage.</param>
        ///<param name="weight">The coefficient of the weight of stage.</param>
        public Stage(string description, Stage parent, double weight) {
            descriptionText = description;
            weightValue = weight;
            if (parent != null) {
                // Cumulative weight is the product of weights down the chain, so a stage of weight
                // 0.3 under a parent of cumulative 0.5 gets 0.15. It is fixed at construction and
                // does not follow later changes to the parent.
                cumulativeWeightValue = weightValue * parent.cumulativeWeightValue;
            }
            else {
                // A root stage's cumulative weight equals its own weight; the tracker creates the
                // root with weight 1.
                cumulativeWeightValue = weightValue;
            }
            parentStage = parent;
        }
        ///<summary>The progress stages collection.</summary>
        public ArrayList Children {
            get {
                return childStages;
            }
        }
        public bool IsSynchronized {
            get {
                return childStages.IsSynchronized;
            }
        }
        public int Count {
            get {
                return childStages.Count;
            }
        }
        public void CopyTo(Array array, int index) {
            childStages.CopyTo(array, index);
        }
        public object SyncRoot {
            get {
                return childStages.SyncRoot;
            }
        }
        public IEnumerator GetEnumerator() {
            return childStages.GetEnumerator();
        }
        ///<summary>The description of stage.</summary>
        public virtual string Description {
            get {
                return descriptionText;
            }
        }
        ///<summary>The coefficient of the weight of stage.</summary>
        public double Weight {
            get {
                return weightValue;
            }
        }
        ///<summary>The coefficient of the weight of stage including its parent stages.</summary>
        public double CumulativeWeight {
            get {
                return cumulativeWeightValue;
            }
        }
        ///<summary>The progress of completion of stage.</summary>
        public double Progress {
            get {
                return progressValue;
            }
            set {
                // No clamping here; the tracker keeps progress at or below 1 when it advances a
                // stage or ends a child.
                progressValue = value;
            }
        }
        ///<summary>Returns a parent stage.</summary>
        public Stage Parent {
            get {
                return parentStage;
            }
        }
        ///<summary>Returns amount of warning messages collected in stage and its child stages.</summary>
        public int CountAllWarnings() {
            int total = 0;
            foreach (Stage child in childStages) {
                total += child.CountAllWarnings();
            }
            total += Warnings.Count;
            return total;
        }
        ///<summary>Returns errors and warnings collected in stage.</summary>
        public IDictionary Warnings {
            get {
                return warningTable;
            }
        }
    }
}
