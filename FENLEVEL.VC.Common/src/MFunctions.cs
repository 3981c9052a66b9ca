/*
 * Emulates the string functions of a hierarchical-database language and builds parameter strings
 * for calls into the record system. Piece is the core: IndexOfPiece, SetPiece and the sort all
 * extract delimited fields through it. SetPiece also uses PieceCount and RepeatStr. The two Format
 * methods turn names and values into quoted-subscript strings through BuildSubscript. On bad input
 * they show an error and return null instead of throwing. SortByPiece must run before QuickSort,
 * because it stores the delimiter, piece number and case flag in static fields that CompareByPiece
 * reads.
 */
using System;
using System.Text;

namespace FENLEVEL.VC.Common
{
    // Function and subroutine emulations and helper functions
    public class MFunctions
    {
        private const string MODULENAME = "MFunctions";

        #region Structures

        // This structure defines the format expected in the MUMPS
        // A Mumps routine with this input expects the ParameterNames array to contain the Mumps variable names used in front of the = sign
        // eg. d SetParms^VCFLOGIN(,VCL,VCF,VCP,VCD,DUZ2) This next array would contain VCL,VCF,VCP, VCP and DUZ2
        // Each parameter has a corresponding entry in the subscript array (in the reference to (Params[0], Params[1] in .net)
        public struct MumpsParameterArray_Structure
        {
            public object[] ParameterNames; // this is an optional fields that can be used for relating the values back
            // but it is also used to determine the number of values needed in the next field
            public object[] ParameterValues;
        }

        // This structure defines the format expected in the MUMPS with a subscripted parameter array
        // A Mumps routine with this input expects the ParameterNames array to contain the Mumps variable names used in front of the = sign
        // eg. D SETMSGS^VCFLOGIN(VCL,VAWRK("MSG",0)) This next array would contain VCL and VAWRK("MSG",0)
        public struct MumpsSubscriptedParameterArray_Structure
        {
            public string ParameterName;
            /// <summary>
            /// Each value becomes one element of the formatted array, subscripted by its 1-based
            /// position under ParameterName.
            /// </summary>
            public object[] ParameterValues;
        }
        #endregion

        // Functionality for the static delimiter of the Piece function
        public static string gDelim;
        /// <summary>
        /// Piece number used by CompareByPiece. It is set only by SortByPiece and shared by all
        /// callers.
        /// </summary>
        private static int _pieceNum;
        /// <summary>
        /// Read by CompareStrings. When false, comparisons ignore case.
        /// </summary>
        private static bool _caseSensitive;

        #region VA STYLE FUNCTIONS

        /// <summary>
        /// Sentinel for SetPiece's last argument, meaning "same as first", so only one piece is
        /// replaced.
        /// </summary>
        public static int NoVal = int.MinValue;
        public static string U = "^";

        // " "^" " FORMAT1
        public static string[] FormatSubscriptedParameterArray(string parmName, string[] parmValues)
        {
            // Any validation failure is caught below, shown to the user, and turned into a null
            // return, so callers must check for null.
            try
            {
                if (string.IsNullOrEmpty(parmName))
                {
                    throw new Exception("Parameter name is missing or invalid");
                }

                if (parmValues == null || parmValues.GetUpperBound(0) < 0)
                {
                    throw new Exception("Parameter values are missing or invalid");
                }

                // Builds one output element per value. For example, "VCL" with values {"a","b"}
                // gives "\"VCL\",1,0" + \x01 + "a" and "\"VCL\",2,0" + \x01 + "b".
                string[] parms = new string[parmValues.GetUpperBound(0) + 1];
                for (int ndx = 0; ndx <= parmValues.GetUpperBound(0); ndx++)
                {
                    string subinc = "," + (ndx + 1).ToString().Trim() + ",0";
                    parms[ndx] = BuildSubscript(parmName) + subinc + "\x01" + parmValues[ndx];
                }

                return parms;
            }
            catch (Exception ex)
            {
                Utility.ShowError("MFunctions: FormatSubscriptedParameterArray: " + ex.Message);
                return null;
            }
        }

