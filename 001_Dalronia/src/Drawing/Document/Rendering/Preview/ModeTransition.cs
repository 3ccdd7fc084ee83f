/*
 * Keeps the current tool mode and folds another mode into it. Split turns a raw value into a tool
 * number and an annotate flag. Combine adds the parts, with the tool number modulo 4 and the flag
 * as a toggle, and Join maps them back. Combine stores its result, so successive calls build on
 * it.
 */
namespace Dalronia.Drawing.Document.Rendering.Preview
{
    using System;
    using System.Windows.Forms;

    internal class ModeTransition
    {
        private ToolMode mode;

        #region ModeTransition(ToolMode mode)
        public ModeTransition(ToolMode mode)
        {
            this.mode = mode;
        }
        #endregion

        #region Mode
        public ToolMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }
        #endregion

        #region Combine
        public ToolMode Combine(ToolMode other)
        {
            int[] current = Split(mode);
            int[] added = Split(other);

            // Example: current 3 with added 0x22 (tool 0, flag set) turns the added tool into 2; 3
            // + 2 = 5 wraps to 1, the flag becomes 1, and Join gives Select with Annotate.
            if (current[0] % 2 != 0 && added[1] == 1)
            {
                if (added[0] == 2)
                {
                    added[0] = 0;
                }
                else if (added[0] == 0)
                {
                    added[0] = 2;
                }
            }

            int[] result = new Int32[2];

            result[1] = current[1] + added[1];
            // Flags add like exclusive or: 1 + 1 turns the flag off.
            if (result[1] > 1)
            {
                result[1] = 0;
            }

            result[0] = current[0] + added[0];
            if (result[0] > 3)
            {
                result[0] -= 4;
            }

            return mode = Join(result);
        }
        #endregion

        #region Split
        private int[] Split(ToolMode value)
        {
            int[] parts = new Int32[2];

            int code = (int)value;

            // 0x20 to 0x23 become 10, 11, 8 and 9, which come out flagged with tools 2, 3, 0 and
            // 1.
            if (code == 0x20)
            {
                code = 10;
            }
            if (code == 0x21)
            {
                code = 11;
            }
            if (code == 0x22)
            {
                code = 8;
            }
            if (code == 0x23)
            {
                code = 9;
            }

            if (code >= 8)
            {
                parts[1] = 1;
                code -= 8;
            }

            parts[0] = code;
            return parts;
        }
        #endregion

        #region Join
        private ToolMode Join(int[] parts)
        {
            ToolMode result = ToolMode.Normal;
            // Any tool number outside 1 to 3 maps to Normal.
            switch (parts[0])
            {
                case 1:
                    result = ToolMode.Select;
                    break;
                case 2:
                    result = ToolMode.Zoom;
                    break;
                case 3:
                    result = ToolMode.Hand;
                    break;
            }

            if (parts[1] != 0)
            {
                result |= ToolMode.Annotate;
            }
            return result;
        }
        #endregion
    }
}
