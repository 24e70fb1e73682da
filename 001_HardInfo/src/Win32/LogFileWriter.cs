/*
 * Writes log text to a named file in a folder under local application data, creating that folder
 * on construction. Every append opens, writes and closes the file, optionally prefixing a
 * timestamp, and is skipped while LogEnabled is false.
 */
using System;
using Microsoft.Win32;

using System.IO;

namespace Win32
{
    public class LogFileWriter
    {
        private bool FUseTimeStamp;
        private string FLogFile = string.Empty;
        private bool FLogFileExisted;
        private bool FLogEnabled = true;
        
        public LogFileWriter(string aLogFile, bool aReadOnly, bool aDeleteIfExists)
        {
            FLogFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + "OneD Log Files";

            if (!Directory.Exists(FLogFile))
            {
                Directory.CreateDirectory(FLogFile);
            }
            
            FLogFile = FLogFile + Path.DirectorySeparatorChar + aLogFile;
            
            FLogFileExisted = File.Exists(FLogFile);
            
            // Deletion needs both a writable instance and aDeleteIfExists; LogFileExisted keeps
            // the state from before any deletion.
            if ((!aReadOnly) && (FLogFileExisted))
            {
                if (aDeleteIfExists)
                {
                    File.Delete(FLogFile);
                }
			}
        }

        public void AppendText(string aText)
        {
            if (!LogEnabled)
            {
                return;
            }
            // File.AppendText creates the file if missing, and disposing after each write leaves
            // no handle open between calls.
            using (StreamWriter sw = File.AppendText(FLogFile))
            {
                if (FUseTimeStamp)
                {
                    // Written with the current culture's default date format.
                    sw.Write(DateTime.Now); 
                    sw.Write(" ");
                }
                sw.Write(aText);
            }
        }

        public void AppendLine(string aLine)
        {
            // Always ends lines with carriage return and line feed.
            AppendText(aLine + "\r\n");
        }
	
		/// <summary>
		/// Reads regardless of LogEnabled.
		/// </summary>
		public string GetAsText()
		{
			if (File.Exists(FLogFile))
			{
				return File.ReadAllText(FLogFile);
			}

			return string.Empty;
		}

        public void AppendException(string aPrefix, Exception aE)
        {
            // Neither call adds a line break, so the message and the stack trace run together in
            // the file.
            AppendText(aPrefix + " Exception: " + aE.Message);
            AppendText(aPrefix + " " + aE.StackTrace);
        }

        public void AppendIfNull(string aMessage, object aObject)
        {
            if (aObject == null)
            {
                AppendText(aMessage);
            }
        }

        public void AppendIfNotNull(string aMessage, object aObject)
        {
            if (aObject != null)
            {
                AppendText(aMessage);
            }
        }

        public void DeleteLogFile()
        {
            if (File.Exists(FLogFile))
            {
                File.Delete(FLogFile);
            }
        }
    
        public bool UseTimeStamp
        {
            get { return FUseTimeStamp; }
            set { FUseTimeStamp = value; }
        }
        
        public bool LogFileExisted
        {
            get { return FLogFileExisted; }
        }
        
        public bool LogEnabled
        {
            get { return FLogEnabled; }
            set
            {
                FLogEnabled = value;
            }
        }
    }
}
