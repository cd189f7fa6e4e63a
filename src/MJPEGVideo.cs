/*
 * Reads frames one at a time from a file whose records are a five-byte ASCII decimal length
 * followed by that many bytes of image data. The constructor opens the file only when its resolved
 * path lies under the current working directory. It reports a refusal or an open failure through
 * FileNotFound instead of throwing. GetNextFrame moves the stream forward on each call and returns
 * 0 at end of file.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace VideoStreaming
{
    class MJPEGVideo
    {   
        
        private FileStream _filestream;
        private int frame_nb = 0;
        private bool notFound;
        public int ActualFrame
        {
            get { return this.frame_nb; }
            set { this.frame_nb = value; }
        }

        public MJPEGVideo( String filename)
        {
            FileNotFound = false;
            try
            {
                if (IsInsideBaseFolder(filename))
                    _filestream = new FileStream(filename, FileMode.Open, FileAccess.Read); 
                else
                    FileNotFound = true;
            }
            catch (Exception)
            {
                FileNotFound = true;
            }
            frame_nb = 0;
        }

        private static bool IsInsideBaseFolder(string filename)
        {
            // The base directory is given a trailing separator so that a sibling folder whose name
            // starts with the base name does not pass the StartsWith test.
            string baseDir = Path.GetFullPath(Directory.GetCurrentDirectory());
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments, and if filename is absolute, Combine returns it
            // unchanged and the prefix test decides.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, filename));
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        //length: 5byte, data
        public int GetNextFrame(byte[] frame) 
        {
            int length = 0;
            string lengthDigits = string.Empty;
            byte[] lengthBytes = new byte[5];
            if (_filestream.Read(lengthBytes, 0, 5) > 0)
            {
                foreach (byte digit in lengthBytes)
                {
                    lengthDigits += (char)digit;
                }
                // Five digits such as "01234" give a length of 1234, and any non-digit byte makes
                // Int32.Parse throw.
                length = Int32.Parse(lengthDigits);
                // This returns the number of bytes actually read, which can be fewer than length
                // at the end of the file.
                return (_filestream.Read(frame, 0, length));
            }
            else return 0;
        }
        public bool FileNotFound
        {
            get { return this.notFound; }
            set { this.notFound = value; }
        }
    }
}
