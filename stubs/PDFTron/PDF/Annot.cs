// Stand-in for PDFTron PDFNet's annotation and its values (pdftron.PDF.Annot, ColorPt, Date): an
// annotation is kept as its XFDF element (ISO 19444-1), which its getters read and its setters
// write, so XFDF merged in comes out again whole. Nothing is drawn.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace pdftron.PDF
{
    public class Annot
    {
        public enum Type
        {
            e_Text,
            e_Link,
            e_FreeText,
            e_Line,
            e_Square,
            e_Circle,
            e_Polygon,
            e_PolyLine,
            e_Highlight,
            e_Underline,
            e_Squiggly,
            e_StrikeOut,
            e_Stamp,
            e_Caret,
            e_Ink,
            e_Popup,
            e_FileAttachment,
            e_Sound,
            e_Movie,
            e_Widget,
            e_Screen,
            e_PrinterMark,
            e_TrapNet,
            e_Watermark,
            e_3D,
            e_Redact,
            e_Projection,
            e_RichMedia,
            e_Unknown
        }

        public enum Flag
        {
            e_hidden
        }

        public class BorderStyle
        {
            public enum Style
            {
                e_solid,
                e_dash
            }

            public Style border_style;
            public double width;
            public double[] dash;

            internal BorderStyle(Style s, double b_width, double[] b_dash)
            {
                border_style = s;
                width = b_width;
                dash = b_dash;
            }
        }

        internal readonly XElement _xml;
        internal readonly Page _page;

        internal Annot(XElement xml, Page page)
        {
            _xml = xml;
            _page = page;
        }

        /// <summary>
        /// Markup and Line made from an annotation read and write that annotation.
        /// </summary>
        protected Annot(Annot annot)
        {
            _xml = annot._xml;
            _page = annot._page;
        }

        /// <summary>
        /// The XFDF element name is the type's name in lower case, e.g. "polyline" for e_PolyLine.
        /// </summary>
        public new Type GetType()
        {
            Type type;
            return Enum.TryParse("e_" + _xml.Name.LocalName, true, out type) ? type : Type.e_Unknown;
        }

        /// <summary>
        /// False once the annotation is deleted from its page.
        /// </summary>
        public bool IsValid()
        {
            return _page._annots.Exists(a => a._xml == _xml);
        }

        public bool GetFlag(Flag flag)
        {
            return ((string)_xml.Attribute("flags") ?? "").Split(',').Contains("hidden");
        }

        public string GetContents()
        {
            return (string)_xml.Element(_xml.Name.Namespace + "contents") ?? "";
        }

        public Date GetDate()
        {
            return new Date((string)_xml.Attribute("date"));
        }

        public BorderStyle GetBorderStyle()
        {
            string dashes = (string)_xml.Attribute("dashes");
            return new BorderStyle((string)_xml.Attribute("style") == "dash" ? BorderStyle.Style.e_dash : BorderStyle.Style.e_solid,
                GetNumber("width", 1),
                dashes == null ? null : dashes.Split(',').Select(d => double.Parse(d, CultureInfo.InvariantCulture)).ToArray());
        }

        public void SetBorderStyle(BorderStyle bs)
        {
            SetAttribute("style", bs.border_style == BorderStyle.Style.e_dash ? "dash" : "solid");
            SetAttribute("width", bs.width.ToString(CultureInfo.InvariantCulture));
            SetAttribute("dashes", bs.dash == null || bs.dash.Length == 0 ? null : string.Join(",", bs.dash.Select(d => d.ToString(CultureInfo.InvariantCulture))));
        }

        public void SetColor(ColorPt c)
        {
            SetColor(c, 3);
        }

        /// <summary>
        /// 0 colour components means no colour (transparent).
        /// </summary>
        public void SetColor(ColorPt c, int numcomp)
        {
            SetAttribute("color", numcomp == 0 ? null : c.ToHex());
        }

        /// <summary>
        /// Nothing is drawn, so there is no appearance to rebuild.
        /// </summary>
        public void RefreshAppearance()
        {
        }

        internal double GetNumber(string name, double defaultValue)
        {
            string value = (string)_xml.Attribute(name);
            return value == null ? defaultValue : double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets (or, for null, removes) an attribute and stamps the modification date.
        /// </summary>
        internal void SetAttribute(string name, string value)
        {
            _xml.SetAttributeValue(name, value);
            _xml.SetAttributeValue("date", "D:" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }
    }

    public class ColorPt
    {
        private readonly double _x;
        private readonly double _y;
        private readonly double _z;

        public ColorPt(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        internal string ToHex()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(_x * 255), (int)Math.Round(_y * 255), (int)Math.Round(_z * 255));
        }
    }

    /// <summary>
    /// Read from a PDF date ("D:YYYYMMDDHHmmSS..."); all fields are 0 when there is none.
    /// </summary>
    public class Date
    {
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int second;

        internal Date(string pdfDate)
        {
            DateTime date;
            if (pdfDate != null && pdfDate.Length >= 16
                && DateTime.TryParseExact(pdfDate.Substring(2, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                year = date.Year;
                month = date.Month;
                day = date.Day;
                hour = date.Hour;
                minute = date.Minute;
                second = date.Second;
            }
        }
    }
}
