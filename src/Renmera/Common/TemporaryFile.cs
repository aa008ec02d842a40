using System;
using System.IO;

namespace Renmera.Common
{
    /// <summary>
    /// A temporary file path that is deleted when Keep is false and the object is disposed or
    /// collected, or when Keep is set back to false. With a file name, the file sits in a fresh
    /// temporary folder (deleted with it), so the path ends in that name.
    /// </summary>
    public class TemporaryFile : IDisposable
    {
        private readonly string _folder;
        private bool _keep;

        public TemporaryFile()
        {
            Path = System.IO.Path.GetTempFileName();
        }

        public TemporaryFile(string fileName)
        {
            _folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            Directory.CreateDirectory(_folder);
            Path = System.IO.Path.Combine(_folder, System.IO.Path.GetFileName(fileName));
        }

        ~TemporaryFile()
        {
            Delete();
        }

        public string Path { get; private set; }

        public bool Keep
        {
            get { return _keep; }
            set
            {
                _keep = value;
                Delete();
            }
        }

        public void Dispose()
        {
            Delete();
            GC.SuppressFinalize(this);
        }

        private void Delete()
        {
            if (_keep)
                return;
            try
            {
                if (File.Exists(Path))
                    File.Delete(Path);
                if (_folder != null && Directory.Exists(_folder))
                    Directory.Delete(_folder, true);
            }
            catch
            {
                // Still in use: the finaliser tries again.
            }
        }
    }
}
