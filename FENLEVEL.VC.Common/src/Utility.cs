/*
 * Collects static helpers shared by the vitals client: parsing of caret-, semicolon- and
 * CRLF-delimited server data, padding, centring and wrapping of print lines, message, confirm and
 * error dialogs, process launching, and lookups of the site name and electronic signature through
 * COM session services. Nearly every method catches its own exceptions and reports them through
 * HandleError as a modal error box naming Utility and the method. It then returns a sentinel such
 * as null, false, 0 or an empty string, so callers must test the result rather than catch. The
 * code-list lookups chain MFunctions.Piece into ParseData twice, first splitting on semicolons and
 * then on colons. The COM helpers release each service object they obtain in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CIA_CSS;
using CSS_Site;
using CSS_User;

namespace FENLEVEL.VC.Common
{
    /// <summary>
    /// Holds no instance state: everything callers use is static, so creating an instance gains
    /// nothing.
    /// </summary>
    public class Utility
    {
        #region ******************* MODULE PRIVATE DECLARATIONS ***********************

        /// <summary>
        /// Module part of every HandleError message raised here, giving text such as 'Error in
        /// Utility.ParseData: ...'.
        /// </summary>
        private const string MODULE_NAME = "Utility";

        #endregion *************** END MODULE PRIVATE DECLARATIONS ********************


        /// <summary>
        /// Split set for TextToList, which first collapses each CR-LF pair to a single CR so a pair
        /// yields one break, then splits on either character.
        /// </summary>
        private static readonly char[] CRLF_CHARS = new char[] { '\r', '\n' };// same as "\r\n"

        public const string CR = "\r";
        public const string LF = "\n";
        public const string CRLF = "\r\n";
        public const string CRLF2 = "\r\n\r\n";
        public const string FormFeed = "\f";  // form feed character for DOS/Win Printers
        public const int MININT = int.MinValue;
        public const int MAXINT = int.MaxValue;

        public Utility()
        {
            // Constructor
        }

        ~Utility()
        {
            // Destructor
        }

        /// <summary>
        /// True for any non-null reference, the inverse of IsNull.
        /// </summary>
        public static bool Assigned(object var)
        {
            return var != null;
        }

        public static bool IsNull(object value)
        {
            return value == null
                           ? true
                           : false;
        }

        /// <summary>
        /// Emits the '1' or '0' form that StrToBoolDef reads back, so BoolToStr(true) round-trips
        /// to true.
        /// </summary>
        public static string BoolToStr(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        ///     Returns the character at a specified position in a string.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static char CharAt(string str, int pos)
        {
            // Returns NUL for a null or empty string, or when pos is below 1 or above Length;
            // otherwise the character at 1-based position pos. CommandLineParam calls it with
            // pos 2 to look for a doubled '-' or '/' prefix.
            if (string.IsNullOrEmpty(str)) return '\x0';
            if (pos < 1 | pos > str.Length) return '\x0';
            return str[pos - 1];
        }

        /// <summary>
        ///     Look for an explicitely named parameter, i.e., '/caption:text'
        ///     command line parameters are 1-based.
        /// </summary>
        public static string CommandLineParam(string name)
        {
            // The empty default means a missing switch yields an empty string.
            return CommandLineParam(name, "");
        }

        public static string CommandLineParam(string name, string deflt)
        {
            int eqpos;
            string s = "";
            // GetCommandLineArgs puts the program path at index 0, so the scan starts at 1.
            string[] parms = Environment.GetCommandLineArgs();
            for (int i = 1; i <= parms.Length - 1; i++)
            {
                string sParam = parms[i];
                if (CharAt(sParam, 2) == '-' | CharAt(sParam, 2) == '/') sParam = sParam.Remove(1, 1);
                // Colons become equals signs and one '=' is appended, so IndexOf always finds a
                // separator even for a bare switch, whose value is then empty; either ':' or '='
                // can therefore separate name from value.
                string haystack = MFunctions.Xlate(sParam, ":", "=") + '=';
                eqpos = haystack.IndexOf("=");
                string key = sParam.Substring(1, eqpos - 1);
                // Prefix match: a requested name of 'cap' also matches a switch whose key is
                // 'caption', and the first matching argument wins.
                if (key.StartsWith(name))
                {
                    s = MFunctions.Xlate(sParam.Substring(Math.Min(eqpos + 1, sParam.Length)), "\"", "");
                    break;
                }
            }
            // An empty value falls back to deflt, whether the switch was absent or had nothing
            // after the separator.
            if (s.Length == 0) s = deflt;
            return s;
        }

        public static bool Confirm(string prompt)
        {
            return Confirm(prompt, "Confirm");
        }

        public static bool Confirm(string prompt, string caption)
        {
            // A question mark is appended only when none appears after the first character, so
            // 'Delete record' becomes 'Delete record? ' while 'Delete?' is shown as is; returns
            // true only for Yes.
            return MessageBox.Show(prompt.IndexOf("?") > 0 ? prompt : prompt + "? ", caption,
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        ///     Ensure the value is within a given range
        /// </summary>
        public static int EnforceRange(int value, int lowVal, int hiVal)
        {
            // Clamps into the closed range lowVal..hiVal: (15, 0, 10) gives 10 and (-3, 0, 10)
            // gives 0.
            if (value < lowVal) return lowVal;
            return value > hiVal ? hiVal : value;
        }

        private static string Mix(string text)
        {
            // Returns text untouched when MFunctions.Xlate with 'AEIOUY' leaves it equal;
            // otherwise keeps the first character and lower-cases the rest.
            if (MFunctions.Xlate(text, "AEIOUY", "") == text) return text;
            return text[0] + text.Substring(1, text.Length - 1).ToLower();
        }

        /// <summary>
        /// Change the case of the first character of each word in a string to upper case and the remaining letters in each word to lower case.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string MixedCase(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            if (text.Length == 0) return text;

            // Lower-casing first matters because TextInfo.ToTitleCase leaves words that are
            // entirely upper case as they are. With it, 'BLOOD PRESSURE' becomes 'Blood Pressure'.
            // The current thread's culture decides the casing rules.
            string lower = text.ToLower();
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            TextInfo textInfo = culture.TextInfo;
            return textInfo.ToTitleCase(lower);
        }

        public static void MixedCaseList(ArrayList list)
        {
            // Entries are converted through ToString and MixedCase and stored back in place as
            // strings.
            for (int i = 0; i < list.Count; i++)
                list[i] = list[i].ToString().Replace(list[i].ToString(), MixedCase(list[i].ToString()));
        }

        public static bool StrToBoolDef(string value, bool deflt)
        {
            // Only the first character decides. '1', 'T', 'Y' and their lower-case forms mean
            // true; '0', 'F', 'N' and their lower-case forms mean false. So 'Yes' is true, and
            // 'maybe' or an empty string returns deflt.
            if (string.IsNullOrEmpty(value)) return deflt;
            if (value.Length > 0)
                switch (value[0])
                {
                    case '1':
                    case 'T':
                    case 'Y':
                    case 't':
                    case 'y':
                        return (true);

                    case '0':
                    case 'F':
                    case 'N':
                    case 'f':
                    case 'n':
                        return (false);

                    default:
                        return (deflt);
                }
            return deflt;
        }

        public static int StrToIntDef(string value, int deflt)
        {
            try
            {
                // int.Parse uses the current culture; null, non-numeric text and values outside
                // the int range all throw and fall back to deflt.
                return int.Parse(value);
            }
            catch
            {
                return deflt;
            }
        }

        public static double StrToFloatDef(string value, double deflt)
        {
            try
            {
                return Convert.ToDouble(value);
            }
            catch
            {
                return deflt;
            }
        }

        /// <summary>
        /// Determine how big the pix space needs to be for a given piece of text in the default font
        /// </summary>
        /// <param name="text">test to size</param>
        public static Size TextSizeByFont(string text)
        {
            return TextSizeByFont(text, null);
        }

        /// <summary>
        /// Determine how big the pix space needs to be for a given piece of text in a font
        /// </summary>
        /// <param name="text">test to size</param>
        /// <param name="font">Font to use - set to null to get default</param>
        public static Size TextSizeByFont(string text, Font font)
        {
            // A null font falls back to SystemFonts.DefaultFont; TextRenderer measures the text in
            // pixels.
            if (font == null) font = SystemFonts.DefaultFont;
            return TextRenderer.MeasureText(text, font);
        }

        /// <summary>
        /// Append text to an existing string using CRLF as a delimiter if string exists
        /// </summary>
        public static void AppendText(ref string dest, string text)
        {
            string delim = CRLF;
            AppendText(ref dest, text, delim);
        }

        /// <summary>
        /// Append text to an existing string using 'delim' as a delimiter if string exists
        /// </summary>
        public static void AppendText(ref string dest, string text, string delim)
        {
            // No delimiter is added while dest is empty, so the first append just assigns. dest
            // must not be null because its Length is read. Example: dest 'a' plus 'b' with CRLF
            // gives 'a\r\nb'.
            if (dest.Length == 0)
                dest = text;
            else
                dest = dest + delim + text;
        }

        public static string ListToText(ArrayList list)
        {
            string result = "";
            bool blank = false;
            // foreach casts each item to string, so a non-string entry throws
            // InvalidCastException. Items are joined with CRLF and get no trailing break, the
            // reverse of TextToList.
            foreach (string item in list)
                if (blank)
                    result = result + CRLF + item;
                else
                {
                    result = item;
                    blank = true;
                }
            return result;
        }

        public static int TextToList(string data, ref ArrayList list)
        {
            // Try to work with all possible delimiters - we are going to turn CR-LF into CR
            // To match Mumps behavior
            list.Clear();
            // Example: 'a\r\nb\nc' becomes 'a\rb\nc' and then a, b, c. An empty string still
            // yields one empty entry, a count of 1, and a trailing CRLF adds a final empty entry.
            // data must not be null.
            list.AddRange(data.Replace(CRLF, "\r").Split(CRLF_CHARS));
            return list.Count;
        }

        public static int CommaTextToList(string data, ArrayList list)
        {
            // A null string leaves the list untouched and returns 0; an empty string clears the
            // list and returns 0 because final stays false.
            if (data == null) return 0;

            // Some handy constants for speed
            const char quote = (char)34;
            const char comma = (char)44;

            // The following is a fast, efficient parser for sorting buffer with quoted text lines.
            var item = new StringBuilder(data.Length);

            // One buffer sized to the input collects the current field and is emptied by setting
            // Length to 0 after each comma.
            item.Length = 0;
            list.Clear(); // start with empty list
            bool isInQuote = false;
            var final = false;
            for (int i = 0; i < data.Length; i++)
            {
                char ch = data[i];
                final = i + 1 == data.Length;
                switch (ch)
                {
                    // A quote opens a quoted section. Inside one, a doubled quote emits a single
                    // literal quote and skips its twin, and any other quote closes the section.
                    // The enclosing quote characters are never copied.
                    case quote:
                        if (!isInQuote)
                            isInQuote = true;
                        else if (!(!final && data[i + 1] == ch))
                            isInQuote = false;
                        else
                        {
                            i++;
                            item.Append(ch);
                        }
                        break;
                    // Commas inside quotes are literal; outside they end the field. Example:
                    // a,"b,c","d""e" yields a, then b,c, then d"e.
                    case comma:
                        if (isInQuote)
                            item.Append(ch);
                        else
                        {
                            list.Add(item.ToString());
                            item.Length = 0;
                        }
                        break;
                    default:
                        item.Append(ch);
                        break;
                }
            }
            // final is true only if the loop reached the last character, so the field after the
            // last comma is added here. A trailing comma therefore adds an empty last field: 'a,'
            // gives 'a' and ''.
            if (final) list.Add(item.ToString());

            return list.Count;
        }

        #region UI Helpers

        /// <summary>
        ///     Launch Busy Cursor (shortcut)
        /// </summary>
        public static void ShowBusy()
        {
            ShowBusy(true);
        }

        /// <summary>
        ///     Launch/Clear Busy Cursor
        /// </summary>
        public static void ShowBusy(bool busy)
        {
            // ShowBusy(false) restores the default arrow; the setting goes through Cursor.Current
            // for the application, not one control.
            Cursor.Current = busy ? Cursors.WaitCursor : Cursors.Default;
        }

        public static void MessageDlgEx(string msg, string title, MessageBoxIcon dlgType, int helpContext)
        {
            // A null or empty message shows nothing. A blank title falls back to 'Information
            // Message', which is also the caption for the ShowError, ShowInfo and ShowWarning
            // overloads called without a caption.
            if (string.IsNullOrEmpty(msg)) return;
            try
            {
                string caption = "Information Message";
                if (!string.IsNullOrEmpty(title)) caption = title;
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, dlgType);
            }
            finally
            {
            }
        }

        /// <summary>
        ///     Error Message with caption
        /// </summary>
        public static void ShowError(string msg, string caption)
        {
            ShowError(msg, caption, 0);
        }

        /// <summary>
        ///     Error Message with caption plus help context id
        /// </summary>
        public static void ShowError(string msg, string caption, int helpContext)
        {
            // All ShowError overloads end here with the Hand icon; ShowInfo uses Asterisk and
            // ShowWarning uses Exclamation, and each shows a single OK button through
            // MessageDlgEx.
            MessageDlgEx(msg, caption, MessageBoxIcon.Hand, helpContext);
        }

        /// <summary>
        ///     Error Message
        /// </summary>
        public static void ShowError(string msg)
        {
            ShowError(msg, 0);
        }

        /// <summary>
        ///     Error Message with help context id
        /// </summary>
        public static void ShowError(string msg, int helpContext)
        {
            ShowError(msg, "", helpContext);
        }

        /// <summary>
        ///     Info Message with caption
        /// </summary>
        public static void ShowInfo(string msg, string caption)
        {
            ShowInfo(msg, caption, 0);
        }

        /// <summary>
        ///     Info Message with caption plus help context id
        /// </summary>
        public static void ShowInfo(string msg, string caption, int helpContext)
        {
            MessageDlgEx(msg, caption, MessageBoxIcon.Asterisk, helpContext);
        }

        /// <summary>
        ///     Info Message
        /// </summary>
        public static void ShowInfo(string msg)
        {
            ShowInfo(msg, 0);
        }

        /// <summary>
        ///     Info Message with help context id
        /// </summary>
        public static void ShowInfo(string msg, int helpContext)
        {
            ShowInfo(msg, "", helpContext);
        }

        /// <summary>
        ///     Warning Message with caption
        /// </summary>
        public static void ShowWarning(string msg, string caption)
        {
            ShowWarning(msg, caption, 0);
        }

        /// <summary>
        ///     Warning Message with caption plus help context id
        /// </summary>
        public static void ShowWarning(string msg, string caption, int helpContext)
        {
            MessageDlgEx(msg, caption, MessageBoxIcon.Exclamation, helpContext);
        }

        /// <summary>
        ///     Warning Message
        /// </summary>
        public static void ShowWarning(string msg)
        {
            ShowWarning(msg, 0);
        }

        /// <summary>
        ///     Warning Message with help context id
        /// </summary>
        public static void ShowWarning(string msg, int helpContext)
        {
            ShowWarning(msg, "", helpContext);
        }

        #endregion

        #region VistA Algorithms

        /// <summary>
        /// Repeats data count times: StrDup(3, "-") gives '---', and a count of 0 gives an empty
        /// string. data must not be null.
        /// </summary>
        public static string StrDup(int count, string data)
        {
            var sb = new StringBuilder(data.Length * count);
            for (var i = 0; i < count; i++) sb.Append(data);
            return sb.ToString();
        }

        /// <summary>
        /// Convert string a byte array. Used for encryption and piping to the thermal printer.
        /// </summary>
        public static byte[] StrToBytes(string data)
        {
            // Null or empty input gives a zero-length array.
            if (string.IsNullOrEmpty(data)) return new byte[] { };
            int count = data.Length;
            var bytes = new byte[count];

            // Each char is cast to byte, keeping only its low 8 bits, so characters above 255 do
            // not survive; codes 0 to 255 round-trip through BytesToStr.
            for (var i = 0; i < count; i++)
                bytes[i] = (byte)(data[i]);
            return bytes;
        }

        public static string BytesToStr(byte[] data)
        {
            return BytesToStr(data, data.Length);
        }

        public static string BytesToStr(byte[] data, int count)
        {
            var sb = new StringBuilder();
            // Setting Length pre-fills count NUL characters, which the loop then overwrites with
            // one char per byte; count must not exceed data.Length.
            sb.Length = count;

            for (var i = 0; i < count; i++) sb[i] = (char)(data[i]);
            return sb.ToString();
        }

        #endregion

        #region Methods

        public static bool RunImage(string fileName)
        {
            // A wait of 0 means start the process and return without waiting.
            return RunImage(fileName, 0);
        }

        public static bool RunImage(string fileName, int wait)
        {
            return RunImage(fileName, wait, "");
        }

        public static bool RunImage(string fileName, int wait, string workingDirectory)
        {
            return RunImage(fileName, wait, workingDirectory, ProcessWindowStyle.Normal);
        }


        /// <summary>
        ///     Executes a general purpose command similar to the ^%ZSF MUMPS API. FileName can contain embedded space delimited
        ///     command line parameters, or you can use the wait parameter.
        /// </summary>
        public static bool RunImage(string fileName, int wait, string workingDirectory, ProcessWindowStyle windowStyle)
        {
            string parms;
            // A path that starts with a quote is split on quote characters. Piece 2 is the quoted
            // path and pieces 3 onward, the text after the closing quote, become the arguments, so
            // paths with spaces work. Otherwise the first space-separated piece is the program and
            // the rest are arguments.
            if (fileName.StartsWith("\""))
            {
                parms = MFunctions.Piece(fileName, "\"", 3, 9999);
                fileName = MFunctions.Piece(fileName, "\"", 2);
            }
            else
            {
                parms = MFunctions.Piece(fileName, " ", 2, 9999);
                fileName = MFunctions.Piece(fileName, " ");
            }

            var p = new Process();
            p.StartInfo.FileName = fileName;
            p.StartInfo.Arguments = parms;
            p.StartInfo.WorkingDirectory = workingDirectory;
            p.StartInfo.WindowStyle = windowStyle;
            // Shell execution lets fileName be a document opened by its associated program as well
            // as an executable.
            p.StartInfo.UseShellExecute = true;
            bool ok = p.Start();
            // wait is in milliseconds and WaitForExit returns false on timeout. So true means the
            // process started and, when waiting was asked for, also exited within that time.
            if (ok && wait > 0) ok = p.WaitForExit(wait);
            return ok;
        }

        #endregion


        /// <summary>
        /// Splits one record into fields on fieldDelimiter. lastFieldCanBeBlank decides whether a
        /// trailing empty field is kept: with it, 'A^B^' gives A, B and an empty string; without
        /// it, only A and B. A leading delimiter always yields an empty first field: '^A' gives ''
        /// and 'A'. Empty data or delimiters show an error and return null.
        /// </summary>
        public static StringCollection ParseData(string data, string fieldDelimiter, string recordDelimiter,
                                                 bool lastFieldCanBeBlank)
        {
            var parsedData = new StringCollection();
            try
            {
                // Validate caller input before doing any parsing
                if (string.IsNullOrEmpty(data))
                {
                    throw new Exception("Passed data record is empty");
                }
                if (string.IsNullOrEmpty(fieldDelimiter))
                {
                    throw new Exception("Passed field delimiter is empty");
                }
                int len = recordDelimiter.Length;
                if (len <= 0)
                {
                    throw new Exception("Record Delimiter is empty");
                    // We don't want an infinite loop here
                }
                int delLen = fieldDelimiter.Length;
                int EOR;
                for (;;)
                {
                    // When lastFieldCanBeBlank is set and the record lacks recordDelimiter, one is
                    // appended so the parsing loop can see the end marker. The next pass finds it
                    // and stops. Without that flag the data is left as is.
                    EOR = data.IndexOf(recordDelimiter);
                    if (EOR >= 0)
                        break;
                    if (!lastFieldCanBeBlank)
                        break;
                    data += recordDelimiter;
                }
                // EOR is reset here and recomputed before each later use.
                EOR = data.Length - 1;

                // Loop thru string of data until delemiter cannot be found
                do
                {
                    if (string.IsNullOrEmpty(data))
                    {
                        break;
                    }
                    string field;
                    // Only the record delimiter remains. This is where the appended terminator
                    // produces the trailing empty field.
                    if (data == recordDelimiter)
                    {
                        if (lastFieldCanBeBlank)
                        {
                            field = "";
                            parsedData.Add(field);
                        }
                        break;
                    }
                    // Fields are cut from the front: each pass shrinks data by the field plus
                    // delLen characters until nothing remains.
                    int loc = data.IndexOf(fieldDelimiter);
                    // "fieldDelimiter" char found somewhere in remaining not-yet-parsed data
                    if (loc > 0)
                    {
                        // found fieldDelimiter somwhere past beginning of string
                        field = data.Substring(0, loc); // Extract up to but not including the fieldDelimiter
                        // Example with '^': 'A^B^C' yields A and leaves 'B^C', then B leaves 'C'.
                        data = data.Substring(loc + delLen); // Strip extracted data 
                    }
                    else
                    {
                        // No field delimiter found in remainder of string
                        if (loc == 0)
                        {
                            // fieldDelimiter found at beg. of str. (Should NOT happen, but just in case.)
                            if (data != fieldDelimiter)
                            {
                                // remaining non-fieldDelimited data is NOT furthur fieldDelimited data
                                field = "";
                                data = data.Substring(delLen); // Strip process-complete field data
                            }
                            else
                            {
                                // there is no string remaining after the fieldDelimiter
                                if (lastFieldCanBeBlank)
                                {
                                    field = "";
                                    data = ""; // Strip process-complete field data
                                }
                                else
                                    break;
                            }
                        }
                        else
                        {
                            // loc < 0 - NOT Found
                            // no furthur fieldDelimiter(s) found in remaining data
                            // No field delimiter found in remainder of string
                            if (lastFieldCanBeBlank)
                            {
                                // The last field stops at the record delimiter, so 'C\r\n' yields
                                // 'C'; with no delimiter present it runs to the end.
                                EOR = data.IndexOf(recordDelimiter);
                                if (EOR < 0)
                                {
                                    EOR = data.Length;
                                    // recordDelimiter not found?, OK, end of string.
                                }
                                if (EOR > 0)
                                {
                                    field = data.Substring(0, EOR);
                                    // Take data up till terminating recordDelimiter
                                    data = "";
                                }
                                else
                                {
                                    field = "";
                                    data = "";
                                }
                            }
                            // Extract remainder if lastFieldCanBeBlank = false
                            else
                            {
                                // Without lastFieldCanBeBlank the whole remainder becomes the
                                // field, record delimiter included. A remainder that begins with
                                // the record delimiter ends the loop without adding a field.
                                EOR = data.IndexOf(recordDelimiter);
                                if (EOR < 0)
                                {
                                    EOR = data.Length;
                                }
                                // recordDelimiter not found?, OK, end of string.
                                if (EOR > 0)
                                {
                                    field = data;
                                    // Take data up till terminating recordDelimiter
                                    data = "";
                                }
                                else
                                    break;
                            }
                        }
                    }
                    parsedData.Add(field);
                } while (data.Length > 0);

                return parsedData;
            }
            catch (Exception e)
            {
                // Failures show a dialog and return null, so callers such as GetCode must expect
                // null.
                HandleError(MODULE_NAME, "ParseData", e);
                return null;
            }
        }


        /// <summary>
        /// Splits text into lines on CRLF: '  a\r\nb  ' is trimmed to 'a\r\nb' and yields a and b.
        /// </summary>
        public static StringCollection ParseTextLines(string text)
        {
            var parsedLines = new StringCollection();
            const int crlfLen = 2;
            string line = null;
            try
            {
                // Trim removes leading and trailing whitespace, CR and LF included, so blank lines
                // at either end are dropped. Null text throws here and is reported the same way as
                // empty text.
                text = text.Trim();
                if (string.IsNullOrEmpty(text))
                {
                    throw new Exception("Passed text is null or empty");
                }
                do
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }
                    // A break ends the current line (an empty one when the break comes first), and
                    // the two-character CRLF is skipped. Text with no further break becomes the
                    // last line.
                    int loc = text.IndexOf(CRLF);
                    // "CRLF" char found somewhere in remaining not-yet-parsed data
                    if (loc >= 0)
                    {
                        // found CRLF somwhere in the string (at its beginning for a blank line)
                        line = text.Substring(0, loc);
                        // Extract text data up to but not including the CRLF
                        text = text.Substring(loc + crlfLen); // Strip extracted data 
                    }
                    else
                    {
                        // No CRLF delimiter found in remainder of text
                        if (text.Length > 0)
                        {
                            // There is still some data left to extract
                            line = text;
                            text = ""; // Strip process-complete field data
                        }
                    }
                    parsedLines.Add(line);
                } while (text.Length > 0);
                return parsedLines;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "ParseTextLines", e);
                return null;
            }
        }


        public static byte[] StringToASCIICode(string inStr)
        {
            var asciiData = new ASCIIEncoding();
            try
            {
                // Validate caller input before doing any parsing
                if (inStr == null)
                {
                    throw new Exception("Passed string is null");
                }
                if (inStr.Length == 0)
                {
                    throw new Exception("Passed string is empty");
                }
                // ASCIIEncoding gives one byte per character and substitutes '?' for characters
                // outside 0 to 127; null or empty input shows an error and returns null.
                return asciiData.GetBytes(inStr);
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "StringToASCIICode", e);
                return null;
            }
        }


        /// <summary>
        /// Turns a single code into a one-character string by decoding one byte with ASCIIEncoding.
        /// Codes outside the checked range show a dialog labelled ASCIICodeToString and return
        /// null.
        /// </summary>
        public static string ChrString(int asciiCode)
        {
            var asciiData = new ASCIIEncoding();

            var asciiValue = new byte[1];
            try
            {
                // Validate caller input before doing any parsing
                if (asciiCode < 0 || asciiCode > 129)
                {
                    throw new Exception("ASCII Code " + asciiCode + " is out of range (0-128)");
                }
                asciiValue[0] = Convert.ToByte(asciiCode);
                char[] chars = asciiData.GetChars(asciiValue);
                return chars[0].ToString();
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "ASCIICodeToString", e);
                return null;
            }
        }


        /// <summary>
        /// Convert.ToDecimal uses the current culture and returns 0 for a null string, so null
        /// counts as numeric. '12.5' and '-3' are numeric and 'abc' is not, with no dialog shown.
        /// </summary>
        public static bool IsNumeric(string number)
        {
            try
            {
                // ReSharper disable once UnusedVariable
                decimal num = System.Convert.ToDecimal(number);
                return true;
            }
            catch
            {
                // ignored
                return false;
            }
        }

        public static bool IsWholeNumber(string number)
        {
            try
            {
                if (string.IsNullOrEmpty(number)) return false;
                // Any '.' rejects, so '5.0' is not whole even though its value is integral.
                // Anything else must parse as a 64-bit integer.
                int loc = number.IndexOf(".");
                if (loc >= 0)
                {
                    return false; // has decimal, no good!
                }

                // ReSharper disable once UnusedVariable
                long num = System.Convert.ToInt64(number);
                return true;
            }
            catch (Exception e)
            {
                // Unlike IsNumeric, a failed conversion such as 'abc' or a number beyond the long
                // range is shown to the user as an error dialog before false is returned.
                HandleError(MODULE_NAME, "IsWholeNumber", e);
                return false;
            }
        }


        public static int GetRecordCount(string data, string countDelimiter)
        {
            try
            {
                // For speed, don't bother to check if delim is in data just check the length of the string
                if (string.IsNullOrEmpty(data)) return 0;
                // ReSharper disable once UnusedVariable
                string xx = data.Substring(1, 2);
                // The count is the text before the first countDelimiter, so '3^...' with '^' gives
                // 3. A delimiter that is absent or at position 0 gives 0, and a non-numeric prefix
                // shows an error and gives 0.
                int loc = data.IndexOf(countDelimiter, 0, StringComparison.Ordinal);
                if (loc <= 0)
                {
                    // Count not found!
                    return 0;
                }
                return System.Convert.ToInt32(data.Substring(0, loc));
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "GetRecordCount", e);
                return 0;
            }
        }

        public static string StripRecordCount(string data, string countDelimiter)
        {
            try
            {
                if (string.IsNullOrEmpty(countDelimiter)) return data;
                int len = countDelimiter.Length;
                // Returns everything after the first countDelimiter, so '3^abc' gives 'abc'. An
                // empty delimiter returns data unchanged, and a missing count, with the delimiter
                // absent or at position 0, returns null.
                int loc = data.IndexOf(countDelimiter);
                if (loc <= 0)
                {
                    // Count not found!
                    return null;
                }
                return data.Substring(loc + len);
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "StripRecordCount", e);
                return null;
            }
        }

        public static string StripEOFMarkers(string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data)) return data;
                // Keeps only the text before the first CRLF: 'abc\r\nxyz' gives 'abc', and text
                // without CRLF comes back unchanged.
                int loc = data.IndexOf(CRLF);
                if (loc < 0)
                {
                    // Nothing to do, just return
                    return data;
                }
                data = data.Substring(0, loc);
                return data;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "StripEOFMarkers", e);
                return null;
            }
        }

        /// <summary>
        /// Breaks data into records on recordDelimiter. With '|', 'a|b|' gives a and b, because an
        /// empty remainder after the last delimiter is not added, while '|a' gives '' and a. Data
        /// without the delimiter, including an empty string, comes back as one record.
        /// recordDelimiter is read before the try, so a null delimiter throws to the caller instead
        /// of showing a dialog.
        /// </summary>
        public static StringCollection SplitRecords(string data, string recordDelimiter)
        {
            var recordList = new StringCollection();
            var delLen = recordDelimiter.Length;
            try
            {
                var tmpData = data;
                int loc = tmpData.IndexOf(recordDelimiter);
                do
                {
                    // Check to see if there is more than one record
                    if (loc < 0)
                    {
                        // Only 1 record
                        recordList.Add(data);
                        break;
                    }
                    // Pull out the current record and add it to the record list
                    var record = tmpData.Substring(0, loc);
                    recordList.Add(record);
                    // Remove the current record from the buffer
                    tmpData = tmpData.Substring(loc + delLen);
                    //
                    // Start the process all over
                    loc = tmpData.IndexOf(recordDelimiter);
                    if (loc < 0)
                    {
                        // No other record delim found - see if there is more data in tmp
                        if (tmpData.Length > 0)
                        {
                            recordList.Add(tmpData);
                        }
                        break;
                    }
                } while (true);

                return recordList;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "SplitRecords", e);
                return null;
            }
        }

        public static string TrimAllCrLf(string hold)
        {
            try
            {
                // Removes every CR and every LF, not only pairs, so 'a\r\nb\nc' becomes 'abc'. A
                // null string shows an error dialog labelled FormatString and returns null.
                hold = hold.Replace(CRLF, "");
                hold = hold.Replace("\r", "");
                hold = hold.Replace("\n", "");
                return hold;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "FormatString", e);
                return null;
            }
        }

        public static string CenterPrintLine(string textToCenter, int lineWidth)
        {
            const string pad = " ";
            try
            {
                if (textToCenter == null) textToCenter = "";
                // Null becomes empty. Text already at or beyond lineWidth, or any text when the
                // width is not positive, is returned untouched and never truncated.
                if (lineWidth <= 0 || lineWidth <= textToCenter.Length) return textToCenter;

                int padAmount = lineWidth - textToCenter.Length;
                // The odd space goes on the right: 'abc' in width 10 leaves 7 spaces, split 3 on
                // the left and 4 on the right.
                var leftPad = padAmount/2;
                var rightPad = padAmount - leftPad;
                string leftPadding = MFunctions.RepeatStr(pad, leftPad);
                string rightPadding = MFunctions.RepeatStr(pad, rightPad);
                return leftPadding + textToCenter + rightPadding;
            }
            catch (Exception e1)
            {
                HandleError(MODULE_NAME, "CenterPrintLine", e1);
                return null;
            }
        }

        /// <summary>
        /// Appends space to the end (right side) of the string to match the given width
        /// </summary>
        public static string PadStringRight(string textToPad, int width)
        {
            const string pad = " ";

            try
            {
                if (textToPad == null) textToPad = "";
                // Returns early without padding when width is not positive or already met.
                // Example: 'ab' with width 5 gives 'ab' plus three spaces.
                if (width <= 0 || textToPad.Length >= width) return textToPad;
                int lenToPad = width - textToPad.Length;
                for (int i = 1; i <= lenToPad; i++)
                {
                    textToPad += pad;
                }
                return textToPad;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "PadStringRight", e);
                return null;
            }
        }

        public static string PadStringRight(string textToPad, int width, string pad)
        {
            try
            {
                if (textToPad == null) textToPad = "";
                // The early return comes before the pad checks, so an invalid pad raises an error
                // only when padding is actually needed.
                if (width <= 0 || textToPad.Length >= width) return textToPad;

                // pad must be exactly one non-whitespace character, so a space is rejected and
                // blanks need the overload without pad. Example: 'ab', 5, '*' gives 'ab***'.
                if (String.IsNullOrEmpty(pad) || pad.Trim().Length <= 0)
                {
                    throw new Exception("Pad character is required");
                }

                if (pad.Length > 1)
                {
                    throw new Exception("Pad character can only be one character in length");
                }

                int lenToPad = width - textToPad.Length;
                for (int i = 1; i <= lenToPad; i++)
                {
                    textToPad += pad;
                }
                return textToPad;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "PadStringRight", e);
                return null;
            }
        }

        /// <summary>
        /// Appends space to the left side of the string to match the given width
        /// </summary>
        public static string PadStringLeft(string textToPad, int width)
        {
            const string pad = " ";

            try
            {
                if (textToPad == null) textToPad = "";
                if (width <= 0 || textToPad.Length >= width) return textToPad;
                int lenToPad = width - textToPad.Length;
                for (int i = 1; i <= lenToPad; i++)
                {
                    // Prepends one space per missing column, right-aligning the text: '42' in
                    // width 5 gives three spaces then '42'.
                    textToPad = pad + textToPad;
                }
                return textToPad;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "PadStringLeft", e);
                return null;
            }
        }

        public static string PadStringLeft(string textToPad, int width, string pad)
        {
            try
            {
                if (textToPad == null) textToPad = "";
                if (width <= 0 || textToPad.Length >= width) return textToPad;

                if (String.IsNullOrEmpty(pad) || pad.Trim().Length <= 0)
                {
                    throw new Exception("Pad character is required");
                }

                if (pad.Length > 1)
                {
                    throw new Exception("Pad character can only be one character in length");
                }

                int lenToPad = width - textToPad.Length;
                for (int i = 1; i <= lenToPad; i++)
                {
                    // Same validation and ordering as the right-padding overload. Example: '7'
                    // with width 3 and pad '0' gives '007'.
                    textToPad = pad + textToPad;
                }
                return textToPad;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "PadStringLeft", e);
                return null;
            }
        }


        
        /// <summary>
        /// This method soley parses and passes lines of text (no pad, or line start/stop characteretics, just text) by 
        /// making sure that CRLFs are handled properly.
        /// </summary>
        public static StringCollection FormatPrintTextToLines(string textToFormat, int lineWidth)
        {
            var printLineList = new StringCollection();

            try
            {
                if (textToFormat == null) textToFormat = "";
                // Text that fits in lineWidth, or any text when lineWidth is not positive, comes
                // back as one line even if it contains CRLF.
                if (lineWidth <= 0 || textToFormat.Length <= lineWidth)
                {
                    printLineList.Add(textToFormat);
                    return printLineList;
                }

                string tempTextToFormat = textToFormat;

                do
                {
                    // A CRLF at the front of the remaining text becomes a line holding one space,
                    // so blank lines survive printing. CRLF is recognised only at that position,
                    // not inside a chunk.
                    if (tempTextToFormat.StartsWith(CRLF, StringComparison.Ordinal))
                    {
                        printLineList.Add(" ");
                        tempTextToFormat = tempTextToFormat.Substring(2);
                    }
                    else if (tempTextToFormat.Length >= lineWidth)
                    {
                        // Otherwise the next lineWidth characters become a line. Example with
                        // width 5: CRLF followed by 'abcde' gives ' ' and then 'abcde'.
                        string printLine = tempTextToFormat.Substring(0, lineWidth);
                        tempTextToFormat = tempTextToFormat.Length > lineWidth ? tempTextToFormat.Substring(lineWidth) : "";
                        printLineList.Add(printLine);
                    }
                    else
                    {
                        // A remainder shorter than lineWidth is the last line.
                        string printLine = tempTextToFormat;
                        printLineList.Add(printLine);
                        tempTextToFormat = "";
                    }
                } while (!string.IsNullOrEmpty(tempTextToFormat));

                return printLineList;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "FormatPrintTextToLines", e);
                return null;
            }
        }


        /// <summary>
        /// Looks up a code by its name. The eighth caret piece of the list holds
        /// semicolon-separated 'code:name' pairs, so for a piece '1:Left;2:Right', GetCode with
        /// 'Right' returns '2'. No match returns null.
        /// </summary>
        public static string GetCode(string delimitedCodeList, string codeName)
        {
            string delimiter = "^";
            string code = null;

            string codeBuffer;
            StringCollection records;
            try
            {
                // A null, empty or all-whitespace list returns null without a dialog.
                if (string.IsNullOrEmpty(delimitedCodeList) || string.IsNullOrEmpty(delimitedCodeList.Trim()))
                {
                    return null;
                }
                codeBuffer = MFunctions.Piece(delimitedCodeList, delimiter, 8);
                // ParseData is called without lastFieldCanBeBlank, so a trailing semicolon adds no
                // empty pair.
                records = ParseData(codeBuffer, ";", CRLF, false);
                for (int i = 0; i < records.Count; i++)
                {
                    StringCollection fields = ParseData(records[i], ":", CRLF, false);
                    // Each pair must contain a colon. A pair without one has no fields[1], so the
                    // index throws and the catch shows an error and returns null. The first
                    // matching pair wins, and the comparison is case-sensitive.
                    if (fields[1] == codeName)
                    {
                        code = fields[0];
                        break;
                    }
                }
                return code;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "GetCodeCode", e);
                return null;
            }
        }


        /// <summary>
        /// Reverse of GetCode: on the same list, GetCodeValue with '2' returns 'Right'.
        /// </summary>
        public static string GetCodeValue(string delimitedCodeList, string codeValue)
        {
            string delimiter = "^";
            string code = null;

            string codeBuffer;
            StringCollection records;
            try
            {
                if (string.IsNullOrEmpty(delimitedCodeList) || string.IsNullOrEmpty(delimitedCodeList.Trim()))
                {
                    return null;
                }
                codeBuffer = MFunctions.Piece(delimitedCodeList, delimiter, 8);
                records = ParseData(codeBuffer, ";", CRLF, false);
                for (int i = 0; i < records.Count; i++)
                {
                    StringCollection fields = ParseData(records[i], ":", CRLF, false);
                    if (fields[0] == codeValue)
                    {
                        code = fields[1];
                        break;
                    }
                }
                return code;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "GetCodeValue", e);
                return null;
            }
        }

        /// <summary>
        /// Returns the name of every pair in list order, so the example list gives Left and Right;
        /// a blank list gives null.
        /// </summary>
        public static StringCollection GetCodeValueList(string delimitedCodeList)
        {
            string delimiter = "^";

            var codeValueList = new StringCollection();

            string codeBuffer;
            StringCollection records;
            try
            {
                if (string.IsNullOrEmpty(delimitedCodeList) || string.IsNullOrEmpty(delimitedCodeList.Trim()))
                {
                    return null;
                }
                codeBuffer = MFunctions.Piece(delimitedCodeList, delimiter, 8);
                records = ParseData(codeBuffer, ";", CRLF, false);
                for (int i = 0; i < records.Count; i++)
                {
                    StringCollection fields = ParseData(records[i], ":", CRLF, false);
                    codeValueList.Add(fields[1]);
                }
                return codeValueList;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "GetCodeValueList", e);
                return null;
            }
        }

        public static string GetSite()
        {
            ICSS_Session session = null;
            ICSS_Site site = null;
            try
            {
                // A new CSS_ServerClass supplies the session, and the site service is found by
                // ProgID. If that service is not an ICSS_Site, site is null and reading Handle
                // throws into the catch. A Handle of 0 or less returns null instead of the name.
                session = new CSS_ServerClass().Session;
                site = session.FindServiceByProgID("CSS_Site.Site") as ICSS_Site;
                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (site.Handle <= 0) return null;

                return site.LongName;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "GetSite", e);
                return null;
            }
            finally
            {
                // Both COM references are released here, after a normal return, an early null
                // return or an error alike.
                if (session != null && Marshal.IsComObject(session))
                {
                    Marshal.ReleaseComObject(session);
                }
                if (site != null && Marshal.IsComObject(site))
                {
                    Marshal.ReleaseComObject(site);
                }
            }
        }


        /// <summary>
        /// Reads the electronic signature of the user in the given session. The session needs a
        /// SessionID above 0 and the user a Handle above 0; otherwise, or on any error, a dialog is
        /// shown and an empty string is returned. Only the User service is released here, because
        /// the session stays owned by the caller.
        /// </summary>
        private static string GetCurrentUserElectronicSignatureCode(ref ICSS_Session session)
        {
            ICSS_User user = null;
            try
            {
                if (session == null || session.SessionID <= 0)
                {
                    throw new Exception("Passed session object is invalid!");
                }
                // create User service object
                user = session.FindServiceByProgID("CSS_User.User") as ICSS_User;
                if (user.Handle <= 0)
                {
                    throw new Exception("User context not set");
                }
                return user.ESig;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "GetCurrentUserElectronicSignatureCode", e);
                return "";
            }
            finally
            {
                if (user != null && Marshal.IsComObject(user))
                {
                    Marshal.ReleaseComObject(user);
                }
            }
        }

        /// <summary>
        ///     Aligns strings in collection on the given character and pads each line to lineWidth.
        /// </summary>
        /// <param name="charToAlign"></param>
        /// <param name="collLinesToAlign"></param>
        /// <param name="lineWidth"></param>
        /// <returns></returns>
        public static StringCollection AlignChars(string charToAlign, StringCollection collLinesToAlign, int lineWidth)
        {
            var alignedLines = new StringCollection();
            int longestLineLen = -1;
            try
            {
                // An empty charToAlign returns the input collection itself, neither copied nor
                // padded.
                if (string.IsNullOrEmpty(charToAlign) || charToAlign.Length <= 0)
                {
                    return collLinesToAlign;
                }
                if (charToAlign.Length > 1)
                {
                    throw new Exception("Character to align cannot exceed 1 character");
                }
                if (collLinesToAlign == null || collLinesToAlign.Count == 0)
                {
                    throw new Exception("No data passed");
                }
                // Calculate out positions of passed characters          
                int[] loc = new int[collLinesToAlign.Count];
                string lineBeingProcessed;
                for (int i = 0; i < collLinesToAlign.Count; i++)
                {
                    lineBeingProcessed = collLinesToAlign[i];
                    // Positions are measured on the lines as passed. longestLineLen ends as the
                    // greatest position of the character, or -1 if no line contains it.
                    loc[i] = lineBeingProcessed.IndexOf(charToAlign, 0, StringComparison.Ordinal);
                    if (loc[i] > longestLineLen)
                    {
                        longestLineLen = loc[i];
                    }
                }
                string line;
                for (int i = 0; i < collLinesToAlign.Count; i++)
                {
                    lineBeingProcessed = collLinesToAlign[i].Trim();

                    // Lines whose character already sits at the greatest position, and lines
                    // without the character, are kept as they are after trimming; others get
                    // spaces in front. Example: 'a:1' and 'abc:2' give positions 1 and 3, so the
                    // first becomes two spaces followed by 'a:1'.
                    switch (loc[i] < longestLineLen)
                    {
                        case false:
                            line = lineBeingProcessed;
                            break;
                        default:
                        {
                            if (loc[i] < 0)
                            {
                                line = lineBeingProcessed;
                            }
                            else
                            {
                                int padSp = longestLineLen - loc[i];
                                string padString = MFunctions.RepeatStr(" ", padSp);
                                line = padString + lineBeingProcessed;
                            }
                            break;
                        }
                    }
                    alignedLines.Add(line);
                }
                for (int i = 0; i < alignedLines.Count; i++)
                {
                    // Each line is then right-padded with spaces to lineWidth, and longer lines
                    // are not cut. With width 6 the example lines end as '  a:1 ' and 'abc:2 '.
                    if (alignedLines[i].Length >= lineWidth) continue;
                    string pad = MFunctions.RepeatStr(" ", lineWidth - alignedLines[i].Length);
                    alignedLines[i] = alignedLines[i] + pad;
                }

                return alignedLines;
            }
            catch (Exception e)
            {
                // Errors from this method are reported under the name AlignLabels.
                HandleError(MODULE_NAME, "AlignLabels", e);
                return null;
            }
        }


        public static bool WriteStringCollectionToFile(StringCollection collectionToOutput, string strFileName, bool blOverWriteExistingFile)
        {
            try
            {
                // Validate caller input before doing any parsing
                if (collectionToOutput == null || !(collectionToOutput.Count > 0))
                {
                    throw new Exception("Input collection is null or empty");
                }
                // An existing file is deleted only when overwrite is allowed; otherwise the call
                // fails with a dialog and returns false. A null or empty collection is also
                // refused.
                if (File.Exists(strFileName))
                {
                    if (blOverWriteExistingFile)
                    {
                        File.Delete(strFileName);
                    }
                    else
                    {
                        throw new Exception("File '" + strFileName + "' already exists and overwrite is disabled");
                    }
                }
                // Open a file to write out to
                var outputFile = new StreamWriter(strFileName, false);
                foreach (string line in collectionToOutput)
                {
                    // WriteLine ends every line, the last included, with the platform newline;
                    // StreamWriter writes with its default UTF-8 encoding.
                    outputFile.WriteLine(line);
                }
                outputFile.Close();
                return true;
            }
            catch (Exception e)
            {
                HandleError(MODULE_NAME, "WriteStringCollectionToFile", e);
                return false;
            }
        }


        /// <summary>
        /// Every catch in this class goes through here. It shows a modal error box reading 'Error
        /// in Module.Procedure: message', and execution continues only after the user clicks OK.
        /// </summary>
        public static void HandleError(string strModuleName, string strProcedureName, Exception e1)
        {
            MessageBox.Show("Error in " + strModuleName + "." + strProcedureName + ": " + e1.Message, "Error Detected",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Same as the overload above, with the application name added in front of the module.
        /// </summary>
        public static void HandleError(string strApplicationName, string strModuleName, string strProcedureName, Exception e1)
        {
            MessageBox.Show("Error in Application '" + strApplicationName + "': " + strModuleName + "." + strProcedureName + ": " + e1.Message, "Error Detected",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
