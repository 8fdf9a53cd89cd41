/*
 * Provides one process-wide logger that wraps each message in LogData, drops it if it is below a
 * minimum LogLevel, and hands it to a replaceable output delegate. By default that delegate prints
 * to the console and appends to a per-day text file. Every level method ends in output, which
 * holds the _sync lock, so writes and changes to level, file and delegate are serialized. ReadLog
 * reads the same file back, keeps only Operate-level lines, takes an optional colour from each,
 * and returns them newest first.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using IXTATIX.Client.Common;
using System.Collections.ObjectModel;

namespace IXTATIX.Client.Log
{
    public sealed class Logger
    {
        /// <summary>
        /// Volatile because the getters and the early level checks read these fields without taking
        /// _sync.
        /// </summary>
        private volatile string _file;
        private volatile LogLevel _level;
        private Action<LogData, string> _output;
        private readonly object _sync;

        // Singleton
        private static Logger _logwriter = null;
        private static readonly object _mutex = new object();
        public static Logger Writer
        {
            get
            {
                // Double-checked locking creates the instance once. The file name is fixed on
                // first access from that day's date, so a process running past midnight keeps
                // writing to the earlier day's file. LogPath is joined with no separator added.
                if (_logwriter == null)
                {
                    lock (_mutex)
                    {
                        if (_logwriter == null)
                        {
                            _logwriter = new Logger(LogLevel.Operate, TOAD_FrameworkInfomation.LogPath + "log" + DateTime.Now.ToString("yyyyMMdd") + ".txt", null);
                        }
                    }
                }
                return _logwriter;
            }
        }

        // constructor and setter/getter serve as property behaviors
        private Logger() : this(LogLevel.Error) { }
        private Logger(LogLevel level) : this(level, null, null) { }

        // for testing/overridding
        private Logger(LogLevel level, string file, Action<LogData, string> output)
        {
            _level  = level;
            _file   = file;
            // A null delegate falls back to the built-in console-and-file writer, so _output is
            // never null after construction.
            _output = output ?? Logger_Output;
            _sync   = new object();
        }



        public string File 
        { 
            get { return _file; } 
            set { lock (_sync) { _file = value; } }
        }

        public LogLevel Level 
        { 
            get { return _level; } 
            set 
            {
                lock (_sync) //Logger 已被设置为： {0} 日志级别
                {
                    _level = value;
                    // Warn runs inside the lock. This works because C# locks are re-entrant on the
                    // same thread. If the new level is above Warn, this notice is itself dropped.
                    Warn(string.Format(Message.Logger_Level, _level.ToString()));
                }
            } 
        }

        public Action<LogData, string> Output 
        { 
            get { return _output; } 
            set { lock (_sync) { _output = value ?? Logger_Output; Warn(Message.Logger_OutPut); } } 
        }

        private void Logger_Output(LogData logdata, string sourcefile)
        {
            string logmsg = logdata.ToString();
            Console.WriteLine(logmsg);

            // With a null or empty file path, messages go only to the console.
            if (sourcefile != null && sourcefile.Length > 0)
            {
                WriteFile(logmsg, sourcefile);
            }
        }

        // Write to a file
        private void WriteFile(string message, string path)
        {
            // Each message opens the file in append mode and closes it again, so nothing stays
            // buffered between calls.
            using (var streamWriter = new StreamWriter(path, true, Encoding.UTF8))
            using (var textWriter = TextWriter.Synchronized(streamWriter))
                textWriter.WriteLine(message);
        }

        private void output(string message, LogLevel level, string displayColour = "#FF555555 ")
        {
            lock (_sync)
            {
                // Messages below the current level are dropped here as well. This is the only
                // filter for Fatal and Log, which make no check of their own.
                if (_level > level) return;

                LogData d = null;
                try
                {
                    // Frame 2 skips output and the public method that called it, so the recorded
                    // frame is the caller of Debug, Info, Log and the others.
                    d = new LogData(level, new StackFrame(2, true), message, displayColour);
                    _output(d, _file);
                }
                catch (Exception e)
                {                    
                    // A failing output delegate or file write is not rethrown. It is reported to
                    // the console as Fatal, with the exception message and this method's frame.
                    d = new LogData(LogLevel.Fatal, new StackFrame(0, true), e.Message, displayColour);
                    Console.WriteLine(d.ToString());
                }
            }
        }




        public void Debug(string message)
        {
            // The early checks here and in the other level methods avoid taking the lock for
            // messages that would be dropped anyway.
            if (_level > LogLevel.Debug) return;
            output(message, LogLevel.Debug);
        }

        public void Error(string message)
        {
            if (_level > LogLevel.Error) return;
            output(message, LogLevel.Error);
        }

        public void Fatal(string message)
        {
            output(message, LogLevel.Fatal);
        }

        public void Info(string message)
        {
            if (_level > LogLevel.Info) return;
            output(message, LogLevel.Info);
        }

        public void Trace(string message)
        {
            if (_level > LogLevel.Trace) return;
            output(message, LogLevel.Trace);
        }

        public void Warn(string message)
        {
            if (_level > LogLevel.Warn) return;
            output(message, LogLevel.Warn);
        }

        //Operate
        public void Operate(string message,string displayColour = "#FF555555 ")
        {
            if (_level > LogLevel.Operate) return;
            output(message, LogLevel.Operate, displayColour);
        }

        public void Log(string message, LogLevel loglevel, string displayColour = "#FF555555 ")
        {
            output(message, loglevel, displayColour);           
        }

        /// <summary>
        /// 读取日志
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DisPlayLogData> ReadLog()
        {
            lock (_sync)
            {
                ObservableCollection<DisPlayLogData> dataList = new ObservableCollection<DisPlayLogData>();
                try
                {                    
                    // FileShare.ReadWrite lets the file be read while it is open for writing
                    // elsewhere. A null path or a missing file lands in the empty catch, which
                    // returns an empty list.
                    using (StreamReader reader = new StreamReader(new FileStream(_file, FileMode.Open,FileAccess.Read,FileShare.ReadWrite), Encoding.UTF8))
                    {
                        string strLine = string.Empty;

                        // The prefix is built for the Operate level, so only lines written at that
                        // level are shown.
                        string logPre = string.Format(Message.Log_Pre,LogLevel.Operate);

                        DisPlayLogData logData;


                        string colour = string.Empty;
                        while (!reader.EndOfStream)
                        {
                            strLine = reader.ReadLine();

                            if (string.IsNullOrEmpty(strLine)) continue;

                            if (strLine.IndexOf(logPre) == -1) continue;

                            logData = new DisPlayLogData();

                            // The colour field is 12 characters starting 10 past the prefix. For
                            // example, with the prefix at index 5, characters 15 to 26 are read,
                            // and the line must be longer than 27 characters.
                            if (strLine.Length > strLine.IndexOf(logPre) + 10 + 12)
                            {
                                colour = strLine.Substring(strLine.IndexOf(logPre) + 10, 12);

                                if (colour.Trim().StartsWith(Message.Log_Colour))
                                {
                                    // The colour ends at the field's closing '>'; the marker is put back for the converter.
                                    logData.DisPlayColour = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(Message.Log_Colour + colour.Trim().Replace(Message.Log_Colour,"").Split('>')[0].Trim())); 
                                }
                            }

                            //日志前缀
                            if (!string.IsNullOrEmpty(colour))
                            {
                                // The display text is the line with the colour segment and the
                                // prefix text removed.
                                logData.DisPlayInfo = strLine.Replace(colour, "").Replace(logPre, "");
                            }

                            // Inserting at index 0 reverses file order, so the newest entries come
                            // first.
                            dataList.Insert(0, logData);
                        }
                    }
                }
                catch
                {
                }

                return dataList;
            }
        }
    }
}