        // " "^" " FORMAT2
        public static object[] FormatParameterArray(MumpsParameterArray_Structure Params)
        {
            try
            {
                // Names and values must both be non-empty and of equal length. Otherwise the catch
                // block reports the message and the method returns null.
                if (Params.ParameterNames == null || Params.ParameterNames.GetUpperBound(0) < 0)
                {
                    throw new Exception("No parameter names were passed");
                }

                if (Params.ParameterValues == null || Params.ParameterValues.GetUpperBound(0) < 0)
                {
                    throw new Exception("No parameter values were passed");
                }

                if (Params.ParameterNames.GetUpperBound(0) != Params.ParameterValues.GetUpperBound(0))
                {
                    throw new Exception("The number of parameter names do not match the number of parameter values");
                }

                string[] parms = new string[Params.ParameterNames.GetUpperBound(0) + 1];

                for (int ndx = 0; ndx <= Params.ParameterNames.GetUpperBound(0); ndx++)
                {
                    // Each element is the quoted name, a \x01 separator, then the value. A null
                    // value concatenates as an empty string.
                    parms[ndx] = BuildSubscript(Params.ParameterNames[ndx]) + "\x01" + Params.ParameterValues[ndx];
                }

                return parms;
            }
            catch (Exception ex)
            {
                Utility.ShowError("MFunctions: FormatParameterArray: " + ex.Message);
                return null;
            }
        }

        // Return subscript with proper formatting
        public static string BuildSubscript(params object[] subscript)
        {
            string SubVar = "";
            string Comma = "";

            // An empty subscript list or a null array yields an empty string. An empty element
            // throws, since a quoted empty subscript is rejected.
            if (subscript == null) return SubVar;

            for (int i = subscript.GetLowerBound(0); (i <= subscript.GetUpperBound(0)); i++)
            {
                string Sub = subscript[i].ToString();
                if (Sub.Length == 0) throw new ArgumentException("Null subscript");
                // Each subscript is wrapped in double quotes and joined with commas, so
                // ("VAWRK","MSG") becomes "VAWRK","MSG".
                SubVar = SubVar + Comma + "\"" + Sub + "\"";
                Comma = ",";
            }

            return SubVar;
        }

