/*
 * Packs a backup path into a zip and tests text for a substring. A directory is compressed through
 * FolderZip at level 6, and a single file becomes one entry named after the file. The result
 * depends only on whether zipFile exists afterwards.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace IXTATIX.Common
{
    /// <summary>
    /// 备份文件管理
    /// </summary>
    public static class CommonFileManage
    {
        /// <summary>
        /// 备份文件（或文件夹）存在时压缩为 zipFile，返回 0；不存在或压缩失败返回 -1
        /// </summary>
        public static int CheckFileExist(string backUpFile, string zipFile)
        {
            if (Directory.Exists(backUpFile))
            {
                new IXTATIX.Client.Common.FolderZip().CompressDirectory(backUpFile, zipFile, 6);
            }
            else if (File.Exists(backUpFile))
            {
                // File.Create overwrites an existing zipFile.
                using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipFile)))
                {
                    byte[] data = File.ReadAllBytes(backUpFile);
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(backUpFile)));
                    zip.Write(data, 0, data.Length);
                }
            }
            // A zipFile left by an earlier run also gives 0, even when backUpFile is missing.
            return File.Exists(zipFile) ? 0 : -1;
        }
    }
}

namespace IXTATIX.Common.BaseListClass
{
    /// <summary>
    /// 字符串判断
    /// </summary>
    public static class QPublicFunctionOperation
    {
        /// <summary>
        /// text 中是否含有 value
        /// </summary>
        public static bool GetStrIsExitChar(string value, string text)
        {
            // Null or empty text gives false even when value is empty; a null value with non-empty
            // text throws.
            return !string.IsNullOrEmpty(text) && text.Contains(value);
        }
    }
}
