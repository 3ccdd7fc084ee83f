//System
using System;

namespace Dalronia.Core
{
	/// <summary>
	/// Value type holding three raw limits (m_page, m_column, m_clause), a floating flag and a
	/// state byte; the limit getters derive effective values from the raw fields according to the
	/// state, while RawMinimum, Column and Page and their other names return the raw fields
	/// unchanged.
	/// </summary>
	internal struct FloatBounds
	{
        public const byte ModeNone = 0;
        public const byte ModeMin = 1;
        public const byte ModeMid = 2;
        public const byte ModeMax = 3;
        public const float MinusOne = -1f;
        public const float MaxValue = Single.MaxValue;

        public const byte StateNone = 0;
        public const byte StateOne = 1;
        public const byte StateTwo = 2;
        public const byte StateThree = 3;
        public const byte StateFour = 4;
        public const byte StateFive = 5;

        public const float NegativeInfinity = Single.NegativeInfinity;
        public const float PositiveInfinity = Single.PositiveInfinity;
        public const float One = 1f;

        private bool m_floating;
        /// <summary>
        /// State from 0 to 5; the IsState setters only raise it, except IsStateOne, which can also
        /// drop state 1 back to 0.
        /// </summary>
        private byte m_flags;
		
		private float m_page;
		private float m_column;
        private float m_clause;

        /// <summary>
        /// Starts in state 0 and not floating.
        /// </summary>
        public FloatBounds(float page, float column, float clause)
        {
            m_page = page;
            m_column = column;
            m_clause = clause;
           
            m_flags = StateNone;
            m_floating = false;
        }

        public FloatBounds(float page, float column, float clause, bool floating, byte flags)
        {
            m_page = page;
            m_column = column;
            m_clause = clause;

            m_floating = floating;
            m_flags = flags;
        }

        /// <summary>
        /// Bounds are unlimited.
        /// </summary>
        public bool Unbounded
        {
            get { return m_floating; }
            set { m_floating = value; }
        }
        /// <summary>
        /// The names the text shaper and the FO keep/wrap properties use: IsLocked and NoWrap are
        /// the floating flag (no break at all), Threshold and Line the raw line limit (RawMinimum).
        /// </summary>
        public bool IsLocked
        {
            get { return m_floating; }
        }
        public bool NoWrap
        {
            get { return m_floating; }
            set { m_floating = value; }
        }
        public float Threshold
        {
            get { return m_page; }
        }
        public float Line
        {
            get { return m_page; }
            set { m_page = value; }
        }

        /// <summary>
        /// First state is set.
        /// </summary>
        public bool IsStateOne
        {
            get { return m_flags == StateOne; }
            set 
            { 
                // Setting true moves state 0 up to 1 and leaves any higher state alone; setting
                // false clears only state 1, so a higher state is never lowered here.
                if (value)
                {
                    if (StateOne > m_flags) m_flags = StateOne;
                }
                else
                {
                    if (StateOne == m_flags) m_flags = StateNone;
                }
            }
        }

        public float Minimum
        {
            get
            {
                // State 0 gives the raw value; state 1 raises it to at least -1 (raw -3 gives -1);
                // state 2 gives Single.MaxValue unless the raw value is positive infinity; while
                // floating, states 0 to 2 give positive infinity instead. State 3 always gives
                // negative infinity, floating or not; states 4, 5 and any other byte give the raw
                // value.
                switch (m_flags)
                {
                    case StateNone:
                        return m_floating ? PositiveInfinity : m_page;
                    case StateOne:
                        return m_floating ? 
                            PositiveInfinity : m_page > MinusOne ? m_page : MinusOne;
                    case StateTwo:
                        return m_floating ?
                            PositiveInfinity : m_page > MaxValue ? m_page : MaxValue;
                    case StateThree:
                        return NegativeInfinity;
                    default:
                        return m_page;
                }
            }
            set { m_page = value; }
        }

        public float ColumnLimit
        {
            get
            {
                // States 0 and 1 work as in Minimum but with a floor of 1 in state 1 (raw 0.5
                // gives 1); every other state gives negative infinity.
                switch (m_flags)
                {
                    case StateNone:
                        return m_floating ? PositiveInfinity : m_column;
                    case StateOne:
                        return m_floating ?
                            PositiveInfinity : m_column > One ? m_column : One;
                    default:
                        return NegativeInfinity;
                }
            }
            set { m_column = value; }
        }

        public float PageLimit
        {
            get
            {
                // Same as ColumnLimit for states 0 and 1, but every other state returns the raw
                // value instead of negative infinity.
                switch (m_flags)
                {
                    case StateNone:
                        return m_floating ? PositiveInfinity : m_clause;
                    case StateOne:
                        return m_floating ?
                            PositiveInfinity : m_clause > One ? m_clause : One;
                    default:
                        return m_clause;
                }
            }
            set { m_clause = value; }
        }

