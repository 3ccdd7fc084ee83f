/*
 * Tracks processing as a tree of Stage objects and gathers the warnings raised along the way.
 * StartStage opens a child of the current stage and makes it current. Advance adds progress to the
 * current stage and adds that progress, scaled by the stage's cumulative weight, to the overall
 * figure. EndStage completes the stage and returns to its parent, so every start needs a matching
 * end. WarningCollection files each added warning under the tracker's current stage, or throws it
 * when its level exceeds WarningThreshold. It can print the warnings as an indented stage tree or
 * enumerate them across all stages.
 */
using System.Collections;
using System.IO;

namespace Dalronia.Core
{
	/// <summary>
	/// Tracks the progress of processing stages and collects warnings.
	/// </summary>
	internal class ProgressTracker {
        /// <summary>
        /// Represents collection of warnings.
        /// </summary>
        public class WarningCollection : ICollection {
            #region Fields
            
            /// <summary>Occurs when new warning added to <see cref="WarningCollection"/>.</summary>
            private WarningHandler2 warningRaised;
            /// <summary>
            /// Back-reference used to reach the current stage, the root and the threshold; the
            /// collection stores no warnings of its own.
            /// </summary>
            private ProgressTracker parentTracker;
            /// <summary>
            /// Counts distinct message/source pairs that were stored; duplicates and warnings
            /// raised while no stage is current are not counted.
            /// </summary>
            private int warningCount;

            #endregion
            #region Constructors
            
            /// <summary>Constructs a new <see cref="WarningCollection"/> object.</summary>
            /// <param name="tracker">The reference to the <see cref="ProgressTracker"/>.</param>
            public WarningCollection(ProgressTracker tracker) {
                parentTracker = tracker;
            }

            #endregion
            #region Events

            /// <summary>Occurs when new warning added to <see cref="WarningCollection"/>.</summary>
            public event WarningHandler2 WarningRaised {
                add { warningRaised += value; }
                remove { warningRaised -= value; }
            }

            #endregion
            #region Methods

            /// <summary>Add new warning.</summary>
            /// <param name="warning">Warning.</param>
            public void Add(FormatWarning warning) {
                // Handlers are notified before the threshold check, so they also see warnings that
                // end up being thrown.
                if (warningRaised != null) {                                                         
                    string source = warning.Source!=null ? warning.Source.ToString() : "";
                    warningRaised(warning.Message, warning.Type, source, warning.Level);
                }
                // The default threshold is 1000. An Error reports an infinite level, so it is
                // thrown at any finite threshold, while a Warning built with the default level 1
                // is stored.
                if (Parent.WarningThreshold < warning.Level) {
                    // Exception warnings such as Error are rethrown as they are; any other warning
                    // is wrapped in an Exception carrying its ToString text.
                    if (warning is System.Exception) {
                        throw (System.Exception)warning;
                    }
                    else {
                        throw new System.Exception(warning.ToString());
                    }
                } 
                
                // Current is null once the root stage has been ended; warnings raised then reach
                // the handlers but are not stored or counted.
                if (Parent.Current != null) {
                    // Each stage's Warnings maps message text to a table of source text to
                    // warning, so one message raised from several sources is listed once with all
                    // its sources.
                    Hashtable sources = null;
                    if (!Parent.Current.Warnings.Contains(warning.Message)) {
                        sources = new Hashtable();
                        Parent.Current.Warnings[warning.Message] = sources;
                    }
                    else {
                        sources = (Hashtable)Parent.Current.Warnings[warning.Message];
                    }                
                    // A repeated message/source pair keeps the first warning and leaves the count
                    // unchanged.
                    if (!sources.ContainsKey(warning.Source != null ? warning.Source.ToString() : "")) {
                        sources[warning.Source != null ? warning.Source.ToString() : ""] = warning;
                        warningCount++;
                    }
                }
            }

