/*
 * Holds the four sides of a box in two linked forms, physical (left, right, top, bottom) and
 * logical (width, height, start, end), and keeps them in step through the current Orientation.
 * Each property setter stores its own field and then copies the same value into the matching field
 * of the other form, chosen from the orientation's EndDirection and StartDirection. Changing Mode
 * re-applies the physical sides so the logical fields follow the new orientation. Rotate and both
 * Clone overloads build new instances rather than changing this one.
 */
namespace Dalronia.Xml.FO.Borders
{
    using System.Xml;
    using Dalronia.Core;
    internal class BoxArea
    {
        /// <summary>
        /// Fields start as boxed int 0, and a side that no setter call reaches keeps that value
        /// even when the other sides were set to null.
        /// </summary>
        internal object LeftValue = 0, RightValue = 0, TopValue = 0, BottomValue = 0, WidthValue = 0, HeightValue = 0, StartValue = 0, EndValue = 0;
        internal Orientation ModeInfo;
        /// <summary>
        /// Parameters come in the order left, right, bottom, top, so Bottom is the third argument;
        /// Rotate and Clone(mode) rely on this order.
        /// </summary>
        public BoxArea(object left, object right, object bottom, object top, Orientation mode)
        {
            ModeInfo = mode;
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }
        /// <summary>
        /// Each logical setter also writes exactly one physical side, so physical sides that none
        /// of the four maps to keep their earlier values.
        /// </summary>
        public BoxArea(Orientation mode, object width, object height, object start, object end)
        {
            ModeInfo = mode;
            Width = width;
            Height = height;
            Start = start;
            End = end;
        }
        public object Left
        {
            get
            {
                return LeftValue;
            }
            set
            {
                LeftValue = value;
                // Left becomes Width when EndDirection is Right2 and Height when it is Left2; only
                // otherwise is StartDirection checked, giving Start for Right2 and End for Left2.
                // If neither matches, only LeftValue changes.
                switch (ModeInfo.EndDirection)
                {
                    case FlowDirection.Right2:
                        WidthValue = value;
                        break;
                    case FlowDirection.Left2:
                        HeightValue = value;
                        break;
                    default:
                        switch (ModeInfo.StartDirection)
                        {
                            case FlowDirection.Right2:
                                StartValue = value;
                                break;
                            case FlowDirection.Left2:
                                EndValue = value;
                                break;
                        }
                        break;
                }
            }
        }
        public object Right
        {
            get
            {
                return RightValue;
            }
            set
            {
                RightValue = value;
                // Mirror of Left: EndDirection Left2 gives Width and Right2 gives Height, then
                // StartDirection Left2 gives Start and Right2 gives End.
                switch (ModeInfo.EndDirection)
                {
                    case FlowDirection.Left2:
                        WidthValue = value;
                        break;
                    case FlowDirection.Right2:
                        HeightValue = value;
                        break;
                    default:
                        switch (ModeInfo.StartDirection)
                        {
                            case FlowDirection.Left2:
                                StartValue = value;
                                break;
                            case FlowDirection.Right2:
                                EndValue = value;
                                break;
                        }
                        break;
                }
            }
        }
        public object Top
        {
            get
            {
                return TopValue;
            }
            set
            {
                TopValue = value;
                // Top maps to Width for EndDirection Up and Height for Down, otherwise to Start
                // for StartDirection Up and End for Down.
                switch (ModeInfo.EndDirection)
                {
                    case FlowDirection.Up:
                        WidthValue = value;
                        break;
                    case FlowDirection.Down:
                        HeightValue = value;
                        break;
                    default:
                        switch (ModeInfo.StartDirection)
                        {
                            case FlowDirection.Up:
                                StartValue = value;
                                break;
                            case FlowDirection.Down:
                                EndValue = value;
                                break;
                        }
                        break;
                }
            }
        }
        public object Bottom
        {
            get
            {
                return BottomValue;
            }
            set
            {
                BottomValue = value;
                // Opposite of Top: EndDirection Down gives Width and Up gives Height, then
                // StartDirection Down gives Start and Up gives End.
                switch (ModeInfo.EndDirection)
                {
                    case FlowDirection.Down:
                        WidthValue = value;
                        break;
                    case FlowDirection.Up:
                        HeightValue = value;
                        break;
                    default:
                        switch (ModeInfo.StartDirection)
                        {
                            case FlowDirection.Down:
                                StartValue = value;
                                break;
                            case FlowDirection.Up:
                                EndValue = value;
                                break;
                        }
                        break;
                }
            }
        }

