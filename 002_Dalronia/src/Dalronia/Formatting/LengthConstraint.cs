/*
 * Holds three length values plus a mode byte and a suppression flag, and reports them through
 * getters that substitute infinities or clamped values depending on the mode. Modes are compared
 * numerically. The Is* setters and Merge only ever raise the mode, so combining constraints keeps
 * the highest one, while Flags assigns it directly. Merge takes the maximum of each field.
 * ShouldApply decides from the mode, a pending flag and a StageStack whether the constraint takes
 * effect. Raw* and Column read and write the stored floats without that substitution.
 */
using Dalronia.Formatting.Layout;

namespace Dalronia.Formatting {
	using StageStack = Dalronia.Formatting.Layout.StageStack;
  public struct LengthConstraint {
    #region Поля и конструкторы
    /// <summary>
    /// Default below shares the value 0 with Fixed, so mode 0 is handled by both the Primary and
    /// the Secondary/Tertiary switches.
    /// </summary>
    public const byte Fixed = 0;
    public const byte MinClamped = 1;
    public const byte MaxClamped = 2;
    public const byte Collapsed = 3;
    public const float MinClampValue = -1.0f;
    public const float MaxClampValue = float.MaxValue;

    public const byte Default = 0;
    public const byte Fill = 4;
    public const byte Stretch = 5;
    public const byte Proportional = 6;
    public const byte Leading = 7;
    public const byte Trailing = 8;

    public const float MinInfinity = float.NegativeInfinity;
    public const float MaxInfinity = float.PositiveInfinity;
    public const float UnitValue = 1f;

    private bool suppressed;
    private byte mode;
    private float primary;
    private float secondary;
    private float tertiary;

    public LengthConstraint(float primary, float secondary, float tertiary) {
      this.primary = primary;
      this.secondary = secondary;
      this.tertiary = tertiary;
      this.mode = 0;
      this.suppressed = false;
    }

    public LengthConstraint(float primary, float secondary, float tertiary, bool suppressed, byte mode) {
      this.primary = primary;
      this.secondary = secondary;
      this.tertiary = tertiary;
      this.suppressed = suppressed;
      this.mode = mode;
    }
    #endregion

    /// <summary>
    /// All three values are negative infinity with mode 0 and no suppression, so Primary, Secondary
    /// and Tertiary each return negative infinity.
    /// </summary>
    public static LengthConstraint Auto {
      get { return new LengthConstraint(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity); }
    }

    public bool IsSuppressed {
      get { return suppressed; }
      set { suppressed = value; }
    }

    /// <summary>
    /// Returns the same flag as IsSuppressed and cannot be set on its own.
    /// </summary>
    public bool IsLocked {
      get { return suppressed; }
    }

    public bool IsFill {
      get { return this.mode == LengthConstraint.Fill; }
      // Setting true moves only modes 0 to 3 up to Fill and leaves higher modes alone; setting
      // false resets to Default only when the mode is exactly Fill.
      set {
        if(value) {
          if(LengthConstraint.Fill > mode)
            mode = LengthConstraint.Fill;
        } else
          if(LengthConstraint.Fill == mode)
            mode = LengthConstraint.Default;
      }
    }

    public float Primary {
      get {
        switch(mode) {
          case LengthConstraint.Fixed:
            return suppressed ? MaxInfinity : primary;
          case LengthConstraint.MinClamped:
            // Raises the value to at least MinClampValue: primary -5 yields -1, primary 3 yields
            // 3.
            return suppressed ? MaxInfinity : (primary > LengthConstraint.MinClampValue ? primary : LengthConstraint.MinClampValue);
          case LengthConstraint.MaxClamped:
            return suppressed ? MaxInfinity : (primary > MaxClampValue ? primary : MaxClampValue);
          // Collapsed ignores suppression and reports negative infinity.
          case LengthConstraint.Collapsed:
            return MinInfinity;
          default:
            return primary;
        }
      }

      set {
        primary = value;
      }
    }

