using System;
using System.Linq;

using System.IO;

namespace CyveTra.IO
{
    /// <summary>
    /// Temporary File, implementing the IDisposable Interface.
    /// </summary>
    public class TemporaryFile : IDisposable
    {
        /// <summary>
        /// Creates an empty file at once under a random name in the user's temp folder. When ext is
        /// given, "." + ext is appended.
        /// </summary>
        public TemporaryFile(string ext = null) : this(System.IO.Path.GetTempPath(), ext) { }

        public TemporaryFile(string directory, string ext) {
            if ( ext == null )
                Create(System.IO.Path.Combine(directory, System.IO.Path.GetRandomFileName()));
            else
                Create(System.IO.Path.Combine(directory, System.IO.Path.GetRandomFileName() + "." + ext));
        }

        /// <summary>
        /// Deletes the file if Dispose was never called.
        /// </summary>
        ~TemporaryFile()
        {
            Delete();
        }

        public void Dispose()
        {
            Delete();
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// The full path of the temporary file that has been created
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Creates the physical instance of the temporary file in the operating system
        /// </summary>
        /// <param name="path">The path of the temporary file which should be created</param>
        private void Create(string path)
        {
            FilePath = path;
            using ( File.Create(FilePath) ) { }
        }

        /// <summary>
        /// Deletes the instance of the temporary file from the operating system
        /// </summary>
        private void Delete()
        {
            // FilePath is cleared after the delete, so a repeated Dispose does nothing.
            // File.Delete does not throw if the file is already gone.
            if (FilePath != null)
                File.Delete(FilePath);
            FilePath = null;
        }
    }
}
