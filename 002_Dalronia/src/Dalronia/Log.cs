/*
 * Collects messages and warnings into a tree of timed stages and reports them through events.
 * BeginTask pushes the current stage and makes a new child current, returning the depth; EndTask
 * or FailTask with that depth pops back, fills each finished stage's weight to 1, and adds its
 * OwnSeconds to the parent's weight. Messages and warnings are counted in maps so that repeats
 * share one stored object, and each occurrence is appended to whichever stage is current.
 * AdvanceProgress scales work by the current stage's CumulativeSeconds into OverallProgress,
 * capped at 1. ReadXml and WriteXml load and save the stage tree through the root.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;

using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;
using Dalronia.Xml;
using ParseContext = Dalronia.Xml.ParseContext;
using AttributeFactory = Dalronia.Xml.AttributeFactory;


namespace Dalronia
{
    public class Log
    {
        #region Constants

        private const int ProgressScale = 100;

        #endregion


        #region Fields

        /// <summary>
        /// Applies to message severities never passed to EnableMessageType or DisableMessageType.
        /// It starts false, so such messages reach handlers but are not stored.
        /// </summary>
        private bool defaultEnabled;
        private PublisherCallback messageRaised;
        /// <summary>
        /// Invoked only for warnings whose level passes IsWarningEnabled.
        /// </summary>
        private PublisherEventHandler warningRaised;
        /// <summary>
        /// Top stage created in the constructor; ReadXml fills it and WriteXml writes it.
        /// </summary>
        private LogStage root;
        /// <summary>
        /// Receives new items and becomes the parent of the next BeginTask. It is null once EndTask
        /// has closed the outermost stage.
        /// </summary>
        private LogStage current;
        private StyleSetHandler stageCompleted;
        private StyleSetHandler stageStarted;
        /// <summary>
        /// Fraction from 0 to 1 across the run. It resets to 0 when a stage begins with no current
        /// stage.
        /// </summary>
        private double overallProgress;
        private PairedValueHandler progressChanged;

        /// <summary>
        /// Maps each distinct message to how many times it was logged; the stored key object is
        /// reused for every repeat.
        /// </summary>
        private readonly Dalronia.Collections.TagMap<MessageEntry, int> messages =
            new Dalronia.Collections.TagMap<MessageEntry, int>();
        private readonly Dalronia.Collections.TagMap<LogSeverity, bool> messageTypes =
            new Dalronia.Collections.TagMap<LogSeverity, bool>();

        /// <summary>
        /// Same counting scheme as messages, for warnings.
        /// </summary>
        private readonly Dalronia.Collections.TagMap<LogWarning, int> warnings =
            new Dalronia.Collections.TagMap<LogWarning, int>();

        /// <summary>
        /// Levels absent here count as enabled, unlike message severities.
        /// </summary>
        private readonly Dalronia.Collections.TagMap<LogLevel, bool> warningTypes =
            new Dalronia.Collections.TagMap<LogLevel, bool>();

        private bool warningsEnabled = true;

        /// <summary>
        /// Holds the parents of current; its count is the depth that BeginTask returns.
        /// </summary>
        private readonly Stack<LogStage> stages = new Stack<LogStage>();
        /// <summary>
        /// Stages begun while current was null, that is, after the outermost stage was closed.
        /// </summary>
        private readonly List<LogStage> rootStages = new List<LogStage>();

        #endregion


        #region .ctor

        /// <summary>
        /// The root is given weight 1, so AdvanceProgress cannot raise its weight any further.
        /// </summary>
        public Log()
        {
            // The root is current from the start, so items logged before any BeginTask go to it.
            root = current = new LogStage(null, 1, "root");
            root.start = DateTime.Now;
            root.Mode = BlendMode.Transparent;
        }

        #endregion


        #region Messages
        public bool DefaultEnabled
        {
            get { return defaultEnabled; }
            set { defaultEnabled = value; }
        }
       
        /// <summary>
        /// Overrides defaultEnabled for this severity. A later enable or disable call for the same
        /// severity replaces the earlier one.
        /// </summary>
        public void EnableMessageType(LogSeverity type)
        {
            messageTypes[type] = true;
        }

        public void DisableMessageType(LogSeverity type)
        {
            messageTypes[type] = false;
        }

        /// <summary>
        /// Subscription reads the delegate, combines it, and swaps it in only if the field is
        /// unchanged, retrying otherwise, so concurrent adds or removes are not lost.
        /// </summary>
        public event PublisherCallback MessageRaised
        {
            add
            {
                PublisherCallback previous;
                PublisherCallback actual = messageRaised;
                do
                {
                    previous = actual;
                    PublisherCallback combined = (PublisherCallback)Delegate.Combine(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref messageRaised, combined, previous);
                }
                while (actual != previous);
            }

            remove
            {
                PublisherCallback previous;
                PublisherCallback actual = messageRaised;
                do
                {
                    previous = actual;
                    PublisherCallback combined = (PublisherCallback)Delegate.Remove(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref messageRaised, combined, previous);
                }
                while (actual != previous);
            }
        }

        public void Message(LogSeverity type, string message, object source)
        {
            // Handlers see every message, whether or not its severity is enabled; only storage is
            // filtered.
            if (messageRaised != null)
                messageRaised(type, message, source);

            if (!IsMessageEnabled(type))
                return;

            // A null source is recorded as an empty string, so null and empty sources count as the
            // same.
            var entry = new MessageEntry(type, message, (source == null ? string.Empty : source.ToString()));
            // Entries equal in type, message and source are stored once; FindEntry gives -1 when none
            // is stored yet.
            var hash = messages.GetHashCode(entry);
            var index = messages.FindEntry(entry, hash);
            if (index == -1)
            {
                messages.AddEntry(hash, entry, 1);
            }
            else
            {
                // Switches to the stored object so that occurrences and the stage items refer to
                // one shared entry.
                entry = messages.Entries[index].Key;
                ++messages.Entries[index].value;
            }

            // Counted on the shared object, so each stage that lists it sees the running total.
            ++entry.occurrences;
            // With no open stage the counts still update but no stage records the item.
            if (current != null)
                current.Items.Add(entry);
        }
       
        private bool IsMessageEnabled(LogSeverity type)
        {

            bool enabled;
            if (messageTypes.TryGetValue(type, out enabled))
                return enabled;
            else
                return defaultEnabled;

        }

        public bool WarningsEnabled
        {
            get { return warningsEnabled; }
            set { warningsEnabled = value; }
        }
     
        public void EnableWarningType(LogLevel level)
        {
            warningTypes[level] = true;
        }

        public event PublisherEventHandler WarningRaised
        {
            add
            {
                PublisherEventHandler previous;
                PublisherEventHandler actual = warningRaised;
                do
                {
                    previous = actual;
                    PublisherEventHandler combined = (PublisherEventHandler)Delegate.Combine(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref warningRaised, combined, previous);
                }
                while (actual != previous);
            }

            remove
            {
                PublisherEventHandler previous;
                PublisherEventHandler actual = warningRaised;
                do
                {
                    previous = actual;
                    PublisherEventHandler combined = (PublisherEventHandler)Delegate.Remove(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref warningRaised, combined, previous);
                }
                while (actual != previous);
            }
        }
     
        public void DisableWarningType(LogLevel level)
        {
            warningTypes[level] = false;
        }

        public void Warning(LogLevel level, string message, object source)
        {

            // A disabled level is dropped entirely: no event, no count, no stage item.
            if (IsWarningEnabled(level))
            {
                if (warningRaised != null)
                    warningRaised(level, message, source);

                var warning = new LogWarning(level, message, (source == null ? string.Empty : source.ToString()));
                var hash = warnings.GetHashCode(warning);
                var index = warnings.FindEntry(warning, hash);
                if (index == -1)
                {
                    warnings.AddEntry(hash, warning, 1);
                }
                else
                {
                    warning = warnings.Entries[index].Key;
                    ++warnings.Entries[index].value;
                }
              
                // As with messages, the shared stored warning carries the running count.
                ++warning.Count;
                if (current != null)
                    current.Items.Add(warning);
                
            }

        }

        /// <summary>
        /// Formats attribute, value and element name, plus line and position when available, into
        /// the source text. Without an attribute or node the source is null; when the level is
        /// disabled, the fallback call drops the warning because Warning checks the level again.
        /// </summary>
        public void Warning(LogLevel level, string message, IXmlNode node,
            IXmlLineInfo lineInfo, ParseContext value, AttributeFactory attribute)
        {

            if (IsWarningEnabled(level) && attribute != null && node != null)
            {
                if (lineInfo != null && lineInfo.HasLineInfo())
                    Warning(level, message, string.Format("{0}=\"{1}\" in <{2}../> at line {3} pos {4}",
                                                      attribute, value, node.Name, lineInfo.LineNumber,
                                                      lineInfo.LinePosition));
                else
                    Warning(level, message, string.Format("{0}=\"{1}\" in <{2}../>", attribute, value,
                                                      node.Name));
            }
            else
                Warning(level, message, null);

        }

        /// <summary>
        /// The warning a VML drawing gives once per box (LayoutBox.WarnPixelScale), with the scale
        /// its pixel values are drawn at.
        /// </summary>
        public void PixelScaleWarning(double scale)
        {
            // Invariant culture keeps the number format independent of the machine locale, and a
            // null source makes repeats with the same scale collapse into one counted warning.
            Warning(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Pixel values are drawn at a scale of {0}.", scale), null);
        }

        private bool IsWarningEnabled(LogLevel level)
        {

            // The master switch overrides every per-level setting.
            if (!warningsEnabled)
                return false;

            bool enabled;
            if (!warningTypes.TryGetValue(level, out enabled))
                return true;

            return enabled;
        }
        #endregion


        #region Root and Nodes

        #region Root

        public LogStage Root
        {
            get { return root; }
        }
        #endregion

        #region Nodes
        /// <summary>
        /// Same compare-and-swap subscription as MessageRaised.
        /// </summary>
        public event StyleSetHandler StageCompleted
        {
            add
            {
                StyleSetHandler previous;
                StyleSetHandler actual = stageCompleted;
                do
                {
                    previous = actual;
                    StyleSetHandler combined = (StyleSetHandler)Delegate.Combine(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref stageCompleted, combined, previous);
                }
                while (actual != previous);
            }

            remove
            {
                StyleSetHandler previous;
                StyleSetHandler actual = stageCompleted;
                do
                {
                    previous = actual;
                    StyleSetHandler combined = (StyleSetHandler)Delegate.Remove(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref stageCompleted, combined, previous);
                }
                while (actual != previous);
            }
        }
       
        /// <summary>
        /// Closes stages until fewer than depth parents remain. With BeginTask A returning 1 and B
        /// returning 2, EndTask(1) closes B and A and leaves root current.
        /// </summary>
        public void EndTask(int depth)
        {
            // With A begun at 1 and B at 2, EndTask(2) closes only B and leaves A current. A depth
            // above StageDepth closes nothing and only refreshes the current end time.
            while (stages.Count >= depth)
            {
                var completed = current;

                // Adds the stage's remaining weight so it reaches 1. AdvanceProgress reads
                // current, so this call must come before current moves to the parent.
                AdvanceProgress(1 - current.Weight);
                current.end = DateTime.Now;

                if (stages.Count > 0)
                {
                    if (stageCompleted != null)
                        stageCompleted(completed.Description, current.Description, completed.OwnSeconds);

                    current = stages.Pop();
                    // The parent's weight grows by the child's OwnSeconds, capped at 1.
                    current.Weight = Math.Min(current.Weight + completed.OwnSeconds, 1);
                }
                else
                {
                    // Reached only for a depth of 0 or less once the stack is empty. The outermost
                    // open stage closes with a null parent and current becomes null.
                    if (stageCompleted != null)
                        stageCompleted(completed.Description, null, completed.OwnSeconds);
                    current = null;
                    break;
                }
            }

            // The stage that is now current has its end time refreshed, even when nothing was
            // closed.
            if(current != null)
                current.end = DateTime.Now;
        }


        public event StyleSetHandler StageStarted
        {
            add
            {
                StyleSetHandler previous;
                StyleSetHandler actual = stageStarted;
                do
                {
                    previous = actual;
                    StyleSetHandler combined = (StyleSetHandler)Delegate.Combine(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref stageStarted, combined, previous);
                }
                while (actual != previous);
            }

            remove
            {
                StyleSetHandler previous;
                StyleSetHandler actual = stageStarted;
                do
                {
                    previous = actual;
                    StyleSetHandler combined = (StyleSetHandler)Delegate.Remove(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref stageStarted, combined, previous);
                }
                while (actual != previous);
            }

        }

      
        /// <summary>
        /// Starts a child of the current stage and returns the new depth; pass it to EndTask
        /// or FailTask to close this stage and everything nested in it.
        /// </summary>
        public int BeginTask(string description, double weight)
        {
            var stage = new LogStage(current, weight, description);
            stage.start = DateTime.Now;
            if (current != null)
            {
                current.Items.Add(stage);
                // The parent is pushed so that EndTask can return to it.
                stages.Push(current);
            }
            else
            {
                // With no current stage, the new one starts a separate top-level tree, progress
                // restarts, and the stack stays empty, so this returns 0 and EndTask(0) closes it.
                rootStages.Add(stage);
                overallProgress = 0;
            }

            // The parent description passed to handlers is null for a top-level stage.
            if (stageStarted != null)
                stageStarted(stage.Description, current == null ? null : current.Description,
                      stage.OwnSeconds);

            current = stage;
            return stages.Count;
        }

        public int StageDepth
        {
            get { return stages.Count; }
        }

        #endregion


        #region Progress

        public double OverallProgress
        {
            get { return overallProgress; }
        }

        public event PairedValueHandler ProgressChanged
        {
            add
            {
                PairedValueHandler previous;
                PairedValueHandler actual = progressChanged;
                do
                {
                    previous = actual;
                    PairedValueHandler combined = (PairedValueHandler)Delegate.Combine(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref progressChanged, combined, previous);
                }
                while (actual != previous);
            }

            remove
            {
                PairedValueHandler previous;
                PairedValueHandler actual = progressChanged;
                do
                {
                    previous = actual;
                    PairedValueHandler combined = (PairedValueHandler)Delegate.Remove(previous, value);
                    actual = System.Threading.Interlocked.CompareExchange(
                        ref progressChanged, combined, previous);
                }
                while (actual != previous);
            }
        }
       
        public void AdvanceProgress(double weight)
        {
            // Whole percent before the update. For example, 0.25 gives 25; adding 0.5 × a
            // CumulativeSeconds of 0.25 gives 0.375, which is 37, so the event fires.
            var num = (int)(overallProgress * 100);

            // Work is scaled by the current stage's CumulativeSeconds, and both totals stay capped
            // at 1.
            overallProgress = Math.Min(overallProgress + (weight * current.CumulativeSeconds), 1);
            current.Weight = Math.Min(current.Weight + weight, 1);

            // Handlers are called only when the whole-percent value changes, not on every small
            // step.
            if (num != ((int)(overallProgress * 100)) && progressChanged != null)
                progressChanged(current.Description, current.Weight,
                       overallProgress);
        }

        #endregion


        #region Errors

        public void FailTask(Exception exception, int depth)
        {
            // The exception is recorded in the innermost open stage before EndTask unwinds, even
            // when depth closes several stages.
            current.Items.Add(new ExceptionEntry(exception));
            EndTask(depth);
        }
       
        #endregion

        #endregion


        #region Serialized

        public void ReadXml(XmlReader reader)
        {
            // Reading starts at the node after the reader's current position.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {

                #region NodeType.Element

                    case XmlNodeType.Element:
                        // Each log-stage element is read into the same root stage.
                        if (reader.Name == "log-stage")
                            root.ReadXml(reader);
                        else
                            throw new SerializationException("Corrupted file.");
                        break;

                #endregion


                #region NodeType.EndElement

                    case XmlNodeType.EndElement:
                        // The first end element ends the read, leaving the reader on that node.
                        return;

                #endregion

                   
                #region default
                    // Any node type not listed, such as text, makes the input count as corrupted.
                    default: throw new SerializationException("Corrupted file.");
            
                    case XmlNodeType.Comment:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        break;

                #endregion

                }
            }
        }
    
        public void WriteXml(XmlWriter writer)
        {
            // Only the tree under root is written.
            root.WriteXml(writer);
        }

        #endregion
    }
}
