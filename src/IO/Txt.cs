using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;

using System.Linq;

namespace CyveTra.IO
{
    public static class Txt
    {
        /// <summary>
        /// Divides by 1024 only while the result stays above 1. So 1024 gives "1024 bytes", 1536
        /// gives "1.5 KB", and zero or negative sizes stay in bytes. Math.Round rounds midpoints to
        /// even, and the number uses the current culture's decimal separator.
        /// </summary>
        public static string FileSize(long Size, int precision=1)
        {
                  double bsize = Size;
      double next;
      int i = 0;
      string[] sizes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
      while ( (next=bsize / 1024) >1)
      {
          bsize = next;
          i++;
          if (i==sizes.Length)
          {
              break;
          }
      }
      return Math.Round(bsize, precision)+" "+sizes[i];
        }

        public static Version VersionFromFullname(string fullname)
        {
            Regex lInfoRegEx = new Regex("Version=([0-9]+)\\.([0-9]+)\\.([0-9]+)\\.([0-9]+),");
            Match lMatch = lInfoRegEx.Match(fullname);
            if (lMatch.Success)
            {
                if (lMatch.Groups.Count < 4) return null;
                return new Version(Convert.ToInt32(lMatch.Groups[1].Value), Convert.ToInt32(lMatch.Groups[2].Value), Convert.ToInt32(lMatch.Groups[3].Value), Convert.ToInt32(lMatch.Groups[4].Value));
            }
            else return null;
        }

        /// <summary>
        /// Load a CSV file into a string[][].
        /// </summary>
        /// <param name="fn">The filename.</param>
        /// <param name="delim">The delimiter character (default: ,).</param>
        /// <param name="quote">The quote character (default: ").</param>
        /// <returns>
        /// Array of rows, each row is an array of columns.
        /// </returns>
        public static string[][] LoadCSV(string fn, char delim = ',', char quote = '"')
        {
            // The whole file is read at once. StreamReader honours a BOM and otherwise reads
            // UTF-8.
            StreamReader sr = new StreamReader(fn);
            string data = sr.ReadToEnd();
            sr.Close();
            return ParseCSV(data, delim, quote);
        }

        /// <summary>
        /// Parse a CSV string into a string[][].
        /// This method can be used to parse a CSV file contents to access the columns and rows needed.
        /// CSV parsing support embedded quotes.  If a cell contains the delimiter in it, the cell is quoted.  If
        /// a cell contains a quote, it is doubled.
        /// </summary>
        /// <param name="data">The CSV string.</param>
        /// <param name="delim">The delimiter character (default: ,).</param>
        /// <param name="quote">The quote character (default: ").</param>
        /// <returns>
        /// Array of rows, each row is an array of columns.
        /// </returns>
        public static string[][] ParseCSV(string data, char delim = ',', char quote = '"')
        {
            // Empty data gives no rows and a blank line gives an empty row. "\r" is dropped
            // everywhere, including inside quotes.
            ArrayList rows = new ArrayList();
            // index points at the last character consumed, so each row starts one past it.
            int index = -1;
            while (index < data.Length - 1)                             // a final newline starts no row
            {
                ArrayList cols = new ArrayList();                       // the columns for this row
                string col = "";                                        // the column currently being read
                bool foundQuote = false;                                // set to true when a quote is found in the column
                bool hasQuote = false;                                  // set to true when the current col has a quote
                char prev = '\0';                                       // the previous character
                index++;                                                // skip to first character
                for (; index < data.Length; index++)
                {
                    char c = data[index];

                    if (c == quote)                                     // found a quote
                    {
                        if (hasQuote)                                   // if current column is quoted, accept quote
                            hasQuote = false;
                        else if (col.Length > 0)                        // else if the current col is not empty and is not quoted,
                        {
                            // Only in a field that began with a quote does a doubled quote
                            // collapse, so "a""b" gives a"b. In other fields every quote is kept
                            // literally, so a""b stays a""b.
                            if (prev == quote && foundQuote != false)   //    if the previous char is a quote, accept quote again,
                            {
                                col += c.ToString();
                                hasQuote = true;
                            }
                            else
                                col += c.ToString();                    //    otherwise, accept quote.
                        }
                        else                                            // else if current col is empty, current col is quoted                    
                        {
                            hasQuote = true;
                            foundQuote = true;
                        }
                    }
                    else if (c == delim)                                // found a delimiter
                    {
                        if (hasQuote)                                   //    found a quote, therefore, accept delim
                            col += c.ToString();
                        else                                            // the end of a column reached
                        {
                            cols.Add(col);
                            col = "";
                            foundQuote = false;
                            hasQuote = false;
                        }
                    }
                    else if (c == '\r')                                 //    if the current char is carriage return, skip
                        continue;
                    else if (c == '\n')                                 // the end of a row reached
                    {
                        // A newline ends the row even inside quotes. An empty last field is kept
                        // only right after a delimiter, so "a,b," gives ["a", "b", ""].
                        if (col.Length > 0)
                            cols.Add(col);
                        else if (prev == delim)
                            cols.Add(col);
                        col = "";
                        foundQuote = false;
                        hasQuote = false;
                        prev = c;                                       // the row is finished, not left on a delimiter
                        break;
                    }
                    else                                                //    otherwise, append c to col
                        col += c.ToString();
                    
                    prev = c;                                           // save c in prev
                } // for each character

                if (col.Length > 0)                                     // with EOF character, we need to finish off the previous column
                    cols.Add(col);
                else if (prev == delim)
                    cols.Add(col);

                string[] colsStr = new string[cols.Count];
                for (int i=0; i<cols.Count; i++)
                    colsStr[i] = (string)cols[i];

                rows.Add(colsStr);
            } // for each row

            string[][] rowsStr = new string[rows.Count][];
            for (int i = 0; i < rows.Count; i++)
                rowsStr[i] = (string[])rows[i];

            return rowsStr;
        }

        /// <summary>
        /// Converts an array of strings into a CSV row string.
        /// </summary>
        /// <param name="row">The array of columns.</param>
        /// <param name="delim">The delimiter character (default: ,).</param>
        /// <param name="quote">The quote character (default: ").</param>
        /// <param name="ForceQuotes">Whether or not to surround each field in quotes regardless of content.</param>
        /// <returns>A row string (no CR).</returns>
        public static string CreateCSVLine(string[] row, char delim = ',', char quote = '"', bool ForceQuotes = false)
        {
            // Stays null for an empty row array, so the result is then null rather than "".
            string line = null;

            foreach (string col in row)
            {
                string elem;
                // A field containing the delimiter or the quote is quoted with its inner quotes
                // doubled. For example, { "x", "a,b", "q\"r" } gives x,"a,b","q""r". Newlines
                // alone do not cause quoting.
                if (ForceQuotes || col.Contains(delim) || col.Contains(quote))
                    elem = quote + col.Replace(quote.ToString(), quote.ToString() + quote.ToString()) + quote;
                else
                    elem = col;

                if (line != null)
                    line += delim + elem;
                else
                    line = elem;
            }

            return line;
        }

    }
}
