/*
 * Builds HTML markup as plain strings for simple documents. A caller concatenates DocStart, Head,
 * BodyStart, the content pieces, BodyEnd and DocEnd in that order, because nothing here tracks
 * open tags. Text content goes through Text, which HTML-encodes it and turns line feeds into
 * breaks. Attribute values are encoded with WebUtility.HtmlEncode, while style sheets passed to
 * Head are inserted unencoded.
 */
namespace RENLEREX.Common.Utils
{
    using System.Net;

    public class HtmlUtils
    {
        /// <summary>
        /// Encodes each line on its own and joins the lines with '&lt;br/&gt;' plus a newline, with
        /// no break after the last: 'a&lt;b\nc' gives 'a&amp;lt;b&lt;br/&gt;\nc'. A carriage return
        /// before a line feed stays in the line text.
        /// </summary>
        public static string Text(string sText)
        {
            // layout text exactly as in sText, with line breaks on single '\n'
            string sMarkup = "";
            string[] arr = sText.Split('\n');
            int i = 0;
            foreach (string s in arr)
            {
                sMarkup += WebUtility.HtmlEncode(s);
                if (i < arr.Length - 1)
                {
                    sMarkup += "<br/>\n";
                }
                i++;
            }
            return sMarkup;
        }

        public static string DocStart()
        {
            return "<!DOCTYPE html>\n" +
                   "<html>\n";
        }

        public static string DocEnd()
        {
            return "</html>\n";
        }

        public static string Head(string sTitle)
        {
            // An empty list means no style element is written.
            string[] saDummy = new string[] { };
            return Head(sTitle, saDummy);
        }

        /// <summary>
        /// The style block is written only when saStyles has entries, and each entry is appended as
        /// it is, with no separator.
        /// </summary>
        public static string Head(string sTitle, string[] saStyles)
        {
            string s = "<head>\n";
            s += "<title>" + WebUtility.HtmlEncode(sTitle) + "</title>\n";
            if (saStyles.Length > 0)
            {
                s += "<style type='text/css'>\n";
                foreach (string t in saStyles)
                {
                    s += t;
                }
                s += "</style>\n";
            }
            s += "</head>";
            return s;
        }

        public static string BodyStart()
        {
            return "<body>\n";
        }

        public static string BodyEnd()
        {
            return "</body>\n";
        }

        /// <summary>
        /// Levels outside 1 to 4 fall back to bare Text with no tag and no trailing newline.
        /// </summary>
        public static string Heading(int nLevel, string sText)
        {
            if (nLevel < 1 || nLevel > 4)
            {
                return Text(sText);
            }
            return "<h" + nLevel.ToString() + ">" + Text(sText) + "</h" + nLevel.ToString() + ">\n";
        }

        public static string Par(string sText)
        {
            return "<p>" + Text(sText) + "</p>\n";
        }

        public static string Break()
        {
            return Break(1);
        }

        public static string ListItem(string sText)
        {
            return "<li>" + Text(sText) + "</li>\n";
        }

        /// <summary>
        /// A count of zero or less returns an empty string.
        /// </summary>
        public static string Break(int count)
        {
            string s = "";
            for (int i = 0; i < count; i++)
            {
                s += "<br/>\n";
            }
            return s;
        }

        public static string TableStart()
        {
            return "<table>\n";
        }

        public static string TableEnd()
        {
            return "</table>\n";
        }

        public static string TableRowStart()
        {
            return "<tr>\n";
        }

        public static string TableRowEnd()
        {
            return "</tr>\n";
        }

        public static string TableAddRow(string[] saColText)
        {
            return TableAddRow(saColText, "");
        }

        public static string TableAddRow(string[] saColText, string sColClass)
        {
            return TableAddRow(saColText, sColClass, sColClass);
        }

        /// <summary>
        /// The first cell gets sCol1Class and every later cell sColOtherClass; an empty class
        /// leaves out the attribute. Each cell's text goes through Text, so line feeds become
        /// breaks inside the cell.
        /// </summary>
        public static string TableAddRow(string[] saColText, string sCol1Class, string sColOtherClass)
        {
            string s = TableRowStart();
            int i = 0;
            foreach (string t in saColText)
            {
                s += "<td";
                if (i == 0)
                {
                    if (sCol1Class.Length > 0)
                    {
                        s += " class='" + WebUtility.HtmlEncode(sCol1Class) + "'>\n";
                    }
                    else
                    {
                        s += ">\n";
                    }
                }
                else
                {
                    if (sColOtherClass.Length > 0)
                    {
                        s += " class='" + WebUtility.HtmlEncode(sColOtherClass) + "'>\n";
                    }
                    else
                    {
                        s += ">\n";
                    }
                }
                s += Text(t) + "\n";
                s += "</td>\n";
                i++;
            }
            s += TableRowEnd();
            return s;
        }

        public static string Image(string sUrl, string sTitle)
        {
            return Image(sUrl, sTitle, "");
        }

        /// <summary>
        /// The class attribute is added only when sClass is non-empty.
        /// </summary>
        public static string Image(string sUrl, string sTitle, string sClass)
        {
            string s = "<img src='" + WebUtility.HtmlEncode(sUrl) + "' alt='" + WebUtility.HtmlEncode(sTitle) + "'";
            if (sClass.Length > 0)
            {
                s += " class='" + WebUtility.HtmlEncode(sClass) + "'";
            }
            s += "/>\n";
            return s;
        }

        public static string HyperLink(string url, string description)
        {
            // Both the URL and the link text are encoded, and the link colour is fixed inline.
            return "<a href='" + WebUtility.HtmlEncode(url) + "' style='color:#3f3d53;'>" + WebUtility.HtmlEncode(description) + "</a>";
        }
    } // HtmlUtils
}
