/*
 * Holds an optional background color for a table, row or cell. LoadBgInt turns a numeric template
 * code into an iText color.
 */
using iTextSharp.text;

namespace DraroLio.tgpdfsign.template
{
    class TemplateBgColor
    {
        /// <summary>
        /// Null after the parameterless constructor. TemplateTD and TemplateTR create it this way
        /// only just before calling LoadBgInt, which always sets a color.
        /// </summary>
        private BaseColor bgColor;

        public BaseColor BgColor
        {
            get { return bgColor; }
        }

        public TemplateBgColor()
        {
            bgColor = null;
        }

        public TemplateBgColor(BaseColor color)
        {
            bgColor = color;
        }

        /// <summary>
        /// Codes 1–12 choose a named color, and 0 or any other value gives white. For example, 5
        /// gives Red and 13 gives White. Always returns 0.
        /// </summary>
        public int LoadBgInt(int color)
        {
            switch (color)
            {
                case 1:
                    bgColor = BaseColor.LightGray;
                    break;
                case 2:
                    bgColor = BaseColor.Gray;
                    break;
                case 3:
                    bgColor = BaseColor.DarkGray;
                    break;
                case 4:
                    bgColor = BaseColor.Black;
                    break;
                case 5:
                    bgColor = BaseColor.Red;
                    break;
                case 6:
                    bgColor = BaseColor.Pink;
                    break;
                case 7:
                    bgColor = BaseColor.Orange;
                    break;
                case 8:
                    bgColor = BaseColor.Yellow;
                    break;
                case 9:
                    bgColor = BaseColor.Green;
                    break;
                case 10:
                    bgColor = BaseColor.Magenta;
                    break;
                case 11:
                    bgColor = BaseColor.Cyan;
                    break;
                case 12:
                    bgColor = BaseColor.Blue;
                    break;
                default:
                    bgColor = BaseColor.White;
                    break;
            }
            return 0;
        }
    }
}