            /// <summary>
            /// Prints stage and its warnings. indent is the nesting level where printing starts,
            /// and depth is how many ancestors above stage are still unprinted because they hold no
            /// warnings; level n is indented by n+1 pairs of spaces. Returns true when stage or any
            /// descendant printed something.
            /// </summary>
            protected static bool WriteTo(Stage stage, int indent, int depth, TextWriter output) {
                if (stage != null) {
                    if (stage.Warnings.Count != 0) {
                        // Collects stage and its depth unprinted ancestors, then prints them
                        // top-down: at level indent, path[depth] is the topmost ancestor, and at
                        // level indent+depth, path[0] is stage itself.
                        ArrayList path = new ArrayList();
                        Stage ancestor = stage;
                        for (int i = 0; i < depth + 1; i++) {
                            path.Add(ancestor);
                            ancestor = ancestor.Parent;
                        }
                        for (int level = indent; level < indent + depth + 1; level++) {
                            for (int i = 0; i <= level; i++) {
                                output.Write("  ");
                            }
                            output.WriteLine(((Stage)path[depth - level + indent]).Description);
                        }
                        // Messages sit one level below the stage line and each source one level
                        // deeper. Example: if the root has no warnings and a child does, the child
                        // is called with indent -1 and depth 1, so the root prints unindented, the
                        // child with 2 spaces, its messages with 4 and its sources with 6.
                        foreach (DictionaryEntry entry in stage.Warnings) {
                            for (int i = 0; i <= indent + depth + 1; i++) {
                                output.Write("  ");
                            }
                            output.WriteLine(entry.Key);
                            ICollection sources = ((IDictionary)entry.Value).Values;
                            foreach (FormatWarning warning in sources) {
                                for (int i = 0; i <= indent + depth + 2; i++) {
                                    output.Write("  ");
                                }
                                output.WriteLine(warning.Source);
                            }
                        }
                        // Children start a new header chain; their own line sits at
                        // indent+depth+2, one level below this stage's messages.
                        foreach (Stage child in stage) {
                            WriteTo(child, indent + depth + 2, 0, output);
                        }
                        return true;
                    }
                    else {
                        // A stage with no warnings is not printed on its own; children get depth+1
                        // so that the first one to print also prints this stage and the pending
                        // ancestors.
                        foreach (Stage child in stage) {
                            if (WriteTo(child, indent, depth + 1, output)) {
                                // After the first child prints the header chain, indent moves to
                                // that child's level and depth becomes -1. Later siblings are then
                                // called with depth 0, print at the same level and do not repeat
                                // the ancestors.
                                if (depth != -1) {
                                    indent = indent + depth + 1;
                                    depth = -1;
                                }
                            }
                        }
                        // depth is -1 only if some child printed.
                        return depth == -1;
                    }
                }
                else {
                    return false;
                }
            }

            public void WriteTo(TextWriter output) {
                // Starting at indent -1 leaves the root line unindented.
                WriteTo(Parent.Root, -1, 0, output);
            }
            #endregion
            #region Properties

            /// <summary>The parent tracker.</summary>
            public ProgressTracker Parent {
                get { return parentTracker; }
            }

            #endregion
            
            /// <summary>
            /// Signature of WarningRaised handlers; source is the warning source as text, or an
            /// empty string when the warning has none.
            /// </summary>
            public delegate void WarningHandler2(string message, string type, string source, double level);
            #region ICollection Members

            /// <summary>
            /// The synchronization members delegate to the root stage's child list.
            /// </summary>
            public bool IsSynchronized {
                get { return Parent.Root != null && Parent.Root.IsSynchronized;
                }
            }

            public int Count {
                get { return warningCount; }
            }

            /// <summary>
            /// Copies warnings in enumeration order and stops silently when the array is full
            /// instead of throwing.
            /// </summary>
            public void CopyTo(System.Array array, int index) {
                foreach(object item in this) {
                    if (index >= array.Length) break;
                    array.SetValue(item, index);
                    index++;
                }
            }

            public object SyncRoot {
                get {
                    if (Parent.Root != null) return Parent.Root.SyncRoot;
                    else return null;
                }
            }

            #endregion
            #region IEnumerable Members

            /// <summary>
            /// Filter passed to TreeEnumerator: only Stage nodes are accepted as stages.
            /// </summary>
            public static TreeEnumerator.FilterResult SelectStage(object node) {
                if (node is Stage) return TreeEnumerator.FilterResult.Accept;
                return TreeEnumerator.FilterResult.Skip;                
            }

            public System.Collections.IEnumerator GetEnumerator() {
                // The tree enumerator supplies the stages; WarningEnumerator expands each stage's
                // message tables into the individual warning objects.
                return new WarningEnumerator(new TreeEnumerator(Parent.Root, new TreeEnumerator.Filter(SelectStage)));
            }

