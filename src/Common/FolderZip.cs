/*
 * Builds and unpacks zip archives using SharpZipLib streams. CompressDirectory walks a folder tree
 * recursively, storing each file under its path relative to the root and adding an entry for each
 * subfolder. ZipFileDirectory, ZipFileDir and ZipFile pack only the top-level files of one folder,
 * reading each file whole into memory. Extract and UnZipExcute read entries in archive order and
 * write them below a target folder. Both skip any entry whose resolved path IsInsideFolder places
 * outside that folder. No state is shared between calls, and each method opens and disposes its
 * own streams.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace IXTATIX.Client.Common
{
	public class FolderZip
	{
		///目录压缩
		public void CompressDirectory(string dirPath, string fileName, int level, int bufferSize = 4096)
		{
			// One buffer is allocated here and reused by every recursive call for each file copy,
			// so bufferSize bounds copy memory whatever the file sizes.
			byte[] buffer = null;

			ZipOutputStream zipOutputStream = null;

			buffer = new byte[bufferSize];
			// File.Create truncates any existing archive at fileName before compression starts.
			zipOutputStream = new ZipOutputStream(File.Create(fileName));

			try
			{
				zipOutputStream.SetLevel(level);
				// Passing dirPath as both start and source makes the root's relative prefix empty,
				// so its files land at the archive root.
				CompressDirectory(dirPath, dirPath, zipOutputStream, buffer);

				// Finish writes the archive's central directory, which readers need to list the
				// entries.
				zipOutputStream.Finish();
				zipOutputStream.Close();
			}
			finally
			{
				if (zipOutputStream != null)
				{
					zipOutputStream.Dispose();
				}
			}
		}

		///目录压缩
		private void CompressDirectory(string startPath, string sourceDirectory, ZipOutputStream zipOutputStream, byte[] buffer)
		{
			string[] fileSystemEntries = Directory.GetFiles(sourceDirectory);
			string[] directories = Directory.GetDirectories(sourceDirectory);
			// Stripping startPath leaves the relative folder: root C:\data and source
			// C:\data\img\png give \img\png, which becomes /img/png/ below.
			string entryPrefix = sourceDirectory.Replace(startPath, "");
			if (entryPrefix != "")
			{
				entryPrefix = entryPrefix.Replace("\\", "/") + "/";
			}

			for (int i = 0; i < fileSystemEntries.Length; i = 1 + i)
			{
				string filePath = fileSystemEntries[i];
				ZipEntry entry = new ZipEntry(entryPrefix + Path.GetFileName(filePath));
				// Entries are stamped with the current time, not the file's modification time.
				entry.DateTime = DateTime.Now;
				zipOutputStream.PutNextEntry(entry);
				using (FileStream fileStream = File.OpenRead(filePath))
				{
					int num;
					do
					{
						num = fileStream.Read(buffer, 0, buffer.Length);
						zipOutputStream.Write(buffer, 0, num);
					}
					while (num > 0);
				}
			}

			for (int i = 0; i < directories.Length; i = 1 + i)
			{
				string subDirectory = directories[i];
				// Each subfolder gets its own entry ending in "/" before its contents are
				// recursed, so empty folders still appear in the archive.
				ZipEntry directoryEntry = new ZipEntry(subDirectory.Replace(startPath, "").Replace("\\", "/") + "/");
				zipOutputStream.PutNextEntry(directoryEntry);
				CompressDirectory(startPath, subDirectory, zipOutputStream, buffer);
			}
		}

		///文件解压缩
		public void Extract(string zipFilePath, string extractPath, int bufferSize = 4096)
		{
			byte[] buffer = null;

			ZipInputStream zipInputStream = null;
			// The extract root is made to end in a backslash so entry names can be appended
			// directly.
			extractPath = extractPath.TrimEnd('/') + "\\";
			buffer = new byte[bufferSize];
			zipInputStream = new ZipInputStream(File.OpenRead(zipFilePath));

			try
			{
				ZipEntry nextEntry;
				while ((nextEntry = zipInputStream.GetNextEntry()) != null)
				{
					// For an entry "a/b/c.txt" on Windows this gives "a\b", and the file name is
					// "c.txt".
					string directoryName = Path.GetDirectoryName(nextEntry.Name);
					string fileName = Path.GetFileName(nextEntry.Name);
					if (directoryName.Length > 0)
					{
						if (!IsInsideFolder(extractPath, extractPath + directoryName))
						{
							continue;
						}

						Directory.CreateDirectory(extractPath + directoryName);
					}

					// Folder-only entries, whose names end in "/", have an empty file name and
					// need nothing written.
					if (fileName == string.Empty)
					{
						continue;
					}

					// The full file path is checked as well, because the folder check only runs
					// when the name has a folder part.
					string entryPath = extractPath + nextEntry.Name.Replace("/", "\\");
					if (!IsInsideFolder(extractPath, entryPath))
					{
						continue;
					}

					using (FileStream fileStream = File.Create(entryPath))
					{
						int count;
						while (true)
						{
							// ZipInputStream.Read returns the current entry's decompressed bytes
							// and 0 at its end, so the loop stops at the entry boundary.
							count = zipInputStream.Read(buffer, 0, buffer.Length);
							if (count <= 0)
							{
								break;
							}

							fileStream.Write(buffer, 0, count);
						}
					}

				}
			}
			finally
			{
				if (zipInputStream != null)
				{
					zipInputStream.Dispose();
				}
			}
		}

		/// <summary>
		/// Packs only the top-level files of strDirectory, with the default compression level and
		/// no subfolder entries.
		/// </summary>
		public void ZipFileDirectory(string strDirectory, string zipedFile)
		{
			using (FileStream fileStream = File.Create(zipedFile))
			{
				using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStream))
				{
					CompressFile(strDirectory, zipOutputStream, "");
				}
			}
		}

		private void CompressFile(string strDirectory, ZipOutputStream zipOutputStream, string parentFolderName)
		{
			string[] fileSystemEntries = Directory.GetFileSystemEntries(strDirectory);
			if (strDirectory[strDirectory.Length - 1] != Path.DirectorySeparatorChar)
			{
				strDirectory += Path.DirectorySeparatorChar;
			}

			for (int i = 0; i < fileSystemEntries.Length; i = 1 + i)
			{
				string text = fileSystemEntries[i];
				// Subdirectories are skipped, so nested content is not included.
				if (Directory.Exists(text))
				{
					continue;
				}

				using (FileStream fileStream = File.OpenRead(text))
				{
					// The whole file is read into one array of its length, so peak memory follows
					// the largest file.
					byte[] array = new byte[fileStream.Length];
					fileStream.Read(array, 0, array.Length);
					// The name is the text after the last backslash, the bare file name on Windows
					// paths, prefixed by parentFolderName.
					ZipEntry zipEntry = new ZipEntry(parentFolderName + text.Substring(text.LastIndexOf("\\") + 1))
					{
						DateTime = DateTime.Now,
						Size = fileStream.Length
					};
					fileStream.Close();
					zipOutputStream.PutNextEntry(zipEntry);
					zipOutputStream.Write(array, 0, array.Length);
				}
			}
		}

		public void ZipFileDir(string strDirectory, string zipedFile, bool type)
		{
			// Returns without creating an archive when the folder is missing, the target name is
			// blank, or the folder holds no files.
			if (!Directory.Exists(strDirectory) || string.IsNullOrWhiteSpace(zipedFile))
			{
				return;
			}

			string[] fileSystemEntries = Directory.GetFiles(strDirectory);
			if (fileSystemEntries == null || fileSystemEntries.Length == 0)
			{
				return;
			}

			using (FileStream fileStream = File.Create(zipedFile))
			{
				using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStream))
				{
					ZipFileExecute(fileSystemEntries, zipOutputStream);
				}
			}
		}

		/// <summary>
		/// Shared by ZipFileDir and ZipFile: writes each path in array order as a root-level entry
		/// and returns once the index reaches the array length.
		/// </summary>
		private void ZipFileExecute(string[] fileSystemEntries, ZipOutputStream zipOutputStream)
		{
			int i = 0;
			string text;
			while (true)
			{
				if (i >= fileSystemEntries.Length)
				{
					return;
				}

				text = fileSystemEntries[i];
				using (FileStream fileStream = File.OpenRead(text))
				{
					byte[] array = new byte[fileStream.Length];
					fileStream.Read(array, 0, array.Length);
					ZipEntry zipEntry = new ZipEntry(text.Substring(text.LastIndexOf("\\") + 1));
					zipEntry.DateTime = DateTime.Now;
					zipEntry.Size = fileStream.Length;
					fileStream.Close();
					zipOutputStream.PutNextEntry(zipEntry);
					zipOutputStream.Write(array, 0, array.Length);
				}

				i = 1 + i;
			}
		}

		/// <summary>
		/// Returns the full paths of files at the archive root only; files in subfolders are
		/// extracted but not listed.
		/// </summary>
		public System.Collections.Generic.List<string> UnZipExcute(string filePath, string fileDir)
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			ZipInputStream zipInputStream = null;

			try
			{
				if (!Directory.Exists(fileDir))
				{
					Directory.CreateDirectory(fileDir);
				}

				zipInputStream = new ZipInputStream(File.OpenRead(filePath));
				ZipEntry nextEntry;
				// targetFolder carries over between entries and is reassigned only in some
				// branches.
				string targetFolder = fileDir;
				string topFolder = "";
				while ((nextEntry = zipInputStream.GetNextEntry()) != null)
				{
					topFolder = Path.GetDirectoryName(nextEntry.Name);
					// topFolder keeps only the first path segment plus its trailing '\\', e.g. "a\\b"
					// becomes "a\\".
					if (topFolder.IndexOf("\\") >= 0)
					{
						topFolder = topFolder.Substring(0, topFolder.IndexOf("\\") + 1);
					}

					string directoryName = Path.GetDirectoryName(nextEntry.Name);
					string fileName = Path.GetFileName(nextEntry.Name);
					// An entry whose folder resolves outside fileDir is skipped entirely, file
					// included.
					if (directoryName != "" && !IsInsideFolder(fileDir, fileDir + "\\" + directoryName))
					{
						continue;
					}

					if (directoryName != "")
					{
						targetFolder = fileDir + "\\" + directoryName;
						if (!Directory.Exists(targetFolder))
						{
							Directory.CreateDirectory(targetFolder);
						}
					}
					else if (directoryName == "" && fileName != "")
					{
						targetFolder = fileDir;
						// With fileDir C:\out and entry "r.txt", C:\out\r.txt is added to the
						// list.
						list.Add(Path.Combine(targetFolder, fileName));
					}
					else if (directoryName != "" && fileName != "" && directoryName.IndexOf("\\") > 0)
					{
						targetFolder = fileDir + "\\" + directoryName;
					}

					// When an entry's folder equals topFolder it is extracted under fileDir plus that
					// folder.
					if (directoryName == topFolder)
					{
						targetFolder = fileDir + "\\" + topFolder;
					}

					if (fileName != string.Empty && IsInsideFolder(fileDir, targetFolder + "\\" + fileName))
					{
						using (FileStream fileStream = File.Create(targetFolder + "\\" + fileName))
						{
							int num = 2048;
							byte[] array = new byte[2048];
							while (true)
							{
								num = zipInputStream.Read(array, 0, array.Length);
								if (num <= 0)
								{
									break;
								}

								fileStream.Write(array, 0, num);
							}

							fileStream.Close();
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				if (zipInputStream != null)
				{
					zipInputStream.Close();
					zipInputStream.Dispose();
				}
			}

			// The catch is empty, so after any exception the caller gets the list built so far and
			// a partly extracted folder.
			return list;
		}

		private static bool IsInsideFolder(string baseDir, string path)
		{
			// Both paths are made absolute so ".." segments resolve; trimming separators makes
			// C:\out\ and C:\out compare equal.
			string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string full = Path.GetFullPath(path);
			// Requiring the root plus a separator keeps C:\output from counting as inside C:\out;
			// case is ignored.
			return string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
				|| full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Behaves like ZipFileDir, except that any exception is swallowed and the call just
		/// returns.
		/// </summary>
		public void ZipFile(string strDirectory, string zipedFile)
		{
			try
			{
				string[] fileSystemEntries = null;
				if (Directory.Exists(strDirectory) && !string.IsNullOrWhiteSpace(zipedFile))
				{
					fileSystemEntries = Directory.GetFiles(strDirectory);
					if (fileSystemEntries == null || fileSystemEntries.Length == 0)
					{
						return;
					}

					using (FileStream fileStream = File.Create(zipedFile))
					{
						using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStream))
						{
							ZipFileExecute(fileSystemEntries, zipOutputStream);
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
