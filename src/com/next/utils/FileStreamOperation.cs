/*
 * Holds a file read request, its resulting bytes and a completion signal.
 */
using System.Threading;

namespace com.next.utils
{
    public class FileStreamOperation
    {
        public string Url;
        public byte[] Bytes;
        public AutoResetEvent Signal = new AutoResetEvent(false);
    }
}
