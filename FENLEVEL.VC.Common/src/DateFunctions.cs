/*
 * Converts FileMan dates (numbers or strings shaped yyymmdd.hhmmss, where yyy is the year minus
 * 1700) to and from DateTime, and formats dates and ages for display. Most string and number entry
 * points go through FMDateToDate or FMStringToDate and then on to DefaultDateFormat or a format
 * string from the caller. DateTime.MinValue, held in NullDateTime, means "no date" throughout:
 * parsers return it on failure, and formatters turn it into an empty string or "0.0".
 */
using System;
using System.Windows.Forms;

namespace FENLEVEL.VC.Common
{
    ///  <summary>
    /// This module implements all the date to string, string to date functions. It
    /// is used any time the programmer must deal with dates, to make converting to Fileman
    /// dates and converting back again easier.
    ///  </summary>
    public static class DateFunctions
    {
        /// <summary>
        /// Module name passed to Utility.HandleError so reported errors show where they came from.
        /// </summary>
        const string MODULE_NAME = "DateFunctions";
        public const int FM_DATE_ONLY = 7;
        public const string FM_TIME1 = @"@hh:mm";
        public const string FM_TIME2 = @" hh:mm";
        public const string FM_DATE_LY2 = @"mmm dd,yy";
        public const string FM_DATE_LY4 = @"mmm dd,yyyy";
        public const string FM_DATE_SY2 = @"mm/dd/yy";
        public const string FM_DATE_SY4 = @"mm/dd/yyyy";
        public const string FM_DATE_LY2T1 = @"mmm dd,yy@hh:mm";
        public const string FM_DATE_LY4T1 = @"mmm dd,yyyy@hh:mm";
        public const string FM_DATE_LY2T2 = @"mmm dd,yy hh:mm";
        public const string FM_DATE_LY4T2 = @"mmm dd,yyyy hh:mm";
        /// <summary>
        /// Used by DefaultDateFormat for values that carry a time; FMTDATEONLY is used for values
        /// at exactly midnight.
        /// </summary>
        public const string FMTDATETIME = "dd-MMM-yyyy HH:mm";
        public const string FMTDATEONLY = "dd-MMM-yyyy";
        public const string FMTTIMEONLY = "HH:mm";

        /// <summary>
        /// Convert a fileman date to a visual basic date.
        /// If the string ends with ".24", interpret as 0 hours of the next day;
        /// </summary>     
        public static DateTime FMStringToDate(string s)
        {
            DateTime dt;

            try
            {   
                // A time of .24 means the midnight that ends the day; the date part plus one day
                // gives the next whole day, so 3030126.24 becomes 3030127 (27 Jan 2003 at 00:00)
                // and 3030131.24 becomes 3030201.
                if (s.EndsWith(".24")) // 24 hours (set to 0 hours of the next day) add case
                {
                            s = DateToFMDateStr(FMStringToDate(s.Substring(0, FM_DATE_ONLY)).AddDays(1));
                }
                // Characters 0-2 hold the year offset from 1700, 3-4 the month and 5-6 the day;
                // the '.' sits at index 7, so time digits start at index 8.
                dt = new DateTime(Convert.ToInt32(s.Substring(0, 3)) + 1700, Convert.ToInt32(s.Substring(3, 2)), Convert.ToInt32(s.Substring(5, 2)));
                // The fraction loses its trailing zeros, so a lone hour, minute or second digit is
                // padded here: "3030126.1" becomes "3030126.10" for 10:00, "3030126.103" becomes
                // "3030126.1030" for 10:30 and "3030126.10305" becomes "3030126.103050" for 10:30:50.
                if (s.Length > 8 && s.Length % 2 == 1)
                    s = s + "0"; //add minutes or seconds if needed
                
                if (s.Length >= 10)
                    dt = dt.AddHours(Convert.ToDouble(s.Substring(8, 2)));
                if (s.Length >= 12)
                    dt = dt.AddMinutes(Convert.ToDouble(s.Substring(10, 2)));
                if (s.Length >= 14)
                    dt = dt.AddSeconds(Convert.ToDouble(s.Substring(12, 2)));
            }
            catch
            {
                // Any parse or range failure, including null input, yields NullDateTime rather
                // than throwing.
                dt = NullDateTime;
            }
            return dt;
        }
        
        public static bool IsNullDate(DateTime dateTime)
        {
            try
            {
                // NullDateTime is default(DateTime), which equals DateTime.MinValue, so this test
                // matches the value every parser here returns on failure.
                return (dateTime == DateTime.MinValue);
            }
            finally
            {}
        }
        
