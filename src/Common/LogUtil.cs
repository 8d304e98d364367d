/*
 * Buffers log lines in a concurrent queue that a single background loop, started by the static
 * constructor, writes to disk. Info and Error only enqueue a text-and-timestamp pair. Every 100 ms
 * the loop drains the queue, joins the entries with CRLF and appends them to a dated file under
 * path. Once a file reaches fileSize, writing rolls over to a numbered file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DaliGatewayConfiguration.Common
{
  public class LogUtil
  {
        public static string path = @"C:\User\Appdata\Dca\Logs";
        /// <summary>
        /// 10 MiB, i.e. 10,485,760 bytes.
        /// </summary>
        public static int fileSize = 1024 * 1024 * 10;//10M

        private static ConcurrentQueue<Tuple<string, DateTime>> queue = new ConcurrentQueue<Tuple<string, DateTime>>();
        /// <summary>
        /// Runs on first use of LogUtil. The loop never exits, so this task polls for the life of
        /// the process.
        /// </summary>
        static LogUtil()
        {
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    StringBuilder logSb = new StringBuilder();
                    // The file is chosen before draining, so a whole batch goes to one file even
                    // if that pushes it past fileSize.
                    string filePath = CreateLogPath();
                    while (queue.TryDequeue(out var item))
                    {
                        string log = string.Format("{0} {1}", item.Item2.ToString("yyyy-MM-dd HH:mm:ss.fff"), item.Item1);
                        logSb.AppendFormat("\r\n{0}", log);
                    }
                    if (logSb.Length > 0)
                        WriteFile(logSb.ToString(2, logSb.Length - 2), filePath);
                    Thread.Sleep(100);
                }
            });
        }
        /// <summary>
        /// Creates the folder and an empty file if missing, then appends. Any exception is
        /// swallowed, so a failed batch is lost because it was already dequeued.
        /// </summary>
        public static void WriteFile(string log, string path)
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                if (!File.Exists(path))
                {
                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        fs.Close();
                    }
                }
                using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(log);
                        sw.Flush();
                    }
                    fs.Close();
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Tries yyyyMMdd.log, then yyyyMMdd_2.log, _3 and so on, and returns the first file that
        /// is missing or smaller than fileSize. For example, if the first file is full and _2 does
        /// not exist, it returns _2.
        /// </summary>
        public static string CreateLogPath()
        {
            int index = 0;
            string res;
            bool isExist = true;
            do
            {
                index++;
                res = Path.Combine(path, DateTime.Now.ToString("yyyyMMdd") + (index == 1 ? "" : "_" + index) + ".log");
                if (File.Exists(res))
                {
                    FileInfo fileInfo = new FileInfo(res);
                    if (fileInfo.Length < fileSize)
                    {
                        isExist = false;
                    }
                }
                else
                {
                    isExist = false;
                }
            } while (isExist);
            return res;
        }

        public static void Error(string log)
        {
            queue.Enqueue(new Tuple<string, DateTime>("[Error] " + log, DateTime.Now));
        }

        public static void Info(string log)
        {
            // The two spaces make "[Info]  " the same width as "[Error] ", so the messages line
            // up.
            queue.Enqueue(new Tuple<string, DateTime>("[Info]  " + log, DateTime.Now));
        }
  }
}
