using TGTextSharp.text;

namespace DraroLio.tgpdfsign.template
{
    /// <summary>
    /// Wraps a cell background colour. A null BgColor means a cell has no explicit colour of its
    /// own.
    /// </summary>
    class TemplateBgColor
    {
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
        /// Template colour codes 1 to 12 map to fixed library colours; 0 and every unknown code
        /// give white. Always returns 0.
        /// </summary>
        public int LoadBgInt(int color)
        {
            switch (color)
            {
                case 1:
                    bgColor = BaseColor.LIGHT_GRAY;
                    break;
                case 2:
                    bgColor = BaseColor.GRAY;
                    break;
                case 3:
                    bgColor = BaseColor.DARK_GRAY;
                    break;
                case 4:
                    bgColor = BaseColor.BLACK;
                    break;
                case 5:
                    bgColor = BaseColor.RED;
                    break;
                case 6:
                    bgColor = BaseColor.PINK;
                    break;
                case 7:
                    bgColor = BaseColor.ORANGE;
                    break;
                case 8:
                    bgColor = BaseColor.YELLOW;
                    break;
                case 9:
                    bgColor = BaseColor.GREEN;
                    break;
                case 10:
                    bgColor = BaseColor.MAGENTA;
                    break;
                case 11:
                    bgColor = BaseColor.CYAN;
                    break;
                case 12:
                    bgColor = BaseColor.BLUE;
                    break;
                default:
                    bgColor = BaseColor.WHITE;
                    break;
            }
            return 0;
        }
    }
}
