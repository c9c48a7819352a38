/*
 * Saves a received file to disk: the content is streamed into a ".part" file, checked against the
 * expected length, then moved over the target and given the sender's UTC creation and write times.
 */
using System;
using System.IO;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// A transferred file that is written to disk, into its target folder.
    /// </summary>
    public class TransferFile : TransferFileBase
    {
        public TransferFile(string name, string target)
            : base(name, target)
        {
        }

        protected override MessageType MessageType
        {
            get { return MessageType.TransferFile; }
        }

        public static DateTime GetLastWriteTimeUtc(string path)
        {
            return File.GetLastWriteTimeUtc(path);
        }

        protected override bool WriteFile(BinaryReader reader, long filelength, DateTime fileCreationTime, DateTime fileWriteTime)
        {
            string path = GetFilePathAndName();
            string partPath = path + ".part";
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var stream = File.Create(partPath))
            {
                CopyStream(reader.BaseStream, stream, filelength);
            }

            // A short stream leaves fewer bytes, e.g. 600 of 1000: the part file is deleted, false
            // is returned and any earlier file at path stays as it was.
            if (new FileInfo(partPath).Length != filelength)
            {
                File.Delete(partPath);
                return false;
            }

            // File.Move fails when the destination exists, so an older copy is removed first;
            // File.Delete does nothing when there is none.
            File.Delete(path);
            File.Move(partPath, path);
            File.SetCreationTimeUtc(path, fileCreationTime);
            File.SetLastWriteTimeUtc(path, fileWriteTime);
            return true;
        }
    }
}