        /// <summary>
        /// Keeps the larger of each raw limit, turns floating on if either side has it, and keeps
        /// the higher state. Example: (2, 0, 5, state 1) merged with (1, 3, 4, state 3) gives (2,
        /// 3, 5, state 3).
        /// </summary>
        public void MergeWith(ref FloatBounds coords)
        {
            m_page = Math.Max(m_page, coords.m_page);
            m_column = Math.Max(m_column, coords.m_column);
            m_clause = Math.Max(m_clause, coords.m_clause);

            m_floating |= coords.m_floating;
            
            if (m_flags < coords.m_flags) m_flags = coords.m_flags;
        }

        /// <summary>
        /// Copies only the three raw limits; the floating flag and the state byte stay as they are.
        /// </summary>
        public void Restore(ref FloatBounds coords)
        {
            m_page = coords.m_page;
            m_column = coords.m_column;
            m_clause = coords.m_clause;
        }

        public bool IsStateTwo
        {
            get { return m_flags == StateTwo; }
            set
            {
                // Only raises the state: setting true from a higher state, or setting false,
                // changes nothing.
                if (value && m_flags < StateTwo) m_flags = StateTwo;
            }
        }

        public bool IsStateThree
        {
            get { return m_flags == StateThree; }
            set
            {
                if (value && m_flags < StateThree) m_flags = StateThree;
            }
        }

        public bool IsStateFour
        {
            get { return m_flags == StateFour; }
            set
            {
                if (value && m_flags < StateFour) m_flags = StateFour;
            }
        }

        public bool IsStateFive
        {
            get { return m_flags == StateFive; }
            set
            {
                if (value && m_flags < StateFive) m_flags = StateFive;
            }
        }

        /// <summary>
        /// The names the FO layout uses. The forced breaks are the states of break-before/after
        /// codes 2 to 5 (column, page, even page, odd page); Extent/Width is the clamped line
        /// limit (Minimum), LowerExtent and UpperExtent the column and page limits. Merge, Combine and
        /// Include take the larger constraints of both;
        /// a break is allowed, and the bounds bounded, while the floating flag is clear.
        /// </summary>
        public bool ColumnBreak
        {
            get { return IsStateTwo; }
            set { IsStateTwo = value; }
        }
        public bool PageBreak
        {
            get { return IsStateThree; }
            set { IsStateThree = value; }
        }
        public bool EvenPageBreak
        {
            get { return IsStateFour; }
            set { IsStateFour = value; }
        }
        public bool OddPageBreak
        {
            get { return IsStateFive; }
            set { IsStateFive = value; }
        }
        public float Extent
        {
            get { return Minimum; }
        }
        public float Width
        {
            get { return Minimum; }
        }
        public float LowerExtent
        {
            get { return ColumnLimit; }
        }
        public float UpperExtent
        {
            get { return PageLimit; }
        }
        public bool Allowed
        {
            get { return !m_floating; }
            set { m_floating = !value; }
        }
        public bool IsBounded
        {
            get { return !m_floating; }
        }
        public void Merge(ref FloatBounds coords)
        {
            MergeWith(ref coords);
        }
        public void Combine(ref FloatBounds coords)
        {
            MergeWith(ref coords);
        }
        public void Include(ref FloatBounds coords)
        {
            MergeWith(ref coords);
        }

        public bool IsStateThreeFixed
        {
            get { return m_flags == StateThree; }
        }

        /// <summary>
        /// Unlike the IsState setters, this can lower the state or set a byte outside 0 to 5, which
        /// the limit getters handle through their default case.
        /// </summary>
        public byte Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }

        public float RawMinimum
        {
            get { return m_page; }
            set { m_page = value; }
        }

        public float Column
        {
            get { return m_column; }
            set { m_column = value; }
        }

        public float Page
        {
            get { return m_clause; }
            set { m_clause = value; }
        }

        /// <summary>
        /// Forwards to the code loaded by Security.Load. Security.Invoke throws when nothing has
        /// been loaded, so in that case this throws instead of returning false, and the returned
        /// object must unbox to bool.
        /// </summary>
        public static bool IsLicensed()
        {
            return (bool)Security.Invoke("b", new object[0]);
        }

        /// <summary>
        /// The XPS page writer's name: the watermark is drawn exactly when IsEvaluation holds.
        /// </summary>
        public static bool ShowWatermark()
        {
            return IsEvaluation();
        }

        /// <summary>
        /// Same precondition as IsLicensed: it throws, rather than returning true, when no
        /// licensing code is loaded.
        /// </summary>
        public static bool IsEvaluation()
        {
            return !IsLicensed();
        }
    }
}
