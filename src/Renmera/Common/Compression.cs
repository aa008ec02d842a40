using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Renmera.Common
{
    /// <summary>
    /// One file of a zip archive: its path inside the archive and its bytes.
    /// </summary>
    public class CompressionFileDetail
    {
        public string Filename { get; set; }
        public byte[] FileData { get; set; }
    }

    /// <summary>
    /// Zip helpers on System.IO.Compression.ZipArchive.
    /// </summary>
    public static class Compression
    {
        /// <summary>
        /// True when the bytes start with a zip signature (a local file header, or the end record
        /// of an empty archive).
        /// </summary>
        public static bool IsZip(byte[] data)
        {
            return data != null && data.Length >= 4 && data[0] == 'P' && data[1] == 'K' &&
                   ((data[2] == 3 && data[3] == 4) || (data[2] == 5 && data[3] == 6));
        }

        /// <summary>
        /// Every file of the archive (folders are skipped), in archive order.
        /// </summary>
        public static List<CompressionFileDetail> UnzipFile(byte[] zip)
        {
            List<CompressionFileDetail> files = new List<CompressionFileDetail>();
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.FullName.EndsWith("/"))
                        continue;
                    files.Add(new CompressionFileDetail { Filename = entry.FullName, FileData = ReadEntry(entry) });
                }
            }
            return files;
        }

        /// <summary>
        /// Extracts one file: the one named fileToUnzip (its path or its name, without regard to
        /// case), or the first file when fileToUnzip is null or "". False when that fails.
        /// </summary>
        public static bool UnzipFile(byte[] zip, string fileToUnzip, out byte[] data, out string fileName)
        {
            data = null;
            fileName = null;
            try
            {
                using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                            continue;
                        if (string.IsNullOrEmpty(fileToUnzip) ||
                            string.Equals(entry.FullName, fileToUnzip, StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(entry.Name, fileToUnzip, StringComparison.OrdinalIgnoreCase))
                        {
                            data = ReadEntry(entry);
                            fileName = entry.FullName;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ZedLog.Log(LogCategory.Error, "UnzipFile failed: " + ex.Message);
            }
            return false;
        }

        private static byte[] ReadEntry(ZipArchiveEntry entry)
        {
            using (Stream s = entry.Open())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
