/*
 * Extracts every zip entry beneath a target folder and recreates its directory tree. It returns
 * true on success and false after logging any exception, instead of throwing.
 */
using Privonex.Startup.Log;
using System;
using System.IO;
using System.IO.Compression;

namespace Privonex.Startup.Common
{
    /// <summary>
    /// 压缩包处理
    /// </summary>
    public static class FolderCompression
    {
        #region 解压缩
        /// <summary>
        /// 解压缩文件到目标目录（含子目录）
        /// </summary>
        public static bool UncompressFile(string aTargetFolder, string aZipFile, bool aOverwrite)
        {
            try
            {
                using (ZipArchive _Zip = ZipFile.OpenRead(aZipFile))
                {
                    foreach (ZipArchiveEntry _Entry in _Zip.Entries)
                    {
                        string _Path = Path.Combine(aTargetFolder, _Entry.FullName);
                        // An entry with an empty Name is a directory entry, whose FullName ends in
                        // a slash, so only the folder is created.
                        if (string.IsNullOrEmpty(_Entry.Name))
                        {
                            Directory.CreateDirectory(_Path);
                            continue;
                        }
                        // Archives need not contain directory entries, and ExtractToFile fails
                        // when the parent folder is missing.
                        Directory.CreateDirectory(Path.GetDirectoryName(_Path));
                        // When aOverwrite is false, an existing file throws, which returns false
                        // and leaves earlier entries extracted.
                        _Entry.ExtractToFile(_Path, aOverwrite);
                    }
                }
                return true;
            }
            catch (Exception ex) { MyLog.Log("UncompressFile", ex); return false; }
        }
        #endregion
    }
}
