/*
 * Read-only streams over a file path. IOFileReadStream opens the file directly with FileStream.
 * UnityFileReadStream asks FileStreamHelper to read it in the background, blocks until the
 * operation signals and copies the bytes into memory.
 */
using System.IO;
using System.Threading;
using com.seldelix.reader.core;

namespace com.next.utils
{
    public class FileReadStream : UnityFileReadStream
    {
        public FileReadStream(string url) : base(url) { }
    }

    public class FileReadStreamTest : IOFileReadStream
    {
        public FileReadStreamTest(string url) : base(url) { }
    }

    public class IOFileReadStream : FileStream
    {
        public IOFileReadStream(string url) : base(url, FileMode.Open, FileAccess.Read) { }
    }
    public class UnityFileReadStream : MemoryStream
    {
        public UnityFileReadStream(string url) : base()
        {
            TBLog.LogInfo("FileReadStream Loading: " + url + " ...");

            FileStreamOperation operation = new FileStreamOperation {Url = url};
            FileStreamHelper.RawInstance.ReadFileAsync(operation);
            Thread.Sleep(200); // Give FileStreamHelper thread some time to start.
            // Waits at most five seconds; if Bytes is still null, the warning branch runs and the
            // stream stays empty.
            bool signaled = operation.Signal.WaitOne(5000);
            if (operation.Bytes != null)
            {
                Write(operation.Bytes, 0, operation.Bytes.Length);
                Flush();

                // Rewinds to the start so readers begin at the first copied byte.
                Seek(0, SeekOrigin.Begin);
                MemoryStream debugStream = new MemoryStream(GetBuffer());
                StreamReader debugReader = new StreamReader(debugStream);
                TBLog.LogInfo("READ: '" + debugReader.ReadToEnd() + "'");

                TBLog.LogInfo("UnityFileReadStream Finished loading: " + url + "!");
            }
            else
            {
                TBLog.LogWarning("UnityFileReadStream Failed loading: " + url + "!");
            }

            if (signaled) operation.Signal.Close();
            operation = null;
        }
    }
}
