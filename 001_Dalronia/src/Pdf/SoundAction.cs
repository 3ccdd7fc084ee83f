namespace Dalronia.Pdf
{
    /// <summary>
    /// A sound action.
    /// </summary>
    internal class SoundAction : Action
    {
        /// <summary>
        /// Type is also the key under which the sound stream is stored.
        /// </summary>
        public const string Type = "Sound";

        public SoundAction(PdfDirectObject dictionary) : base(dictionary) { }

        /// <summary>
        /// Same build order as the other actions: S is set, the dictionary is wrapped, then it is
        /// optionally made indirect.
        /// </summary>
        private static SoundAction Create(bool makeIndirect)
        {
            // Create the dictionary first
            PdfDictionary hashtable = PdfFactory.CreateDictionary();
            hashtable["S"] = PdfFactory.CreateName(Type);

            SoundAction sound = Resources.Get(hashtable, typeof(SoundAction)) as SoundAction;

            if (makeIndirect) PdfFactory.MakeIndirect(hashtable);

            return sound;
        }
        /// <summary>
        /// Creates a sound action.
        /// </summary>
        /// <param name="soundObject">The Sound stream to play upon sound activation.</param>
        /// <returns>A sound action.</returns>
        public static SoundAction Create(bool makeIndirect, SoundObject soundObject)
        {
            SoundAction sound = Create(makeIndirect);
            sound.Sound = soundObject;
            return sound;
        }

        /// <summary>
        /// Creates a sound action.
        /// </summary>
        /// <param name="soundObject">The Sound stream to play upon sound activation.</param>
        /// <param name="volume">Volume (-1.0 to +1.0, default 1.0)</param>
        /// <param name="synchronous">Plays synchronously</param>
        /// <param name="repeat">Repeat the sound.</param>
        /// <param name="mix">Mixes the sound with any previously playing sounds.</param>
        /// <returns>A sound action.</returns>
        public static SoundAction Create(bool makeIndirect, SoundObject soundObject, double volume, bool synchronous,
            bool repeat, bool mix)
        {
            // Properties are set in order. An out-of-range volume throws after Sound is already
            // stored and the dictionary may already be indirect, so no action is returned to the
            // caller.
            SoundAction sound = Create(makeIndirect);
            sound.Sound = soundObject;
            sound.Volume = volume;
            sound.Synchronous = synchronous;
            sound.Repeat = repeat;
            sound.Mix = mix;
            return sound;
        }

        /// <summary>
        /// Creates a sound action.
        /// </summary>
        /// <param name="soundObject">The Sound stream to play upon sound activation.</param>
        /// <returns>A sound action.</returns>
        public static SoundAction Create(SoundObject soundObject)
        {
            // The overloads without makeIndirect always make the action indirect.
            SoundAction sound = Create(true);
            sound.Sound = soundObject;
            return sound;
        }

        /// <summary>
        /// Creates a sound action.
        /// </summary>
        /// <param name="soundObject">The Sound stream to play upon sound activation.</param>
        /// <param name="volume">Volume (-1.0 to +1.0, default 1.0)</param>
        /// <param name="synchronous">Plays synchronously</param>
        /// <param name="repeat">Repeat the sound.</param>
        /// <param name="mix">Mixes the sound with any previously playing sounds.</param>
        /// <returns>A sound action.</returns>
        public static SoundAction Create(SoundObject soundObject, double volume, bool synchronous,
            bool repeat, bool mix)
        {
            SoundAction sound = Create(true);
            sound.Sound = soundObject;
            sound.Volume = volume;
            sound.Synchronous = synchronous;
            sound.Repeat = repeat;
            sound.Mix = mix;
            return sound;
        }

        /// <summary>
        /// Gets or sets the sound to play.
        /// </summary>
        public SoundObject Sound
        {
            get
            {
                // The stream lives under the Sound key. A missing entry, or one that is not a
                // stream, reads as null.
                PdfStream dict = this.Entries[Type] as PdfStream;

                if (dict == null)
                    return null;

                return Resources.Get(dict, typeof(SoundObject)) as SoundObject;
            }
            set
            {
                // Stores the sound object's Content. A null value throws.
                this.Entries[Type] = value.Content;
            }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        public double Volume
        {
            get
            {
                // A missing Volume reads as the default 1.0.
                PdfNumber n = this.Entries["Volume"] as PdfNumber;

                if (n == null)
                    return 1.0;

                // A stored value outside -1.0 to 1.0 throws on read rather than being clamped.
                if (n.AsDouble < -1.0 || n.AsDouble > 1.0)
                    throw new System.Exception("Illegal volume value");

                return n.AsDouble;
            }
            set
            {
                // The range is checked before writing. For example, 0.5 is stored, while 1.5 or
                // -2.0 throws and keeps the previous Volume entry.
                if (value < -1.0 || value > 1.0)
                    throw new System.Exception("Illegal volume value");

                this.Entries["Volume"] = PdfFactory.CreateNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets whether to play the sound synchronously.
        /// </summary>
        public bool Synchronous
        {
            get
            {
                // Synchronous, Repeat and Mix all read as false when missing. Their setters always
                // write an explicit entry, even for false.
                PdfBoolean b = this.Entries["Synchronous"] as PdfBoolean;

                if (b == null)
                    return false;

                return b.Value;
            }
            set
            {
                this.Entries["Synchronous"] = PdfFactory.CreateBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets whether to repeat playing the sound.
        /// </summary>
        public bool Repeat
        {
            get
            {
                PdfBoolean b = this.Entries["Repeat"] as PdfBoolean;

                if (b == null)
                    return false;

                return b.Value;
            }
            set
            {
                this.Entries["Repeat"] = PdfFactory.CreateBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets whether to mix the sound with any previously playing sounds.
        /// </summary>
        public bool Mix
        {
            get
            {
                PdfBoolean b = this.Entries["Mix"] as PdfBoolean;

                if (b == null)
                    return false;

                return b.Value;
            }
            set
            {
                this.Entries["Mix"] = PdfFactory.CreateBoolean(value);
            }
        }
    }
}
