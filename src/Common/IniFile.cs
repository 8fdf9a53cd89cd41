/*
 * Wraps the Win32 private-profile functions from kernel32 so callers can read and write single
 * keys or whole sections of an INI file, passing the file path on every call. The object keeps no
 * state of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXTATIX.Client.Common
{
	public class IniFile
	{
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern uint GetPrivateProfileSection(string lpAppName, IntPtr lpReturnedString, uint nSize, string lpFileName);

		public void IniWriteValue(string section, string key, string iValue, string path)
		{
			WritePrivateProfileString(section, key, iValue, path);
		}

		public string IniReadValue(string section, string key, string path)
		{
			// The buffer holds 1024 characters, so longer values come back cut short; a missing
			// key returns an empty string because the default passed is "".
			StringBuilder stringBuilder = new StringBuilder(1024);
			GetPrivateProfileString(section, key, "", stringBuilder, 1024, path);
			return stringBuilder.ToString();
		}

		public bool IniWriteItems(string iniFile, string section, string items)
		{
			if (string.IsNullOrEmpty(section))
			{
				throw new ArgumentException("区段名称不能为空或任何空白字符", "section");
			}
			if (string.IsNullOrEmpty(items))
			{
				throw new ArgumentException("条目名称也不能为空或任何空白字符（找出至少一个非空值）", "items");
			}
			// The items string is handed on unchanged, so it must already be in the section format
			// the Win32 call expects, and its contents replace those of the section.
			return WritePrivateProfileSection(section, items, iniFile);
		}

		public string[] IniGetAllItems(string iniFile, string section)
		{
			uint bufferSize = 32767u;
			string[] items = new string[0];
			// Takes 32767 characters at two bytes each, matching the Unicode marshaling that
			// CharSet.Auto selects.
			IntPtr lpReturnedString = Marshal.AllocCoTaskMem((int)bufferSize * 2);
			uint length = GetPrivateProfileSection(section, lpReturnedString, bufferSize, iniFile);
			// The Win32 call returns the buffer size minus two when the section did not fit, so a
			// cut-short section yields an empty array rather than partial entries.
			if (length != bufferSize - 2)
			{
				// Entries are separated by null characters (new char[1] holds a single '\0'), and
				// dropping empty entries also discards the terminating nulls.
				items = Marshal.PtrToStringAuto(lpReturnedString, (int)length).Split(new char[1], StringSplitOptions.RemoveEmptyEntries);
			}
			Marshal.FreeCoTaskMem(lpReturnedString);
			return items;
		}
	}
}
