using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DraroLio.tgpdfsign.template
{
    /// <summary>
    /// Font size and style from a template, defaulting to 10 pt with style 0.
    /// </summary>
    class TemplateFont
    {
        private float size;

        private int style;

        public float Size
        {
            get { return size; }

            set { size = value; }
        }

        public int Style
        {
            get { return style; }

            set { style = value; }
        }

        public TemplateFont()
        {
            size = 10.0f;
        }

        /// <summary>
        /// Uses the second face in the SimSun collection with Identity-H encoding so CJK text
        /// renders, and embeds the font. Throws if the font file cannot be loaded.
        /// </summary>
        public Font GetFont()
        {
            BaseFont bf = BaseFont.CreateFont("C:/Windows/Fonts/simsun.ttc,1", BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            return new Font(bf, size, style);
        }
    }
}
