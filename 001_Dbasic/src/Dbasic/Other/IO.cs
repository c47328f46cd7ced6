/*
 * Wraps FileStream, StreamReader and StreamWriter in subclasses that also implement IStream, so
 * all three file kinds can be held through one type; each constructor only passes its arguments to
 * the base class.
 */
using System;
using System.IO;
using System.Text;

namespace Dbasic.Other
{
    public class CStreamRandom : FileStream, IStream
    {
        public CStreamRandom(string path, FileMode fileMode, FileAccess fileAccess): base(path, fileMode, fileAccess)
        {
        }
    }

    public class CStreamReader : StreamReader, IStream
    {
        public CStreamReader(String path, Encoding encoding): base(path, encoding)
        {
        }
    }

    public class CStreamWriter : StreamWriter, IStream
    {
        /// <summary>
        /// When append is false an existing file is overwritten; when true, writing continues at
        /// its end.
        /// </summary>
        public CStreamWriter(String path, bool append, Encoding encoding): base(path, append, encoding)
        {
        }
    }
}