        public static bool IsFMDateTime(string fmDate)
        {
            return !(MakeFMDateTime(fmDate) == -1);
        }

        public static double MakeFMDateTime(string fmDate)
        {
            // Input that cannot be read as a number becomes -1, the sentinel that IsFMDateTime
            // tests for.
            double result = Utility.StrToFloatDef(fmDate, -1.0);
            // The integer part must have exactly seven digits, the yyymmdd form: 3030126.1 passes,
            // while 303012 and 20030126 both become -1.
            if (result < 1000000.0 || result >= 10000000.0)
                result = -1.0;
            return result;
        }

        public static double DateToFMDate(DateTime dateTime)
        {
            if (IsNullDate(dateTime))
                return 0;
            // A value at exactly midnight is returned as the whole yyymmdd number with no
            // fraction.
            if (dateTime.CompareTo(dateTime.Date) == 0)
                return (dateTime.Year - 1700) * 10000 + dateTime.Month * 100 + dateTime.Day; 
            // Time is packed into the fraction at two digits per field: 10:30:25 on 26 Jan 2003
            // gives 3030126 + 0.10 + 0.0030 + 0.000025 = 3030126.103025.
            return (dateTime.Year - 1700) * 10000 + dateTime.Month * 100 + dateTime.Day +
                ((double)dateTime.Hour / 100) + ((double)dateTime.Minute / 10000) + ((double)dateTime.Second / 1000000);
        }