        // replacement for $LF which is indexed from 0 not 1
        public static int IndexOfPiece(string value, string delimiter, string[] data, int pieceNum, bool useCase)
        {
            int index;
            index = -1;

            if (data == null)
                return index;

            for (int i = 0; i < data.Length; i++)
            {
                // Compares only the requested piece of each element, ordinally, with or without
                // case. The loop stops at the first match, so duplicates return the lowest index.
                if ((useCase && (string.Compare(Piece(data[i], delimiter, pieceNum), value, StringComparison.Ordinal) == 0)) || (!useCase && (string.Compare(Piece(data[i], delimiter, pieceNum), value, StringComparison.OrdinalIgnoreCase) == 0)))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        public static string Piece(string source, string delimiter)
        {
            // Defaults to the first piece.
            return Piece(source, delimiter, 1, 1);
        }

        public static string Piece(string source, string delimiter, int start)
        {
            // A single piece: start and end are the same.
            return Piece(source, delimiter, start, start);
        }

        public static string Piece(string source, string delimiter, int start, int end)
        {
            if (string.IsNullOrEmpty(source)) return "";
            if (string.IsNullOrEmpty(delimiter)) return "";
            // Pieces are numbered from 1. A reversed range or a start below 1 returns an empty
            // string instead of throwing.
            if ((start > end) || (start < 1) || (delimiter.Length == 0) || (source.Length == 0)) return "";

            //Some work to find a better function to emulate the MUMPS $PIECE function
            //http://www.a1vbcode.com/scripting-c-sharp.asp?key=manual-split-function
            //Good discussion here: http://stackoverflow.com/questions/1047771/c-sharp-better-equivalent-to-vbs-split-function
            //http://stackoverflow.com/questions/17806314/split-strings-by-char-array
            //http://stackoverflow.com/questions/3878369/why-are-the-limits-on-c-sharp-string-split-so-low

            int delimLen, posStart, posEnd, curStart, curEnd;

            // The number of characters in the delimiter string
            delimLen = delimiter.Length;

            posStart = 0; // Start of piece
            posEnd = source.Length; // End of piece

            // Starts one delimiter-length before 0, so the first IndexOf search begins at position
            // 0.
            curStart = -delimLen;

            // Search to the starting position
            for (int curPos = 1; curPos < start; curPos++)
            {
                // Skips start-1 delimiters. If the source has fewer pieces than start, the piece
                // does not exist and "" is returned.
                curStart = source.IndexOf(delimiter, curStart + delimLen, StringComparison.Ordinal);
                if (curStart < 0) return "";
                posStart = curStart + delimLen; // Start of the piece
            }

            // Search through piece end
            for (int curPos = start; curPos <= end; curPos++)
            {
                // Advances one delimiter per piece through end. Running out of delimiters means
                // the range extends to the end of the source. This is why a large end such as
                // int.MaxValue returns everything from start onward.
                curEnd = source.IndexOf(delimiter, curStart + delimLen, StringComparison.Ordinal);
                if (curEnd < 0)
                {
                    posEnd = source.Length; // last piece
                    break;
                }
                posEnd = curEnd; // End end of the piece
                curStart = curEnd;
            }

            // Trace for "A^B^C", "^", 2, 3. The first loop finds "^" at 1, so posStart is 2. The
            // second loop finds "^" at 3, then no more, so posEnd is 5. The result is "B^C".
            return source.Substring(posStart, posEnd - posStart);
        }

        // $LENGTH(X,Y) -> PieceCount(x,y)
        public static int PieceCount(string source, string delimiter)
        {
            if (source == null) return 0;
            if (delimiter == null) return 0;
            if (delimiter.Length == 0) return 0;
            if (source.Length == 0) return 0;

            // Splitting it into an array of strings
            string[] separators = { delimiter };
            // Split treats the whole delimiter as the separator, as Piece does, and the 10000
            // limit caps the count. "A^B^C" gives 3, and "A^" gives 2 because the trailing empty
            // piece counts.
            string[] pieces = source.Split(separators, 10000, StringSplitOptions.None);
            return pieces.Length;
        }

        // $R(X,N) -> RepeatStr(x,n)
        public static string RepeatStr(string source, int count)
        {
            string result = "";

            // A count of zero or less returns an empty string.
            for (int i = 1; i <= count; i++) result = result + source;
            return result;
        }

        // Set a piece without changing any other pieces
        // n.b. Since the source string is passed by reference, its contents are changed when the string value goes out of scope
        public static void SetPiece(ref string source, string delimiter, string value, int first = 0, int last = 0)
        {
            // A last of NoVal or 0 (not given) collapses the range to the single piece first.
            if (last == NoVal || last == 0) last = first;
            if (first < 1) first = 1;
            if (first > last) return;
            // s1 holds the pieces before the target and s2 the pieces after it. Everything between
            // them is replaced by value.
            string s1 = Piece(source, delimiter, 1, first - 1);
            string s2 = Piece(source, delimiter, last + 1, int.MaxValue);
            // Pads with delimiters when the source has too few pieces. Setting piece 3 of "A"
            // gives 3-1=2 delimiters, so the result is "A^^X". Replacing piece 2 of "A^B^C" gives
            // "A^X^C".
            int count = first - Math.Max(PieceCount(s1, delimiter), 1);
            if (PieceCount(source, delimiter) > last)
                s2 = delimiter + s2; // Insert before
            source = s1 + RepeatStr(delimiter, count) + value + s2;
        }

        // Replaces the occurrences of each character of an "old" string in a "source" string by the corresponding character of a "new" string.
        // If the "new" string is shorter than the "old" string, characters of the "source" string that occur in the "old" string, but which have no corresponding character in the "new"
        // string, are deleted. If second parameter is skipped, all characters of the "old" string will be deleted.
        // This function is CASE SENSITIVE
        public static string Xlate(string source, string from, string to = "")
        {
            if (string.IsNullOrEmpty(source)) return "";
            if (string.IsNullOrEmpty(from)) return "";
            if (to == null) to = "";

            StringBuilder SourceSb = new StringBuilder(source);
            for (int z = 0; z < SourceSb.Length; z++)
            {
                // Looks up the character's position in from. The first occurrence wins if from
                // repeats a character.
                int index = from.IndexOf(SourceSb[z], 0);
                if (index > -1)  // if it found the index of the from char (source above)
                {
                    if (index < to.Length) SourceSb[z] = to[index]; // if there is a matching "to" character, replace it, otherwise remove...
                    else SourceSb.Remove(z--, 1);
                }
            }

            return SourceSb.ToString();
        }

        public static int CompareStrings(string val1, string val2)
        {
            // Uses the culture-sensitive string.Compare overload, ignoring case unless SortByPiece
            // set case sensitivity.
            return string.Compare(val1, val2, !_caseSensitive);
        }

        public static int CompareByPiece(int index1, int index2, string[] list)
        {
            if (list == null) return 0;
            // Compares elements by index, using only the piece selected by the static delimiter
            // and piece number.
            return CompareStrings(Piece(list[index1], gDelim, _pieceNum), Piece(list[index2], gDelim, _pieceNum));
        }

        public static void QuickSort(int left, int right, string[] list)
        {
            int i, j;

            do
            {
                i = left;// 1st Item
                j = right;// last Item

                // The pivot is held as an index, x, not a value. Comparisons always read list[x]
                // again.
                int x = (left + right) >> 1;

                // Sort the item 1-10 and provide the middle position (5)
                // When it does the compare 1st item vs X it compares item 1 to item 5 (the middle item), then sets that item (5) as x

                do
                {
                    while (CompareByPiece(i, x, list) < 0) i++;
                    while (CompareByPiece(j, x, list) > 0) j--;
                    if (i <= j)
                    {
                        string tmp = list[i];
                        list[i] = list[j];
                        list[j] = tmp;
                        // Because the pivot is tracked by position, a swap that moves the pivot
                        // element must move x with it. Otherwise later comparisons would use the
                        // wrong value.
                        if (x == i)
                            x = j;
                        else if (x == j)
                            x = i;

                        i++;
                        j--;
                    }
                } while (i <= j);

                // Recurses into the left partition and loops over the right one by resetting left,
                // instead of making two recursive calls.
                if (left < j) QuickSort(left, j, list);
                left = i;

            } while (i < right);
        }

        /// <summary>
        /// SortByPiece(.arr,<delimiter>,<piece number>,<0: case insensitive;1: case sensitive>)
        /// </summary>
        /// <param name="list">Array of strings to be sorted</param>
        /// <param name="delimiter"></param>
        /// <param name="pieceNum">Piece# within an element of the array by which one wants to order the array</param>
        /// <param name="caseSensitive"></param>
        public static void SortByPiece(string[] list, string delimiter, int pieceNum, bool caseSensitive = false)
        {
            if (list == null) return;
            if (list.Length <= 1) return;

            // These statics are read by CompareByPiece throughout the sort and are not reset
            // afterwards.
            _caseSensitive = caseSensitive;
            gDelim = delimiter;
            _pieceNum = pieceNum;

            // Sorts in place. Elements with equal pieces may change their relative order.
            QuickSort(0, list.Length - 1, list);
        }

        #endregion


    }
}