    public float Secondary {
      get {
        switch(mode) {
          case LengthConstraint.Default:
            return suppressed ? MaxInfinity : secondary;
          case LengthConstraint.Fill:
            // Fill keeps at least UnitValue, so 0.5 becomes 1; every mode other than 0 and 4
            // reports negative infinity.
            return suppressed ? MaxInfinity : (secondary > UnitValue ? secondary : UnitValue);
          default:
            return MinInfinity;
        }
      }

      set {
        secondary = value;
      }
    }

    public float Tertiary {
      get {
        switch(mode) {
          case LengthConstraint.Default:
            return suppressed ? MaxInfinity : tertiary;
          case LengthConstraint.Fill:
            return suppressed ? MaxInfinity : (tertiary > UnitValue ? tertiary : UnitValue);
          default:
            // Unlike Secondary, other modes pass the stored tertiary through unchanged.
            return tertiary;
        }
      }

      set {
        tertiary = value;
      }
    }

    /// <summary>
    /// Suppression, once set on either side, stays set; a Fill constraint merged with a Leading one
    /// ends as Leading because Leading is the higher mode.
    /// </summary>
    public void Merge( LengthConstraint value ) {
      primary = System.Math.Max(primary, value.primary);
      secondary = System.Math.Max(secondary, value.secondary);
      tertiary = System.Math.Max(tertiary, value.tertiary);
      suppressed |= value.suppressed;

      if(mode < value.mode)
        mode = value.mode;
    }

    /// <summary>
    /// Copies only the three floats; mode and suppression keep their current values.
    /// </summary>
    public void CopyValuesFrom(ref LengthConstraint value) {
      primary = value.primary;
      secondary = value.secondary;
      tertiary = value.tertiary;
    }

    public bool IsStretch {
      get { return mode == LengthConstraint.Stretch; }
      // Setting false does nothing, and a mode already higher than Stretch is kept; the three
      // setters below follow the same rule.
      set { if(value && mode < LengthConstraint.Stretch)mode = LengthConstraint.Stretch; }
    }

    public bool IsProportional {
      get { return mode == LengthConstraint.Proportional; }
      set { if(value && mode < LengthConstraint.Proportional)mode = LengthConstraint.Proportional; }
    }

    public bool IsLeading {
      get { return mode == LengthConstraint.Leading; }
      set { if(value && mode < LengthConstraint.Leading)mode = LengthConstraint.Leading; }
    }

    public bool IsTrailing {
      get { return mode == LengthConstraint.Trailing; }
      set { if(value && mode < LengthConstraint.Trailing)mode = LengthConstraint.Trailing; }
    }

    /// <summary>
    /// Suppression or a dirty context blocks every mode before the mode checks run.
    /// </summary>
    public bool ShouldApply(bool forBounds, StageStack context, bool pending) {
      if(this.IsSuppressed || context.Dirty)
        return false;

      // With forBounds set, only a Collapsed constraint that is not pending applies.
      if(forBounds)
        return !pending && this.mode == LengthConstraint.Collapsed;

      if(this.mode == LengthConstraint.Proportional || this.mode == LengthConstraint.Stretch)
        return !pending;

      // Leading applies unless it is pending and the context is flagged; Trailing below is the
      // mirror case, applying unless pending and unflagged.
      if(this.mode == LengthConstraint.Leading)
        return !pending || !context.Flagged;

      if(this.mode == LengthConstraint.Trailing)
        return !pending || context.Flagged;

      // Modes 0 to 4, and Collapsed outside forBounds, never apply.
      return false;
    }

    /// <summary>
    /// Assigns the mode directly, bypassing the only-raise rule of the Is* setters.
    /// </summary>
    public byte Flags {
      get { return mode; }
      set { mode = value; }
    }

    public float RawPrimary {
      get { return primary; }
      set { primary = value; }
    }

    public float Column {
      get { return secondary; }
      set { secondary = value; }
    }

    public float RawTertiary {
      get { return tertiary; }
      set { tertiary = value; }
    }
  }
}