            /// <summary>
            /// Holds three nested cursors: the stages, the per-message source tables of the current
            /// stage, and the warnings in the current table.
            /// </summary>
            public class WarningEnumerator : IEnumerator {
                #region Fields
                
                private IEnumerator stageEnumerator;
                private IEnumerator messageEnumerator;
                private IEnumerator sourceEnumerator;

                #endregion
                #region Constructors
                
                public WarningEnumerator(IEnumerator stages) {
                    stageEnumerator = stages;
                    messageEnumerator = null;
                    sourceEnumerator = null;
                }

                #endregion
                #region IEnumerator Members

                public void Reset() {
                    stageEnumerator.Reset();
                    messageEnumerator = null;
                    sourceEnumerator = null;
                }

                /// <summary>
                /// Returns null before the first MoveNext and after Reset.
                /// </summary>
                public object Current {
                    get {
                        if (sourceEnumerator != null) return sourceEnumerator.Current;
                        else return null;
                    }
                }

                /// <summary>
                /// First resumes the current source table, then the remaining message tables of the
                /// current stage, and moves on to later stages only when those are exhausted.
                /// Stages with empty Warnings are passed over. The while-return loops act as single
                /// if checks.
                /// </summary>
                public bool MoveNext() {
                    if (messageEnumerator != null && sourceEnumerator != null) {
                        while (sourceEnumerator.MoveNext()) return true;
                        while (messageEnumerator.MoveNext()) {
                            if (messageEnumerator.Current is ICollection) {
                                sourceEnumerator =((IDictionary)messageEnumerator.Current).Values.GetEnumerator();
                            }
                            while (sourceEnumerator.MoveNext()) return true;
                        }
                    }
                    while (stageEnumerator.MoveNext()) {
                        if (stageEnumerator.Current is Stage) {
                            messageEnumerator = ((Stage)stageEnumerator.Current).Warnings.Values.GetEnumerator();
                            while (messageEnumerator.MoveNext()) {
                                if (messageEnumerator.Current is ICollection) {
                                    sourceEnumerator =((IDictionary)messageEnumerator.Current).Values.GetEnumerator();
                                }
                                while (sourceEnumerator.MoveNext()) return true;
                            }
                        }
                    }
                    return false;
                }

                #endregion
            }
            #endregion
        }
		#region Fields

		private Stage rootStage;
		private Stage currentStage;
		private StageStartedHandler stageStarted;
        private StageEndedHandler stageEnded;
		/// <summary>
		/// Overall completion, from 0 to 1, accumulated by Advance.
		/// </summary>
		private double overallProgress;
		private ProgressHandler2 progressChanged;
		private WarningCollection warningCollection;
		/// <summary>
		/// Maps a stage description to the default weight used by StartStage(string).
		/// </summary>
		private IDictionary factors = new Hashtable();
        /// <summary>
        /// Warnings whose Level is strictly greater than this are thrown from Warnings.Add instead
        /// of being stored.
        /// </summary>
        private double warningThreshold = 1000;

		#endregion
		#region Constructors

		/// <summary>Constructs a new <see cref="ProgressTracker"/> object.</summary>
		/// <param name="description">Description.</param>
		public ProgressTracker(string description) {
			warningCollection = new WarningCollection(this);
			// Giving the root weight 1 makes its cumulative weight 1, so each descendant's
			// cumulative weight is the product of the weights along its path.
			rootStage = new Stage(description, null, 1);
			currentStage = rootStage;
			// Only these two descriptions get default weights; any other description started
			// without an explicit weight gets 0.
			Factors[Stage.StageNames.FormattingFo] = (double)1;
			Factors[Stage.StageNames.ParsingFo] = (double)0.3;
		}
		/// <summary>Constructs a new <see cref="ProgressTracker"/> object.</summary>
		public ProgressTracker() : this("") { }

		#endregion
		#region Events

		/// <summary>Represents the method that handles progress changes.</summary>
		public delegate void ProgressHandler2(double current, double overall);

		#endregion
		#region Properties