        /// <summary>
        /// Convert a visual basic datetime to a string with this format: 3030126.103025
        /// </summary>
        /// <returns>
        /// Converting 01/26/2003 10:30:25 AM to 3030126.103025
        /// </returns>
        public static string DateToFMDateStr(string date, bool includeTime)
        {
            if (date == null) return "0.0";
            if (date.Length == 0) return "0.0";
            try
            {
                // A month or day left at zero passes the check below, in line with FileMan's
                // imprecise dates, such as 3030100 for a month and year only.
                int m = 0, d = 0, y = 0;

                //for YYYY/M(D)/YYYY or M(D)/DD/YYYY or YYYY/DD/YYYY
                date = date.Trim();
                int slashPieces = MFunctions.PieceCount(date, "/");
                // Three slash pieces are month, day and year. The year keeps only its first four
                // characters, so a time written after it is ignored here.
                if (slashPieces == 3)
                {
                    m = Convert.ToInt16(MFunctions.Piece(date, "/", 1));
                    d = Convert.ToInt16(MFunctions.Piece(date, "/", 2));
                    y =  Convert.ToInt16(MFunctions.Piece(date, "/", 3).Substring(0,4)) - 1700;
                }
                else if (slashPieces == 2) //M(D)/YYYY
                {
                    // With only a month and a year there is no day or time, so time is forced off
                    // and the day stays 0: "1/2003" gives 3030100.
                    includeTime = false;
                    m = Convert.ToInt16(MFunctions.Piece(date, "/", 1));                   
                    y = Convert.ToInt16(MFunctions.Piece(date, "/", 2).Substring(0,4)) - 1700;
                }
                else if (slashPieces == 1) // YYYY
                {
                    includeTime = false;
                    // A bare year gives 3030000 for "2003".
                    y = Convert.ToInt16(date.Substring(0,4)) - 1700;
                }

                // The year must be later than 1700 so that the offset is positive; values out of
                // range fall through to "0.0".
                if (d >= 0 && d < 32 && m >= 0 && m < 13 && y > 0) //enough data to form a date
                {
                    int fmDate = y * 10000 + m * 100 + d;
                    if (includeTime)
                    {
                        // The time is read by DateTime.Parse from the whole input, so "01/26/2003
                        // 10:30:25" yields "3030126.103025", and a date with no time gets
                        // ".000000".
                        DateTime dtm = DateTime.Parse(date);
                        string t = dtm.ToString("HHmmss");
                        t = fmDate.ToString() + "." + t;
                        return t;
                    }
                    else
                        return fmDate.ToString();
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user in a message box, and the method then returns
                // "0.0".
                System.Windows.Forms.MessageBox.Show("DateFunctions DateToFMDateStr: " + ex.Message);
            }
            return "0.0";
        }

        /// <summary>
        /// Returns the fileman date string for the given datetime.
        /// </summary>
        /// <returns>yyymmdd.hhmmss</returns>
        public static string DateToFMDateStr(DateTime dateTime)
        {
            if (IsNullDate(dateTime))
                return "0.0";
            if (dateTime.CompareTo(dateTime.Date) == 0)
                return ((dateTime.Year - 1700) * 10000 + dateTime.Month * 100 + dateTime.Day).ToString();
            // Uses the same packing as DateToFMDate. double.ToString drops trailing zeros, so
            // 10:30:00 becomes "3030126.103", the short form that FMStringToDate pads back out.
            return ((dateTime.Year - 1700) * 10000 + dateTime.Month * 100 + dateTime.Day +
                    ((double)dateTime.Hour / 100) + ((double)dateTime.Minute / 10000) + ((double)dateTime.Second / 1000000)).ToString();
        }

        public static string DefaultDateFormat(string value)
        {
            // Goes through FMDateStrToDate, so null, empty or unreadable text formats as an empty
            // string.
            return DefaultDateFormat(FMDateStrToDate(value));
        }

        public static string DefaultDateFormat(DateTime dateTime)
        {
            if (IsNullDate(dateTime))
                return "";
            // Midnight values are shown without a time, for example 26-Jan-2003; all other values
            // add hours and minutes.
            if (dateTime.CompareTo(dateTime.Date) == 0)
                return dateTime.ToString(DateFunctions.FMTDATEONLY);
            return dateTime.ToString(DateFunctions.FMTDATETIME);
        }

        public static string DefaultDateFormat(double fmDate)
        {
            return DefaultDateFormat(FMDateToDate(fmDate));
        }

        public static string DefaultFMDateFormat(string fmDate)
        {
            return DefaultDateFormat(FMDateStrToDate(fmDate));
        }

        public static DateTime FMDateToDate(double fmDate)
        {
            DateTime dt;
           
            try
            {
                // The double's default text is sliced at the same positions as in FMStringToDate.
                // A value of 0, or any text too short to hold yyymmdd, throws inside the try and
                // gives NullDateTime.
                string d = fmDate.ToString();
                dt = new DateTime(Convert.ToInt32(d.Substring(0, 3)) + 1700, Convert.ToInt32(d.Substring(3, 2)), Convert.ToInt32(d.Substring(5, 2)));
                if (d.Length > 8 && d.Length % 2 == 1)
                    d = d + "0"; // trailing zeros were dropped: "3240115.103" is 10:30
                if (d.Length >= 10)
                    dt = dt.AddHours(Convert.ToDouble(d.Substring(8, 2)));
                if (d.Length >= 12)
                    dt = dt.AddMinutes(Convert.ToDouble(d.Substring(10, 2)));
                if (d.Length >= 14)
                    dt = dt.AddSeconds(Convert.ToDouble(d.Substring(12, 2)));
            }catch{
                dt = NullDateTime;
            }
            return dt;
        }
        public static string FMDateToFMDateStr(double fmDate)
        {
            // Zero is the empty FileMan value and becomes an empty string.
            if (fmDate == 0)
                return "";
            return fmDate.ToString();
        }

        public static string DateToStr(DateTime dateTime)
        {
            return DateToStr(dateTime, false);
        }

        public static string DateToStr(DateTime dateTime, bool fmFormat)
        {
            // fmFormat selects the FileMan text form instead of the dd-MMM-yyyy display form.
            if (fmFormat)
                return DateToFMDateStr(dateTime);
            return DefaultDateFormat(dateTime);
        }

        public static DateTime FMDateStrToDate(string fmDate)
        {
            try
            {
                if (fmDate == null)
                    return NullDateTime;
                if (fmDate.Length == 0)
                    return NullDateTime;
                // Unreadable text becomes 0, which FMDateToDate turns into NullDateTime.
                return FMDateToDate(Utility.StrToFloatDef (fmDate, 0)); }catch{
                return NullDateTime;
            }
        }

        public static double FMDateStrToFMDate(string fmDate)
        {
            // Unreadable text gives 0 here, not the -1 that MakeFMDateTime uses.
            return Utility.StrToFloatDef(fmDate, 0);
        }
        
        public static string FormatFMDate(string fmDate)
        {
            return DefaultFMDateFormat(fmDate);
        }

        public static string FormatFMDateTime(string format, double fmDateTime)
        {
            DateTime result;
            result = FMDateToDate(fmDateTime);
            // A value that cannot be converted yields "0.0" instead of formatted text.
            if (IsNullDate(result))
                return "0.0";
            return result.ToString(format);
        }

        public static string FormatFMDateTimeStr(string format, string fmDateTime)
        {
            string result = fmDateTime;
            // Text that is not a seven-digit FileMan value is returned unchanged, so callers can
            // pass dates that are already formatted straight through.
            if (IsFMDateTime(fmDateTime))
            {
                double tempFMDateTime = MakeFMDateTime(fmDateTime);
                result = FormatFMDateTime(format, tempFMDateTime);
            }
            return result;
        }
        
        /// <summary>
        /// Simple age formatting function
        /// </summary>
        /// <remarks>Returns 1 day, 2 days, 1 week, 2 weeks, 1 month, 2 months,
        /// 1 year, 2 years, etc.</remarks>
        public static string FormatAge(DateTime dob)
        {            
            if (IsNullDate(dob))
                return "";
            double value;
            int iValue;
            string unit;
            // Age is measured against the session host time, not the local clock.
            TimeSpan elapsedTime = VueCentric.Context.Session.HostDateTime.Subtract(dob);
            // Under 7 days counts days, under 28 days counts weeks, under a year counts 30-day
            // months, and anything longer counts 365.25-day years.
            if (elapsedTime.Days < 7) //days
            {
                value = elapsedTime.Days;
                unit = " day";
            }
            else if (elapsedTime.Days < 28) //weeks
            {
                value = elapsedTime.Days / 7.0;
                unit = " week";
            }
            else if (elapsedTime.Days < 365.25) //months
            {
                value = elapsedTime.Days / 30.0;
                unit = " month";
            }
            else //years
            {
                value = elapsedTime.Days / 365.25;
                unit = " year";
            }

            // Math.Round rounds halves to even: 45 days is 1.5 months and shows "2 months", 10
            // days is 1.43 weeks and shows "1 week", and 400 days shows "1 year".
            iValue = Convert.ToInt16(Math.Round(value));
            // Every count except 1 is plural, including "0 days" for a birth less than a day
            // before the host time.
            if ((iValue != 1) && (unit.Length > 0))
                unit += "s";
            return iValue.ToString() + unit;
        }

        public static string FormatAge(double birthFMDate)
        {
            return FormatAge(FMDateToDate(birthFMDate));
        }

        public static string FormatAge(string birthFMDate)
        {
            return FormatAge(FMDateStrToDate(birthFMDate));
        }

        public static DateTime HL7DateToDate(string hL7Date)
        {
            DateTime result;
            try
            {
                // Reads the compact HL7 form, digits only (YYYY[MM[DD[HH[MM[SS]]]]]), else whatever
                // DateTime.Parse accepts in the current culture; any failure returns NullDateTime.
                if (!DateTime.TryParseExact(hL7Date, new[] { "yyyyMMddHHmmss", "yyyyMMddHHmm", "yyyyMMddHH", "yyyyMMdd", "yyyyMM", "yyyy" },
                        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                    result = DateTime.Parse(hL7Date);
            }
            catch
            {
                return NullDateTime;
            }
            return result;
        }

        public static DateTime HODateToDate(string hODate)
        {
            DateTime result;
            try
            {
                // The first comma piece is a day count, moved by a fixed offset into an OLE
                // Automation date.
                result = DateTime.FromOADate(Convert.ToDouble(MFunctions.Piece(hODate, ",")) - 21548);
                string extra = MFunctions.Piece(hODate, ",", 2);
                // The second piece counts seconds after midnight and is added as a fraction of a
                // day, so 3600 gives 01:00.
                if (extra.Length > 0)
                    result = result.Date.AddDays(Convert.ToDouble(extra) / 86400);
            }
            catch
            {
                result = NullDateTime;
            }
            return result;
        }

        public static string NormalizeDate(string date, bool includeTime = false)
        {
            if (date == null) return "";
            if (date.Length == 0) return "";
            DateTime dtValue;
            // Values shaped like a FileMan date take the numeric branch, and everything else is
            // parsed as ordinary text.
            if (date.Length == FM_DATE_ONLY || (date.Length > FM_DATE_ONLY && date[FM_DATE_ONLY] == '.'))
            {
                dtValue = FMStringToDate(date);
                if (IsNullDate(dtValue)) return "";
            }
            else
            {
                // The '@' that FileMan text puts between date and time is mapped to a space so
                // that DateTime.TryParse can read text such as "Jan 26,2003@10:30".
                date = MFunctions.Xlate(date, "@", " ");
                // Text that cannot be parsed gives an empty string instead of an exception.
                if (!DateTime.TryParse(date, out dtValue))
                    return "";
            }

            if (includeTime)
                return dtValue.ToString("MM/dd/yyyy HH:mm");

            return dtValue.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// default(DateTime), equal to DateTime.MinValue; every parser here returns it to mean "no
        /// date".
        /// </summary>
        public static DateTime NullDateTime = new DateTime();

        public static bool IsDayMonthYearDate(string item, ref DateTime dateTime)
        {
            int month = 0;
            try
            {
                System.Globalization.DateTimeFormatInfo dti = new System.Globalization.DateTimeFormatInfo();
                int i = 1;
                // Expects text such as "26-Jan-2003": the second '-' piece is matched against the
                // abbreviated month names of a new DateTimeFormatInfo, which are the invariant
                // English names.
                string monthName = MFunctions.Piece(item, "-", 2);
                foreach (string name in dti.AbbreviatedMonthNames)
                {
                    if (name == monthName)
                    {
                        month = i;
                        break;
                    }
                    i++;
                }
                // Only a recognised month carries on; otherwise, or if any step throws, the method
                // returns false.
                if (month > 0)
                {
                    string datePart = MFunctions.Piece(item, " ");
                    // Anything after the first space is treated as a time and added to the date as
                    // milliseconds.
                    string timePart = MFunctions.Piece(item, " ", 2, 99);
                    int days = Utility.StrToIntDef(MFunctions.Piece(datePart, "-"), 0);
                    int year = Utility.StrToIntDef(MFunctions.Piece(datePart, "-", 3), 0);
                    dateTime = new DateTime(year, month, days);
                    if (timePart.Length > 0)
                        dateTime = dateTime.Date.AddMilliseconds(Convert.ToDouble(timePart));
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        public static bool IsDate(string dateTimeS, ref DateTime dateTime)
        {
            // Any result other than NullDateTime counts as a date. Text TryParse can't read (null
            // included) leaves NullDateTime and falls back to IsDayMonthYearDate.
            DateTime.TryParse(dateTimeS, out dateTime);
            if (dateTime.CompareTo(NullDateTime) != 0)
                return true;
            return IsDayMonthYearDate(dateTimeS, ref dateTime);
        }

        public static bool IsDate(string date)
        {
            try
            {
                // Null, empty and whitespace-only input is rejected before any parsing.
                if (string.IsNullOrEmpty(date) || string.IsNullOrEmpty(date.Trim()))
                    return false;
                // Success depends only on whether Convert.ToDateTime throws; the parsed value is
                // discarded.
                DateTime dt = Convert.ToDateTime(date);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets month as text from number. Returns null on the invalid argument.
        /// </summary>
        /// <param name="monthNumber">The month number.</param>
        /// <returns>The month text.</returns>
        public static string MonthText(int monthNumber)
        {
            try
            {
                // Numbers outside 1 to 12 return null before the switch is reached.
                if (monthNumber < 1 || monthNumber > 12)
                {
                    return null;
                }

                switch (monthNumber)
                {
                    case 1:
                        return "JANUARY";
                    case 2:
                        return "FEBRUARY";
                    case 3:
                        return "MARCH";
                    case 4:
                        return "APRIL";
                    case 5:
                        return "MAY";
                    case 6:
                        return "JUNE";
                    case 7:
                        return "JULY";
                    case 8:
                        return "AUGUST";
                    case 9:
                        return "SEPTEMBER";
                    case 10:
                        return "OCTOBER";
                    case 11:
                        return "NOVEMBER";
                    case 12:
                        return "DECEMBER";
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleError(MODULE_NAME, "MonthText", ex);
                return null;
            }
        }

        /// <summary>
        /// Sets Month Number from the Month Text.
        /// </summary>
        /// <param name="monthText">The month text.</param>
        /// <returns>The month number.</returns>
        public static int MonthNumber(string monthText)
        {
            if (string.IsNullOrEmpty(monthText)) return 0;
            try
            {
                // Only the first three letters count after upper-casing and trimming, so "january"
                // and "Jan." both give 1. Text shorter than three characters makes Substring
                // throw; the error is reported through Utility.HandleError and the result is 0.
                string monthUp = monthText.ToUpper().Trim().Substring(0, 3);

                switch (monthUp)
                {
                    case ("JAN"):
                        return 1;
                    case ("FEB"):
                        return 2;
                    case ("MAR"):
                        return 3;
                    case ("APR"):
                        return 4;
                    case ("MAY"):
                        return 5;
                    case ("JUN"):
                        return 6;
                    case ("JUL"):
                        return 7;
                    case ("AUG"):
                        return 8;
                    case ("SEP"):
                        return 9;
                    case ("OCT"):
                        return 10;
                    case ("NOV"):
                        return 11;
                    case ("DEC"):
                        return 12;
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleError(MODULE_NAME, "MonthNumber", ex);
                return 0;
            }
        }

    }
}
