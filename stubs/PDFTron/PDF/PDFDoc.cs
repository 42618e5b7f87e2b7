// Stand-in for PDFTron PDFNet's document and page (pdftron.PDF.PDFDoc, Page): opens a PDF file and
// reports its file name and page count, counted plainly from the page objects in the file's bytes
// (no parsing, no rendering). Pages keep the annotations merged into the document as XFDF.
// Like the SDK, it opens nothing while PDFNet is not initialized with a valid licence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using pdftron.FDF;
using pdftron.SDF;

namespace pdftron.PDF
{
    public class PDFDoc
    {
        private string _strFileName;
        private readonly byte[] _bytes;
        private readonly List<Page> _pages = new List<Page>();

        public PDFDoc(string filename)
        {
            if (!PDFNet.IsInitialized)
            {
                throw new pdftron.Common.PDFNetException("PDFNet is not initialized with a valid license.");
            }
            _strFileName = filename;
            _bytes = File.ReadAllBytes(filename);
            // One page per "/Type /Page" object; "/Type /Pages" (the page tree) is not a page.
            int pageCount = Regex.Matches(Encoding.Latin1.GetString(_bytes), @"/Type\s*/Page(?![A-Za-z])").Count;
            for (int i = 0; i < pageCount; i++)
            {
                _pages.Add(new Page());
            }
        }

        public string GetFileName()
        {
            return _strFileName;
        }

        public int GetPageCount()
        {
            return _pages.Count;
        }

        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        public Page GetPage(int pageNumber)
        {
            return _pages[pageNumber - 1];
        }

        /// <summary>
        /// Writes the file's bytes as they were opened; annotations are not written into the file.
        /// </summary>
        public void Save(string path, SDFDoc.SaveOptions flags)
        {
            File.WriteAllBytes(path, _bytes);
            _strFileName = path;
        }

        // Nothing changes the bytes of an open document, so reading needs no lock.
        public void LockRead()
        {
        }

        public void UnlockRead()
        {
        }

        public FDFDoc FDFExtract(ArrayList annotList)
        {
            XElement annots = new XElement(FDFDoc.XfdfNamespace + "annots");
            foreach (Annot annot in annotList)
            {
                annots.Add(new XElement(annot._xml));
            }
            return new FDFDoc(new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement(FDFDoc.XfdfNamespace + "xfdf", annots)));
        }

        /// <summary>
        /// Adds each annotation of the XFDF to its page (the "page" attribute counts from 0). An
        /// annotation with the name of one already in the document replaces it. Elements that are
        /// no annotation, or name a page the document does not have, are skipped.
        /// </summary>
        public void FDFMerge(FDFDoc fdfDoc)
        {
            foreach (XElement element in fdfDoc._xfdf.Descendants())
            {
                int pageIndex;
                Annot.Type type;
                if (!int.TryParse((string)element.Attribute("page"), out pageIndex) || pageIndex < 0 || pageIndex >= _pages.Count
                    || !Enum.TryParse("e_" + element.Name.LocalName, true, out type))
                {
                    continue;
                }
                string name = (string)element.Attribute("name");
                if (name != null)
                {
                    foreach (Page page in _pages)
                    {
                        page._annots.RemoveAll(a => (string)a._xml.Attribute("name") == name);
                    }
                }
                _pages[pageIndex]._annots.Add(new Annot(new XElement(element), _pages[pageIndex]));
            }
        }
    }

    public class Page
    {
        public enum Rotate
        {
            e_0,
            e_90,
            e_180,
            e_270
        }

        internal readonly List<Annot> _annots = new List<Annot>();

        internal Page()
        {
        }

        public int GetNumAnnots()
        {
            return _annots.Count;
        }

        public Annot GetAnnot(int index)
        {
            return _annots[index];
        }
    }
}
