/*
 * Builds gradients that are stretched to cover a given area, and compares gradients by value.
 * Apply passes the area to a private GradientBuilder, which maps the area into the brush's own
 * coordinates through the inverse of the brush transform. The builder then moves the gradient's
 * end points outward along the axis until the area is covered, and recomputes the stops over that
 * longer span according to the brush's Clamp, Repeat or Mirror spread. The result is a new
 * ColorGradient with Clamp spread. The Blend overload also fills position and factor lists, so a
 * Blend can reproduce the spread over the normalized original stops. A builder keeps its working
 * state in fields between calls, so one instance must not be used by two Apply calls at the same
 * time.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using IBoxGeometry = Dalronia.IBoxGeometry;
using BoundingBox = Dalronia.BoundingBox;

namespace Dalronia.Drawing.Colors
{
  /// <summary>
  /// Градиент
  /// </summary>
  public class ColorGradient : ColorValue
  {
    /// <summary>
    /// Способ продолжения градиента
    /// </summary>
    public enum WrapMode2
    {
      /// <summary>
      /// Сжатие градиента
      /// </summary>
      Clamp,
      /// <summary>
      /// Повторение градиента
      /// x%1
      /// </summary>
      Repeat,
      /// <summary>
      /// Повторение градиента с инвертированными проходами
      /// (1-x%1)
      /// </summary>
      Mirror
    }

    /// <summary>
    /// Метод преобразования цвета
    /// </summary>
    public delegate ColorValue ColorMapper(ColorValue color);

    /// <summary>
    /// Построитель градиента
    /// </summary>
    private readonly GradientBuilder _animation;
    /// <summary>
    /// The source brush. Equals and GetHashCode read it, and the builder extends it.
    /// </summary>
    private readonly GradientBrush _lgradient;

    #region .ctor
    /// <summary>
    /// Создание градиента
    /// </summary>
    /// <param name="lgradient">Градиентная кисть</param>
    /// <param name="alpha">Прозрачность</param>
    public ColorGradient(GradientBrush lgradient, double alpha)
      : base(alpha, lgradient, null)
    {
      this._lgradient = lgradient;
      // One builder is created per gradient and reused. Each Apply call clears and overwrites its
      // fields.
      this._animation = new GradientBuilder(_lgradient, alpha);
    }
    #endregion .ctor

    #region public static ColorMapper DefaultMapper {get; }
    /// <summary>
    /// Преобразование цвета для PDF
    /// </summary>
    public static ColorMapper DefaultMapper
    {
      get
      {
        // A new delegate instance is created on every read. It wraps NormalNet, so RGB, gray and
        // CMYK colors pass through unchanged and any other color is converted.
        return new ColorMapper(NormalNet);
      }
    }
    #endregion public static ColorMapper DefaultMapper {get; }

    #region public bool Equals(ColorValue other)
    /// <summary>
    /// Compare to ColorValue
    /// </summary>
    /// <param name="other">with this ColorValue</param>
    /// <returns>true or false</returns>
    public bool Equals(ColorValue other)
    {
      // Only another ColorGradient can be equal. Any other ColorValue, and null, give false.
      if (!(other is ColorGradient)) {
        return false;
      }
      ColorGradient color = (ColorGradient) other;

      // Точки градиента.
      if (_lgradient.StartPoint.X != color._lgradient.StartPoint.X || _lgradient.StartPoint.Y != color._lgradient.StartPoint.Y) {
        return false;
      }

      // End points must agree on being radial, and radii are compared only when both are radial.
      // The start point is compared by X and Y alone.
      if (_lgradient.EndPoint.IsRadial) {
        if (color._lgradient.EndPoint.IsRadial) {
          if (_lgradient.EndPoint.R != color._lgradient.EndPoint.R) {
            return false;
          }
        } else {
          return false;
        }
      } else {
        if (color._lgradient.EndPoint.IsRadial) {
          return false;
        }
      }

      if (_lgradient.EndPoint.X != color._lgradient.EndPoint.X || _lgradient.EndPoint.Y != color._lgradient.EndPoint.Y) {
        return false;
      }

      // Остальные свойства градиента.
      if (_lgradient.Stops.Count != color._lgradient.Stops.Count) {
        return false;
      }

      // Stop counts are checked before the loop because the loop indexes both lists with the same
      // i.
      if (!_lgradient.Transform.Equals(color._lgradient.Transform)) {
        return false;
      }

      // Stops are compared pairwise by position, so the same stops in a different order count as
      // unequal.
      for (int i = 0; i < _lgradient.Stops.Count; i++) {
        ColorStop first = _lgradient.Stops[i];
        ColorStop sec = color._lgradient.Stops[i];

        if (first.Offset != sec.Offset) {
          return false;
        }

        // A null color matches only another null. Non-null colors must be equal and also have the
        // same Alpha, since Equals alone is not relied on for alpha.
        if ((first.StartColor == null) != (sec.StartColor == null)) {
          return false;
        }
        if (first.StartColor != null && sec.StartColor != null) {
          if (!first.StartColor.Equals(sec.StartColor) || first.StartColor.Alpha != sec.StartColor.Alpha) {
            return false;
          }
        }

        if ((first.EndColor == null) != (sec.EndColor == null)) {
          return false;
        }
        if (first.EndColor != null && sec.EndColor != null) {
          if (!first.EndColor.Equals(sec.EndColor) || first.EndColor.Alpha != sec.EndColor.Alpha) {
            return false;
          }
        }
      }

      return true;
    }

    #endregion //public bool Equals()

    #region public override bool Equals(object obj)
    /// <summary>
    /// Compare to Object
    /// </summary>
    /// <param name="obj">with this Object</param>
    /// <returns>true or false</returns>
    public override bool Equals(object obj)
    {
      // Accepts only ColorGradient instances and forwards to the ColorValue overload above.
      return obj != null && ((object) (obj as ColorGradient) != null) && this.Equals((obj as ColorGradient) as ColorValue);
    }
    #endregion public override bool Equals(object obj)

    #region public override int GetHashCode()
    /// <summary>
    /// Hash code of the gradient
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
      // Only the end-point coordinates feed the hash. Gradients that differ only in stops or
      // transform share a hash but compare unequal in Equals.
      return _lgradient.StartPoint.GetHashCode() ^ _lgradient.EndPoint.GetHashCode();
    }
    #endregion //public override int GetHashCode()

    #region public ColorGradient Apply(IBoxGeometry area, ColorMapper color)
    /// <summary>
    /// Получить градиент, покрывающий заданную область
    /// </summary>
    /// <param name="area">Область</param>
    /// <param name="color">Преобразование цвета</param>
    /// <returns>Градиент</returns>
    public ColorGradient Apply(IBoxGeometry area, ColorGradient.ColorMapper color)
    {
      // The area is given in outer coordinates. The builder inverts the brush transform itself,
      // and the returned gradient keeps that transform.
      return _animation.Apply(area, color);
    }

    /// <summary>
    /// Получить градиент, покрывающий заданную область
    /// </summary>
    /// <param name="area">Область</param>
    /// <param name="color">Преобразование цвета</param>
    /// <param name="blend">Дополнительная информация для создания Blend</param>
    /// <returns>Градиент</returns>
    public ColorGradient Apply(BoundingBox area, ColorGradient.ColorMapper color, out Blend blend)
    {
      return _animation.Apply(area, color, out blend);
    }
    #endregion //public ColorGradient Apply(IBoxGeometry area, ColorMapper color)

    #region private static ColorValue NormalNet(ColorValue drawingColor)
    /// <summary>
    /// Преобразование drawingColor для PDF
    /// </summary>
    /// <param name="drawingColor">Исходный цвет</param>
    /// <returns>Сконвертированный цвет</returns>
    private static ColorValue NormalNet(ColorValue drawingColor)
    {
      // A null color, or one already in RGB, DeviceGray or DeviceCmyk space, is returned as is.
      // The global:: qualifier is needed because the nested ColorMapper delegate hides the
      // converter class of the same name.
      if (drawingColor == null || (drawingColor.ColorSpace is RgbColorSpace || drawingColor.ColorSpace is DeviceGray || drawingColor.ColorSpace is DeviceCmykColorSpace)) {
        return drawingColor;
      }
      return new global::Dalronia.Drawing.Colors.ColorMapper().Convert(drawingColor);
    }
    #endregion //private static ColorValue NormalNet(ColorValue drawingColor)

    #region Geometry helpers
    /// <summary>
    /// Точка на прямой между двумя точками градиента
    /// </summary>
    private static GradientPoint Combine(GradientPoint first, GradientPoint second, double t)
    {
      // This is linear interpolation when t is between 0 and 1 and extrapolation otherwise. The
      // builder passes step counts greater than 1 to extend past the second point.
      double x = first.X + t * (second.X - first.X);
      double y = first.Y + t * (second.Y - first.Y);
      // A non-radial point counts as radius 0. With first R=10, non-radial second and t=2, the
      // radius is (1-2)*10 = -10, and FixNegativeRadius later pulls such a point back to radius 0.
      if (first.IsRadial) {
        if (second.IsRadial) {
          return new GradientPoint(x, y, first.R + t * (second.R - first.R));
        }
        return new GradientPoint(x, y, (1d - t) * first.R);
      }
      if (second.IsRadial) {
        return new GradientPoint(x, y, t * second.R);
      }
      return new GradientPoint(x, y);
    }

    /// <summary>
    /// Лежит ли точка внутри окружности
    /// </summary>
    private static bool Contains(GradientPoint circle, double x, double y)
    {
      double dx = x - circle.X;
      double dy = y - circle.Y;
      // Squared distances are compared, so no square root is needed. Points exactly on the circle
      // count as inside.
      return dx * dx + dy * dy <= circle.R * circle.R;
    }

    /// <summary>
    /// Лежит ли точка за концом градиента
    /// </summary>
    private static bool IsBehind(GradientPoint start, GradientPoint end, double x, double y)
    {
      // This is the dot product of (point - end) and (start - end). With start (0,0), end (10,0)
      // and point (12,0), it is 2*(-10) = -20 < 0, so the point lies past end.
      return (x - end.X) * (start.X - end.X) + (y - end.Y) * (start.Y - end.Y) < 0d;
    }

    /// <summary>
    /// Покрывает ли градиент до конечной точки всю область
    /// </summary>
    private static bool Covers(GradientPoint start, GradientPoint end, IBoxGeometry area, BoundingBox bounds)
    {
      // A non-radial start acts as a circle of radius 0.
      double startRadius = 0d;
      if (start.IsRadial) {
        startRadius = start.R;
      }

      // Linear case: covered once none of the four corner points lies past end, so every corner
      // lies on the start side of the line through end perpendicular to the axis.
      if (!end.IsRadial) {
        return !IsBehind(start, end, area.InnerLeft, area.InnerTop) && !IsBehind(start, end, area.InnerRight, area.InnerBottom)
          && !IsBehind(start, end, area.OuterLeft, area.OuterTop) && !IsBehind(start, end, area.OuterRight, area.OuterBottom);
      }

      // If the circle does not grow from start to end, extending only shrinks it. Coverage is then
      // accepted once the radius reaches zero or below.
      if (end.R <= startRadius) {
        return end.R <= 0d;
      }

      // All four corner points inside the end circle means the whole area is inside it.
      if (Contains(end, area.InnerLeft, area.InnerTop) && Contains(end, area.InnerRight, area.InnerBottom)
        && Contains(end, area.OuterLeft, area.OuterTop) && Contains(end, area.OuterRight, area.OuterBottom)) {
        return true;
      }
      // These four tests accept the case where the end circle lies wholly beyond one edge of the
      // bounding box and the start circle lies wholly on the box's side of that edge, so the
      // circles between them sweep across the box.
      if (end.X + end.R <= bounds.Left && start.X - startRadius >= bounds.Left) {
        return true;
      }
      if (end.X - end.R >= bounds.Right && start.X + startRadius <= bounds.Right) {
        return true;
      }
      if (end.Y + end.R <= bounds.Bottom && start.Y - startRadius >= bounds.Bottom) {
        return true;
      }
      return end.Y - end.R >= bounds.Top && start.Y + startRadius <= bounds.Top;
    }

    /// <summary>
    /// Корректировка точки с отрицательным радиусом
    /// </summary>
    private static void FixNegativeRadius(GradientPoint start, GradientPoint end, ref GradientPoint point, ref double steps)
    {
      // Only radial points with a negative radius are changed. Every other point is left as it is.
      if (!point.IsRadial || point.R >= 0d) {
        return;
      }
      GradientPoint previous = Combine(start, end, steps - 1d);
      // previous.R/(previous.R - point.R) is the fraction of the last step at which the radius
      // reaches zero. With previous.R=4 and point.R=-2 this is 4/6, so steps 5 becomes 4.667 and
      // the recomputed point has radius 0.
      steps = steps - (1d - previous.R / (previous.R - point.R));
      point = Combine(start, end, steps);
    }

    /// <summary>
    /// Смешивание двух цветов
    /// </summary>
    /// <param name="first">Первый цвет</param>
    /// <param name="second">Второй цвет</param>
    /// <param name="weight">Доля первого цвета</param>
    private static ColorValue Mix(ColorValue first, ColorValue second, double weight)
    {
      ColorValue a = first;
      ColorValue b = second;
      // Colors in different color-space instances (compared by reference) are both converted
      // before mixing, so their components line up.
      if (!object.ReferenceEquals(first.ColorSpace, second.ColorSpace)) {
        global::Dalronia.Drawing.Colors.ColorMapper converter = new global::Dalronia.Drawing.Colors.ColorMapper();
        a = converter.Convert(first);
        b = converter.Convert(second);
      }
      // Weight is the share of the first color. For example, weight 0.75 gives 75% of a and 25% of
      // b for alpha and for each component. The component count is taken from a.
      double alpha = a.Alpha * weight + b.Alpha * (1d - weight);
      double[] components = new double[a.Components.Length];
      for (int i = 0; i < components.Length; i++) {
        components[i] = a.Components[i] * weight + b.Components[i] * (1d - weight);
      }
      return new ColorValue(alpha, a.ColorSpace, components);
    }
    #endregion Geometry helpers

    /// <summary>
    /// Построитель градиента, растянутого на заданную область
    /// </summary>
    private class GradientBuilder
    {
      /// <summary>
      /// Alpha given to every gradient this builder creates.
      /// </summary>
      private readonly double _alpha;
      private readonly GradientBrush _brush;
      /// <summary>
      /// Bounding box of the inverse-transformed area. It is used by the radial edge tests in
      /// Covers.
      /// </summary>
      private BoundingBox _bounds;
      /// <summary>
      /// Extended end points of the output gradient, written by ExtendEnds.
      /// </summary>
      private GradientPoint _start;
      private GradientPoint _end;
      /// <summary>
      /// Number of axis spans from the extended point back to the original point, counting the
      /// original span. Value 1 means no extension, and it may be fractional after
      /// FixNegativeRadius.
      /// </summary>
      private double _startSteps;
      private double _endSteps;
      /// <summary>
      /// Smallest and largest stop offset and their difference. BuildBlend overwrites them with 0,
      /// 1 and 1 after normalizing the stops.
      /// </summary>
      private double _maxOffset;
      private double _minOffset;
      private double _offsetRange;
      private IBoxGeometry _area;
      private ColorGradient.ColorMapper _mapper;
      /// <summary>
      /// Parallel lists for the Blend: each Add to _positions is matched by an Add to _factors.
      /// </summary>
      private readonly List<float> _factors = new List<float>();
      private readonly List<float> _positions = new List<float>();
      /// <summary>
      /// Stops of the gradient being built. The list is cleared at the start of each Apply.
      /// </summary>
      private readonly List<ColorStop> _stops = new List<ColorStop>();

      public GradientBuilder(GradientBrush brush, double alpha)
      {
        this._brush = brush;
        this._alpha = alpha;
      }

      public ColorGradient Apply(IBoxGeometry area, ColorGradient.ColorMapper mapper)
      {
        _stops.Clear();
        _mapper = mapper;
        // Brush geometry is stated in untransformed coordinates, so the area is mapped back
        // through the inverse transform before any coverage test.
        _area = _brush.Transform.Invert().Transform(area);
        _bounds = _area.BBox;
        ComputeOffsetRange();
        // A positive range means the stops span an interval. A single stop, or stops all at one
        // offset, give range 0 and take the degenerate path.
        if (0d < _offsetRange) {
          BuildStops();
        } else {
          BuildDegenerateStops();
        }
        return CreateGradient();
      }

      public ColorGradient Apply(BoundingBox bounds, ColorGradient.ColorMapper mapper, out Blend blend)
      {
        _stops.Clear();
        _factors.Clear();
        _positions.Clear();
        _mapper = mapper;
        // Unlike the other overload, this one also clears the blend lists, because only this path
        // fills them.
        _area = _brush.Transform.Invert().Transform((IBoxGeometry) bounds);
        _bounds = _area.BBox;
        ComputeOffsetRange();
        if (0d < _offsetRange) {
          BuildBlend();
        } else {
          BuildDegenerateBlend();
        }
        // The blend is sized to the factor count, which equals the position count because both
        // lists grow in pairs.
        blend = new Blend(_factors.Count);
        _positions.CopyTo(blend.Positions);
        _factors.CopyTo(blend.Factors);
        return CreateGradient();
      }

      private ColorGradient CreateGradient()
      {
        // The output always uses Clamp spread. Any Repeat or Mirror behaviour has already been
        // baked into the stops or the blend over the extended span.
        GradientBrush brush = new GradientBrush(_start, _end, WrapMode2.Clamp, _stops, _brush.Transform);
        return new ColorGradient(brush, _alpha);
      }

      private void ComputeOffsetRange()
      {
        _minOffset = double.PositiveInfinity;
        _maxOffset = double.NegativeInfinity;
        foreach (ColorStop stop in _brush.Stops) {
          _minOffset = Math.Min(_minOffset, stop.Offset);
          _maxOffset = Math.Max(_maxOffset, stop.Offset);
        }
        // With no stops the range stays negative infinity, which fails the 0 < range test in
        // Apply.
        _offsetRange = _maxOffset - _minOffset;
      }

      private GradientPoint ExtendPoint(GradientPoint from, GradientPoint towards, out double steps)
      {
        steps = 1d;
        GradientPoint point = from;
        // Steps are added one axis span at a time, away from towards, until Covers accepts the
        // point. The cap of 1000 steps stops the loop for areas that are never covered.
        while (!Covers(towards, point, _area, _bounds) && steps < 1000d) {
          steps = steps + 1d;
          point = Combine(towards, from, steps);
        }
        // Argument order matches the loop's Combine(towards, from, ...), so the zero-radius
        // correction interpolates along the same line.
        FixNegativeRadius(towards, from, ref point, ref steps);
        return point;
      }

      private void ExtendEnds(double from, double to)
      {
        // The unextended end points are taken at the given offsets along the brush axis, so the
        // extension is measured in spans of the stops' own extent.
        GradientPoint first = Combine(_brush.StartPoint, _brush.EndPoint, from);
        GradientPoint last = Combine(_brush.StartPoint, _brush.EndPoint, to);
        _start = ExtendPoint(first, last, out _startSteps);
        _end = ExtendPoint(last, first, out _endSteps);
      }

      private ColorValue MapOr(ColorValue preferred, ColorValue fallback)
      {
        // A null preferred color falls back to the other color, so each side of a stop gets a
        // color when at least one is set.
        return preferred == null ? _mapper(fallback) : _mapper(preferred);
      }

      private void AddLeadingStop()
      {
        ColorStop first = _brush.Stops[0];
        // Leading pad stop at 0: it has no start color, and its end color is the first stop's
        // start color, or its end color if that is null. It fills the extension before the first
        // stop.
        _stops.Add(new ColorStop(0d, null, first.StartColor != null ? _mapper(first.StartColor) : _mapper(first.EndColor)));
      }

      private void AddTrailingStop()
      {
        ColorStop last = _brush.Stops[_brush.Stops.Count - 1];
        // Trailing pad stop at 1, the mirror of the leading stop, filled from the last stop's end
        // color, or its start color if that is null.
        _stops.Add(new ColorStop(1d, last.EndColor != null ? _mapper(last.EndColor) : _mapper(last.StartColor), null));
      }

      #region Stops
      private void BuildDegenerateStops()
      {
        ExtendEnds(0d, 1d);
        // The extended span is startSteps + endSteps - 1 spans. For example, startSteps 2 and
        // endSteps 3 give 1 added span before, the original span, and 2 added spans after, 4 in
        // all.
        double total = _startSteps + _endSteps - 1d;
        AddLeadingStop();
        foreach (ColorStop stop in _brush.Stops) {
          // The stop is shifted by the added spans before it and scaled to the whole span. With
          // startSteps=endSteps=2, total is 3 and offset 0.5 maps to (0.5+1)/3 = 0.5.
          double offset = (stop.Offset + (_startSteps - 1d)) / total;
          _stops.Add(new ColorStop(offset, MapOr(stop.StartColor, stop.EndColor), MapOr(stop.EndColor, stop.StartColor)));
        }
        AddTrailingStop();
      }

      private void BuildStops()
      {
        ExtendEnds(_minOffset, _maxOffset);
        // Total length in offset units. For example, min 0.2, max 0.6, startSteps 3 and endSteps 2
        // give (3+2-1)*0.4 = 1.6.
        double total = (_startSteps + _endSteps - 1d) * _offsetRange;
        switch (_brush.Spread) {
          case WrapMode2.Clamp:
            BuildClampStops(total);
            break;
          case WrapMode2.Repeat:
            BuildRepeatStops(total);
            break;
          case WrapMode2.Mirror:
            BuildMirrorStops(total);
            break;
        }
      }

      private void BuildClampStops(double total)
      {
        AddLeadingStop();
        foreach (ColorStop stop in _brush.Stops) {
          // Continuing the example: the stop at 0.2 maps to (0+0.8)/1.6 = 0.5 and the stop at 0.6
          // maps to (0.4+0.8)/1.6 = 0.75, leaving the last quarter for the trailing pad stop.
          double offset = (stop.Offset - _minOffset + (_startSteps - 1d) * _offsetRange) / total;
          _stops.Add(new ColorStop(offset, MapOr(stop.StartColor, stop.EndColor), MapOr(stop.EndColor, stop.StartColor)));
        }
        AddTrailingStop();
      }

      private void BuildRepeatStops(double total)
      {
        ColorStop previous = null;
        ColorStop current = null;
        double previousOffset = 0d;
        // Period 0 is the original stop range. The first period floor(1-startSteps) puts
        // (period+startSteps-1) in (-1, 0], so the loop starts at or before offset 0.
        for (int period = (int) Math.Floor(1d - _startSteps); period <= _endSteps; period++) {
          for (int i = 0; i < _brush.Stops.Count; i++) {
            ColorStop stop = _brush.Stops[i];
            // This is the Clamp formula shifted by one offset range per period. Offsets below 0
            // are skipped, but they still become previous so a boundary stop can be interpolated.
            double offset = ((period + _startSteps - 1d) * _offsetRange + stop.Offset - _minOffset) / total;
            if (0d <= offset) {
              if (offset <= 1d) {
                // The first in-range stop lies past 0, so a stop at 0 is interpolated. With
                // previousOffset -0.1 and offset 0.3 the weight is 0.3/0.4 = 0.75 of the previous
                // color.
                if (_stops.Count == 0 && 0d < offset) {
                  current = new ColorStop(0d, null, Mix(_mapper(previous.EndColor), _mapper(stop.StartColor), offset / (offset - previousOffset)));
                  _stops.Add(current);
                }
                // The last stop of one period and the first stop of the next can land on the same
                // offset. They are merged into one stop whose end color comes from the new period,
                // which gives a hard edge.
                if (current != null && current.Offset == offset) {
                  current.EndColor = _mapper(stop.EndColor);
                } else {
                  current = new ColorStop(offset, _mapper(stop.StartColor), _mapper(stop.EndColor));
                  _stops.Add(current);
                }
              } else if (previousOffset < 1d) {
                // At the first offset past 1, a closing stop at 1 is interpolated. With
                // previousOffset 0.9 and offset 1.3 the previous color gets weight 0.3/0.4 = 0.75.
                // If a stop fell exactly on 1, previousOffset is 1 and no closing stop is added.
                current = new ColorStop(1d, Mix(_mapper(previous.EndColor), _mapper(stop.StartColor), (offset - 1d) / (offset - previousOffset)), null);
                _stops.Add(current);
                break;
              }
            }
            previous = stop;
            previousOffset = offset;
          }
        }
      }

      private void BuildMirrorStops(double total)
      {
        ColorStop previous = null;
        ColorStop current = null;
        double previousOffset = 0d;
        // The period is incremented in the while test before the body, so the first body runs with
        // period floor(1-startSteps), the same start as the Repeat loop.
        int period = (int) Math.Floor(1d - _startSteps) - 1;
        while (period++ <= _endSteps) {
          // In C#, -1 % 2 is -1, which is still not 0, so negative odd periods also take the
          // reversed branch.
          if (period % 2 == 0) {
            for (int i = 0; i < _brush.Stops.Count; i++) {
              ColorStop stop = _brush.Stops[i];
              double offset = ((period + _startSteps - 1d) * _offsetRange + stop.Offset - _minOffset) / total;
              if (0d <= offset) {
                if (offset <= 1d) {
                  if (_stops.Count == 0 && offset != 0d) {
                    current = new ColorStop(0d, null, Mix(_mapper(previous.EndColor), _mapper(stop.StartColor), offset / (offset - previousOffset)));
                    _stops.Add(current);
                  }
                  if (current != null && current.Offset == offset) {
                    current.EndColor = _mapper(stop.EndColor);
                  } else {
                    current = new ColorStop(offset, _mapper(stop.StartColor), _mapper(stop.EndColor));
                    _stops.Add(current);
                  }
                } else if (previousOffset < 1d) {
                  current = new ColorStop(1d, Mix(_mapper(previous.EndColor), _mapper(stop.StartColor), (offset - 1d) / (offset - previousOffset)), null);
                  _stops.Add(current);
                  break;
                }
              }
              previous = stop;
              previousOffset = offset;
            }
          } else {
            for (int i = _brush.Stops.Count - 1; -1 < i; i--) {
              ColorStop stop = _brush.Stops[i];
              // Reversed periods measure from the maximum, so the stop at max lands at the period
              // start and the stop at min lands at its end.
              double offset = ((period + _startSteps - 1d) * _offsetRange + _maxOffset - stop.Offset) / total;
              if (0d <= offset) {
                if (offset <= 1d) {
                  if (_stops.Count == 0 && offset > 0d) {
                    current = new ColorStop(0d, null, Mix(_mapper(previous.StartColor), _mapper(stop.EndColor), offset / (offset - previousOffset)));
                    _stops.Add(current);
                  }
                  if (current != null && current.Offset == offset) {
                    current.EndColor = _mapper(stop.StartColor);
                  } else {
                    // Walking stops backwards swaps each stop's sides, so its end color becomes
                    // the left color and its start color the right.
                    current = new ColorStop(offset, _mapper(stop.EndColor), _mapper(stop.StartColor));
                    _stops.Add(current);
                  }
                } else if (previousOffset < 1d) {
                  current = new ColorStop(1d, Mix(_mapper(previous.StartColor), _mapper(stop.EndColor), (offset - 1d) / (offset - previousOffset)), null);
                  _stops.Add(current);
                  break;
                }
              }
              previous = stop;
              previousOffset = offset;
            }
          }
        }
      }
      #endregion Stops

      #region Blend
      private void BuildDegenerateBlend()
      {
        ExtendEnds(0d, 1d);
        double total = _startSteps + _endSteps - 1d;
        AddLeadingStop();
        // The stops sit at one offset, so the blend is a step at that offset's position. For
        // example, min 0.5 and startSteps=endSteps=2 give total 3 and edge 1.5/3 = 0.5.
        float edge = (float) ((_minOffset + (_startSteps - 1d)) / total);
        _positions.Add(0f);
        _factors.Add(0f);
        _positions.Add(edge);
        _factors.Add(0f);
        // The tiny width keeps the jump from factor 0 to 1 between two distinct positions while
        // making it nearly a hard edge.
        _positions.Add(edge + 0.0005f);
        _factors.Add(1f);
        AddTrailingStop();
        _positions.Add(1f);
        _factors.Add(1f);
      }

      private void BuildBlend()
      {
        ExtendEnds(_minOffset, _maxOffset);
        foreach (ColorStop stop in _brush.Stops) {
          // Stops are normalized to 0..1 by the old range, so the blend factors below can be these
          // offsets directly.
          _stops.Add(new ColorStop((stop.Offset - _minOffset) / _offsetRange, _mapper(stop.StartColor), _mapper(stop.EndColor)));
        }
        // After normalizing, the shared formulas are reused with range 1, so total becomes the
        // number of spans.
        _minOffset = 0d;
        _maxOffset = 1d;
        _offsetRange = 1d;

        double total = (_startSteps + _endSteps - 1d) * _offsetRange;
        switch (_brush.Spread) {
          case WrapMode2.Clamp:
            BuildClampBlend(total);
            break;
          case WrapMode2.Repeat:
            BuildRepeatBlend(total);
            break;
          case WrapMode2.Mirror:
            BuildMirrorBlend(total);
            break;
        }
      }

      private void BuildClampBlend(double total)
      {
        _positions.Add(0f);
        _factors.Add(0f);
        foreach (ColorStop stop in _stops) {
          _positions.Add((float) ((stop.Offset - _minOffset + (_startSteps - 1d) * _offsetRange) / total));
          // The factor is the normalized stop offset, so the blend maps each position back onto
          // the original color ramp. The 0 and 1 entries around the loop keep the edge colors in
          // the padding.
          _factors.Add((float) stop.Offset);
        }
        _positions.Add(1f);
        _factors.Add(1f);
      }

      private void BuildRepeatBlend(double total)
      {
        ColorStop previous = null;
        double previousOffset = 0d;
        int period = (int) Math.Floor(1d - _startSteps) - 1;
        while (period++ <= _endSteps) {
          for (int i = 0; i < _stops.Count; i++) {
            ColorStop stop = _stops[i];
            double offset = ((period + _startSteps - 1d) * _offsetRange + stop.Offset - _minOffset) / total;
            if (0d <= offset) {
              if (offset <= 1d) {
                if (_factors.Count == 0 && offset > 0d) {
                  _positions.Add(0f);
                  // Linear interpolation of the factor at position 0 between (previousOffset,
                  // previous.Offset) and (offset, stop.Offset), written as (f0*p1 - f1*p0)/(p1 -
                  // p0).
                  _factors.Add((float) ((previous.Offset * offset - stop.Offset * previousOffset) / (offset - previousOffset)));
                }
                _positions.Add((float) offset);
                _factors.Add((float) stop.Offset);
              } else if (previousOffset < 1d) {
                _positions.Add(1f);
                // The same linear interpolation, taken at position 1 between the last in-range
                // point and the first point past it.
                _factors.Add((float) ((previous.Offset * (offset - 1d) + stop.Offset * (1d - previousOffset)) / (offset - previousOffset)));
                break;
              }
            }
            previous = stop;
            previousOffset = offset;
          }
        }
      }

      private void BuildMirrorBlend(double total)
      {
        ColorStop previous = null;
        double previousOffset = 0d;
        // Unlike BuildRepeatBlend, this uses a plain for loop, starting at the same first period
        // and stopping at endSteps.
        for (int period = (int) Math.Floor(1d - _startSteps); period <= _endSteps; period++) {
          if (period % 2 == 0) {
            for (int i = 0; i < _stops.Count; i++) {
              ColorStop stop = _stops[i];
              double offset = ((period + _startSteps - 1d) * _offsetRange + stop.Offset - _minOffset) / total;
              if (0d <= offset) {
                if (offset <= 1d) {
                  if (_factors.Count == 0 && offset > 0d) {
                    double weight = offset / (offset - previousOffset);
                    _positions.Add(0f);
                    // Weight is the share of previous. With previousOffset -0.1 and offset 0.3,
                    // the factor at 0 is 0.75*previous + 0.25*current.
                    _factors.Add((float) (previous.Offset * weight + stop.Offset * (1d - weight)));
                  }
                  _positions.Add((float) offset);
                  _factors.Add((float) stop.Offset);
                } else if (previousOffset < 1d) {
                  _positions.Add(1f);
                  _factors.Add((float) (previous.Offset * (offset - 1d) / (offset - previousOffset) + stop.Offset * (1d - (offset - 1d) / (offset - previousOffset))));
                  break;
                }
              }
              previous = stop;
              previousOffset = offset;
            }
          } else {
            for (int i = _stops.Count - 1; -1 < i; i--) {
              ColorStop stop = _stops[i];
              // In reversed periods the factor is still stop.Offset while positions run from max
              // down, so the factor falls from 1 to 0 across the period and mirrors the ramp.
              double offset = ((period + _startSteps - 1d) * _offsetRange + _maxOffset - stop.Offset) / total;
              if (0d <= offset) {
                if (offset <= 1d) {
                  if (_factors.Count == 0 && 0d < offset) {
                    double weight = offset / (offset - previousOffset);
                    _positions.Add(0f);
                    _factors.Add((float) (previous.Offset * weight + stop.Offset * (1d - weight)));
                  }
                  _positions.Add((float) offset);
                  _factors.Add((float) stop.Offset);
                } else if (previousOffset < 1d) {
                  _positions.Add(1f);
                  _factors.Add((float) (previous.Offset * (offset - 1d) / (offset - previousOffset) + stop.Offset * (1d - (offset - 1d) / (offset - previousOffset))));
                  break;
                }
              }
              previous = stop;
              previousOffset = offset;
            }
          }
        }
      }
      #endregion Blend
    }
  }
}
