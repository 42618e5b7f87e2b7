// Stand-in for PDFTron PDFNet's markup annotations (pdftron.PDF.Annots.Markup, Line): views of an
// annotation that read and write its XFDF attributes (title, subject, opacity, interior-color,
// creationdate, head, tail).
using System;
using System.Globalization;

namespace pdftron.PDF.Annots
{
    public class Markup : Annot
    {
        public Markup(Annot annot)
            : base(annot)
        {
        }

        public string GetTitle()
        {
            return (string)_xml.Attribute("title") ?? "";
        }

        public void SetTitle(string title)
        {
            SetAttribute("title", title);
        }

        public string GetSubject()
        {
            return (string)_xml.Attribute("subject") ?? "";
        }

        public void SetSubject(string subject)
        {
            SetAttribute("subject", subject);
        }

        public double GetOpacity()
        {
            return GetNumber("opacity", 1);
        }

        public void SetOpacity(double opacity)
        {
            SetAttribute("opacity", opacity.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 0 colour components means no fill (transparent).
        /// </summary>
        public void SetInteriorColor(ColorPt c, int numcomp)
        {
            SetAttribute("interior-color", numcomp == 0 ? null : c.ToHex());
        }

        public Date GetCreationDates()
        {
            return new Date((string)_xml.Attribute("creationdate"));
        }
    }

    public class Line : Markup
    {
        /// <summary>
        /// XFDF writes these without the "e_" ("OpenArrow", "None", ...).
        /// </summary>
        public enum EndingStyle
        {
            e_Square,
            e_Circle,
            e_Diamond,
            e_OpenArrow,
            e_ClosedArrow,
            e_Butt,
            e_ROpenArrow,
            e_RClosedArrow,
            e_Slash,
            e_None
        }

        public Line(Annot annot)
            : base(annot)
        {
        }

        public EndingStyle GetStartStyle()
        {
            return GetEndingStyle("head");
        }

        public void SetStartStyle(EndingStyle style)
        {
            SetAttribute("head", style.ToString().Substring(2));
        }

        public EndingStyle GetEndStyle()
        {
            return GetEndingStyle("tail");
        }

        public void SetEndStyle(EndingStyle style)
        {
            SetAttribute("tail", style.ToString().Substring(2));
        }

        private EndingStyle GetEndingStyle(string name)
        {
            EndingStyle style;
            return Enum.TryParse("e_" + (string)_xml.Attribute(name), out style) ? style : EndingStyle.e_None;
        }
    }
}
