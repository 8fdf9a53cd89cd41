/*
 * Records, in an INI file, the last date an exception type was seen, and reports whether that date
 * falls within a set number of days. The shared Instance is created on first access and reads its
 * file path from TOAD_FrameworkInfomation.IniFilePath. SetExceptionDate writes the stamp and
 * GetExceptionDate reads it back. AccessDateWithinInterval builds on GetExceptionDate. Read and
 * write failures are logged, never thrown.
 */
using System;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    public class ExceptionRecorder
    {
        /// <summary>
        /// Backing field for Instance. Because it is public it can be replaced, and setting it to
        /// null makes the next Instance access build a new recorder.
        /// </summary>
        public static ExceptionRecorder instance;

        public static ExceptionRecorder Instance
        {
            get { return instance ?? (instance = new ExceptionRecorder()); }
        }

        /// <summary>
        /// Number of days AccessDateWithinInterval allows. The constructor sets it to 7.
        /// </summary>
        public int Interval { get; set; }

        public string FilePath { get; set; }

        readonly IniFile inifile;

        public ExceptionRecorder()
        {
            inifile = new IniFile();

            FilePath = TOAD_FrameworkInfomation.IniFilePath;
            Interval = 7; 
        }

        public void SetExceptionDate(Type expType)
        {
            SetExceptionDate(expType.Name);
        }

        public void SetExceptionDate(string expType)
        {
            try
            {
                // The section is always this class's name and the key is the given name, so a
                // later call for the same name overwrites the earlier stamp. The value is the
                // Base64 of the current-culture date string.
                inifile.IniWriteValue(typeof (ExceptionRecorder).Name, expType,
                    BizFunction.EncodeBase64(DateTime.Now.ToString()), FilePath);
            }
            catch (Exception e)
            {
                Logger.Writer.Error(e.ToString());
            }
        }

        public DateTime? GetExceptionDate(Type expType)
        {
            return GetExceptionDate(expType.Name);
        }

        public DateTime? GetExceptionDate(string expType)
        {
            try
            {
                DateTime date;

                // Null results when the key is absent, the decoded text is not a date in the
                // current culture's format, or reading throws.
                if (
                    DateTime.TryParse(
                        BizFunction.DecodeBase64(inifile.IniReadValue(typeof (ExceptionRecorder).Name, expType, FilePath)),
                        out date))
                {
                    return date;
                }
            }
            catch (Exception e)
            {
                Logger.Writer.Error(e.ToString());
            }
            return null;
        }

        public bool AccessDateWithinInterval(Type expType)
        {
            return AccessDateWithinInterval(expType.Name);
        }

        public bool AccessDateWithinInterval(string message)
        {
            DateTime? exceptionDate = GetExceptionDate(message);
            if (exceptionDate == null)
                return false;

            DateTime now = DateTime.Now;
            DateTime value = exceptionDate.Value;
            // Only calendar dates are compared. With Interval 7, a stamp from the 1st gives true
            // through the 8th (7 days is not more than 7) and false from the 9th. A missing stamp
            // gives false.
            return (now.Date - value.Date) > new TimeSpan(Interval, 0, 0, 0) ? false : true;
        }
    }
}
