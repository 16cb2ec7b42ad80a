// Stand-in for the control library's zip archive, handed on to System.IO.Compression.
using System;
using System.IO;
using System.Text;
using Compression = System.IO.Compression;

namespace Telerik.WinControls.Zip
{
    public enum ZipArchiveMode { Read, Create, Update }

    public class ZipArchive : IDisposable
    {
        public ZipArchive(Stream stream, ZipArchiveMode mode, bool leaveOpen, Encoding entryNameEncoding)
        {
            Archive = new Compression.ZipArchive(stream, (Compression.ZipArchiveMode)mode, leaveOpen, entryNameEncoding);
        }

        internal Compression.ZipArchive Archive { get; }

        public void Dispose() => Archive.Dispose();
    }

    public class ZipArchiveEntry : IDisposable
    {
        internal ZipArchiveEntry(Compression.ZipArchiveEntry entry)
        {
            Entry = entry;
        }

        internal Compression.ZipArchiveEntry Entry { get; }
        public string FullName => Entry.FullName;

        /// <summary>Entries are written as they are made, so there is nothing left to free.</summary>
        public void Dispose() { }
    }
}

namespace Telerik.WinControls.Zip.Extensions
{
    public static class ZipFile
    {
        public static ZipArchiveEntry CreateEntryFromFile(this ZipArchive archive, string sourceFileName, string entryName)
        {
            return new ZipArchiveEntry(Compression.ZipFileExtensions.CreateEntryFromFile(archive.Archive, sourceFileName, entryName));
        }
    }
}
