// Stands in for MvvmCross.Plugin.File: a file store on disk under a root folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace MvvmCross.Plugin.File
{
    /// <summary>Reads and writes the app's files.</summary>
    public interface IMvxFileStore
    {
        bool Exists(string path);
        bool FolderExists(string folderPath);
        void EnsureFolderExists(string folderPath);
        IEnumerable<string> GetFilesIn(string folderPath);
        void WriteFile(string path, byte[] contents);
        void WriteFile(string path, Action<Stream> writeMethod);
        bool TryReadBinaryFile(string path, out byte[] contents);
        Stream OpenRead(string path);
        Stream OpenWrite(string path);
        void DeleteFile(string path);
        string NativePath(string path);
    }

    /// <summary>Relative paths are under the root folder; writing creates missing folders.</summary>
    public class MvxFileStore : IMvxFileStore
    {
        private readonly string _rootFolder;

        public MvxFileStore(string rootFolder)
        {
            _rootFolder = rootFolder;
        }

        public string NativePath(string path) => Path.Combine(_rootFolder, path);

        public bool Exists(string path) => System.IO.File.Exists(NativePath(path));

        public bool FolderExists(string folderPath) => Directory.Exists(NativePath(folderPath));

        public void EnsureFolderExists(string folderPath) => Directory.CreateDirectory(NativePath(folderPath));

        public IEnumerable<string> GetFilesIn(string folderPath) => Directory.GetFiles(NativePath(folderPath));

        public void WriteFile(string path, byte[] contents) => WriteFile(path, stream => stream.Write(contents, 0, contents.Length));

        public void WriteFile(string path, Action<Stream> writeMethod)
        {
            using (var stream = OpenWrite(path)) writeMethod(stream);
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            contents = Exists(path) ? System.IO.File.ReadAllBytes(NativePath(path)) : null;
            return contents != null;
        }

        public Stream OpenRead(string path) => System.IO.File.OpenRead(NativePath(path));

        public Stream OpenWrite(string path)
        {
            var fullPath = NativePath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            return System.IO.File.Create(fullPath);
        }

        public void DeleteFile(string path) => System.IO.File.Delete(NativePath(path));
    }
}