        public object Width
        {
            get
            {
                return WidthValue;
            }
            set
            {
                WidthValue = value;
                // Inverse of the side setters: Right2 writes Left, Left2 writes Right, Down writes
                // Bottom, and any other direction, including Up, writes Top.
                switch (ModeInfo.EndDirection)
                {
                    case FlowDirection.Right2:
                        LeftValue = value;
                        break;
                    case FlowDirection.Left2:
                        RightValue = value;
                        break;
                    case FlowDirection.Down:
                        BottomValue = value;
                        break;
                    default:
                        TopValue = value;
                        break;
                }
            }
        }
        public object Height
        {
            get
            {
                return HeightValue;
            }
            set
            {
                HeightValue = value;
                // Height takes the opposite sides to Width: Left2 writes Left, Right2 writes
                // Right, Up writes Bottom, and anything else, including Down, writes Top.
                switch (ModeInfo.EndDirection)
                {
                    case FlowDirection.Left2:
                        LeftValue = value;
                        break;
                    case FlowDirection.Right2:
                        RightValue = value;
                        break;
                    case FlowDirection.Up:
                        BottomValue = value;
                        break;
                    default:
                        TopValue = value;
                        break;
                }
            }
        }
        public object Start
        {
            get
            {
                return StartValue;
            }
            set
            {
                StartValue = value;
                // Uses StartDirection, matching how the side setters feed StartValue: Right2
                // writes Left, Left2 writes Right, Down writes Bottom, otherwise Top.
                switch (ModeInfo.StartDirection)
                {
                    case FlowDirection.Right2:
                        LeftValue = value;
                        break;
                    case FlowDirection.Left2:
                        RightValue = value;
                        break;
                    case FlowDirection.Down:
                        BottomValue = value;
                        break;
                    default:
                        TopValue = value;
                        break;
                }
            }
        }
        public object End
        {
            get
            {
                return EndValue;
            }
            set
            {
                EndValue = value;
                // End takes the opposite side to Start for the same StartDirection, for example
                // Left for Left2.
                switch (ModeInfo.StartDirection)
                {
                    case FlowDirection.Left2:
                        LeftValue = value;
                        break;
                    case FlowDirection.Right2:
                        RightValue = value;
                        break;
                    case FlowDirection.Up:
                        BottomValue = value;
                        break;
                    default:
                        TopValue = value;
                        break;
                }
            }
        }

        public Orientation Mode
        {
            get
            {
                return ModeInfo;
            }
            set
            {
                // The orientation is stored first, then each physical side is assigned to itself
                // so its setter recomputes the logical fields under the new mode; logical fields
                // that no side maps to keep their old values.
                ModeInfo = value;
                Left = LeftValue;
                Right = RightValue;
                Top = TopValue;
                Bottom = BottomValue;
            }
        }
        public BoxArea Rotate(int angle)
        {
            // (angle + 360) % 360 can still be negative in C#, so the loop adds 360; for example
            // -450 gives -90, then 270. Only exact multiples of 90 rotate, and any other angle
            // falls to default and returns a plain copy.
            int deg = (angle + 360) % 360;
            while (deg < 0)
                deg += 360;
            switch (deg % 360)
            {
                case 90:
                    // Because the constructor takes left, right, bottom, top, this yields
                    // Left=Top, Right=Bottom, Bottom=Left and Top=Right, keeping the same Mode.
                    return new BoxArea(Top, Bottom, Left, Right, Mode);
                case 180:
                    return new BoxArea(Right, Left, Top, Bottom, Mode);
                case 270:
                    return new BoxArea(Bottom, Top, Right, Left, Mode);
                default:
                    return Clone();
            }
        }
        /// <summary>
        /// The cast on the last null makes the call match the (Orientation, width, height, start,
        /// end) constructor, so every logical field is null.
        /// </summary>
        public BoxArea(Orientation mode)
            : this(mode, null, null, null, (object)null)
        {
        }
        public BoxArea Clone()
        {
            // Copies through the logical sides, which rebuilds the physical sides from the current
            // Mode.
            return new BoxArea(Mode, Width, Height, Start, End);
        }
        public BoxArea Clone(Orientation mode)
        {
            // Copies the physical sides under a different mode, so the logical fields are
            // recomputed for that orientation.
            return new BoxArea(Left, Right, Bottom, Top, mode);
        }
    }
}