		/// <summary>Gets the factors of stage weights.</summary>
		public IDictionary Factors {
			get { return factors; }
		}
		/// <summary>Gets the root stage.</summary>
		public Stage Root {
			get { return rootStage; }
		}
		/// <summary>Gets the currently active stage progress.</summary>
		public Stage Current {
			get { return currentStage; }
		}
		/// <summary>Occurs when progress begins.</summary>
		public event StageStartedHandler StageStarted {
			add { stageStarted += value; }
			remove { stageStarted -= value; }
		}
        /// <summary>Occurs when progress ends.</summary>
        public event StageEndedHandler OnEndStage {
            add { stageEnded += value; }
            remove { stageEnded -= value; }
        }
		/// <summary>Represents the method that handles the start of a stage.</summary>
		public delegate void StageStartedHandler(string description, double weight);
		/// <summary>Represents the method that handles the end of a stage.</summary>
		public delegate void StageEndedHandler(string description, string parentDescription);
        /// <summary>Occurs when progress continues.</summary>
        public event ProgressHandler2 OnProgress {
            add { progressChanged += value; }
            remove { progressChanged -= value; }
        }
        /// <summary>The progress of overall completion.</summary>
        public double OverallProgress {
            get { return overallProgress; }
        }
		/// <summary>The warnings collected during processing.</summary>
		public WarningCollection Warnings {
			get { return warningCollection; }
		}
		/// <summary>The warning level limit.</summary>
		public double WarningThreshold {
			get { return warningThreshold; }
			set { warningThreshold = value; }
		}

		#endregion
		#region Methods

		/// <summary>Begins a new stage with weight.</summary>
		/// <param name="description">The description of new stage.</param>
		/// <param name="weight">The weight coefficient of new stage.</param>
		public void StartStage(string description, double weight) {
			// A stage must be open: after the root is ended Current is null and adding the child
			// fails. The new stage's cumulative weight is weight times the current stage's
			// cumulative weight.
			Stage stage = new Stage(description, Current, weight);
			if (stageStarted != null) {
				// Listeners are notified before the new stage becomes current.
				stageStarted(description, weight);
			}
			Current.Children.Add(stage);
			currentStage = stage;
		}
		/// <summary>Begins a new stage.</summary>
		/// <param name="description">The description of new stage.</param>
		public void StartStage(string description) {
			double weight = 0;
			// The weight is clamped to what the current stage has left. Example: current Progress
			// 0.8 and the Parsing FO factor 0.3 give weight min(0.3, 0.2) = 0.2.
			if ((Factors.Contains(description)) && ((Factors[description]) is double)) {
				weight = System.Math.Min((double)Factors[description], 1 - Current.Progress);
			}
			Stage stage = new Stage(description, Current, weight);
			if (stageStarted != null) {
				stageStarted(description, weight);
			}
			Current.Children.Add(stage);
			currentStage = stage;
		}
        /// <summary>Ends the current stage.</summary>
        public void EndStage() {
            // Advancing by the remaining share brings the stage to 1 and credits overall progress
            // with the rest of its cumulative weight.
            Advance(1 - currentStage.Progress);
            if (currentStage.Parent != null) {
                // Parent progress is set directly rather than through Advance, because the child's
                // own Advance calls already counted toward overall progress. Example: ending a
                // child of weight 0.3 raises parent progress from 0.5 to 0.8.
                currentStage.Parent.Progress = System.Math.Min(currentStage.Parent.Progress + currentStage.Weight, 1);
			}
			if (stageEnded != null) {
				stageEnded(currentStage.Description, currentStage.Parent != null ? currentStage.Parent.Description : null);
			}
			// Ending the root leaves Current null.
			currentStage = currentStage.Parent;
		}
		/// <summary>Sets the amount of progress of the current stage.</summary>
		/// <param name="progress">The progress of current stage.</param>
		public void Advance(double progress) {
			// progress is a delta, not an absolute value. Example: advancing a stage with
			// cumulative weight 0.3 by 0.5 adds 0.15 to overall progress and 0.5 to the stage's
			// own progress, both clamped at 1.
			overallProgress = System.Math.Min(overallProgress + progress * currentStage.CumulativeWeight, 1);
			currentStage.Progress = System.Math.Min(currentStage.Progress + progress, 1);
			if (progressChanged != null) {
				progressChanged(currentStage.Progress, overallProgress);
			}
		}
		#endregion
	}
}
