/*
 * Persists objects to disk with BinaryFormatter, either at once or through a delayed background
 * queue. Callers pick a base folder (application, user or company path) plus a relative file name.
 * Deferred saves go into a shared pending list guarded by its own lock. A one-shot 1.5-second
 * timer snapshots that list and hands it to a single worker thread, which writes each entry and
 * then clears its thread slot so a later tick may start another worker. Saving null deletes the
 * target file instead of writing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using System.Threading;

namespace sellario
{
    class AsynFileHelper
    {
        /// <summary>
        /// Pending deferred saves, holding at most one entry per path. This list instance is also
        /// the lock for saveThread, so both are read and changed only inside lock(toSaveFileList).
        /// </summary>
        static List<SaveFileInfo> toSaveFileList = new List<SaveFileInfo>();
        /// <summary>
        /// Delay in milliseconds. A queued save is written no sooner than 1500 ms later, and
        /// further saves to the same path within that window only replace the queued object.
        /// </summary>
        static System.Timers.Timer timer = new System.Timers.Timer(1500);
        /// <summary>
        /// Non-null while a worker is writing a snapshot; timer_fired checks it so that only one
        /// writer runs at a time.
        /// </summary>
        static Thread saveThread = null;

        static AsynFileHelper()
        {
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_fired);
            // One-shot timer, so each tick must be re-armed: by saveObject when the list goes from
            // empty to non-empty, or by timer_fired while a worker is still busy.
            timer.AutoReset = false;
        }

        public static void saveObjectWithFileName(object obj, bool immediate, string filename)
        {
            // The base path and file name are joined by plain concatenation, with no separator
            // inserted.
            string path = Define.getAppPath() + filename;
            if(immediate)
            {
                doSaveObject(obj, path);
            }
            else 
            {
                saveObject(obj, path);
            }
        }

        public static object readObjectWithFileName(string filename)
        {
            string path = Define.getAppPath() + filename;
            return readObject(path);
        }

        public static void saveObjectWithUserFileName(object obj, bool immediate, string filename)
        {
            string userPath = Define.getUserPath();
            // With no user path the save is dropped: nothing is queued or written.
            if (!Function.isEmptyString(userPath))
            {
                string path = userPath + filename;
                if (immediate)
                {
                    doSaveObject(obj, path);
                }
                else
                {
                    saveObject(obj, path);
                }
            }
        }

        public static object readObjectWithUserFileName(string filename)
        {
            string userPath = Define.getUserPath();
            if (!Function.isEmptyString(userPath))
            {
                string path = userPath + filename;
                return readObject(path);
            }
            // Null here looks the same to the caller as a missing file or a file whose stored
            // object was null.
            return null;
        }

        public static void saveObjectWithCompanyFileName(object obj, bool immediate, string filename)
        {
            string companyPath = Define.getUserCompanyPath();
            if (!Function.isEmptyString(companyPath))
            {
                string path = companyPath + filename;
                if (immediate)
                {
                    doSaveObject(obj, path);
                }
                else
                {
                    saveObject(obj, path);
                }
            }
        }

        public static object readObjectWithCompanyFileName(string filename)
        {
            string companyPath = Define.getUserCompanyPath();
            if (!Function.isEmptyString(companyPath))
            {
                string path = companyPath + filename;
                return readObject(path);
            }
            return null;
        }

        public static void saveObjectImmediate(object obj, string path)
        {
            doSaveObject(obj, path);
        }

        public static object readObject(string path)
        {
            object config = null;
            FileInfo configFile = new FileInfo(path);
            // A missing file yields null rather than an exception, while an unreadable file still
            // throws from Deserialize.
            if (configFile.Exists)
            {
                // FileShare.ReadWrite lets this read open the file even while a write holds it
                // open with FileShare.Read.
                using (FileStream fs = configFile.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    config = formatter.Deserialize(fs);
                }
            }
            return config;
        }

        private static void doSaveObject(object obj, string path)
        {
            // Null acts as a delete request, so a deferred save of null removes the file when its
            // batch runs.
            if (obj == null)
            {
                FileInfo configFile = new FileInfo(path);
                if (configFile.Exists)
                {
                    configFile.Delete();
                }
                return;
            }
            FileInfo file = Function.createFileIfNoExsit(path);
            // FileMode.Create truncates earlier content before the new object graph is serialized.
            using (FileStream fs = file.Open(FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fs, obj);
            }
        }

        public static void saveObject(object obj, string path)
        {
            lock (toSaveFileList)
            {
                // The first item after an empty list starts the delay; later items join the window
                // of the timer that is already running.
                if (toSaveFileList.Count == 0)
                {
                    toSaveFileList.Add(new SaveFileInfo(path, obj));
                    timer.Enabled = true;
                    timer.Start();
                    return;
                }
                bool found = false;
                foreach (SaveFileInfo info in toSaveFileList)
                {
                    // A match keeps the entry's position and swaps in the newest object. For
                    // example, three saves to the same path within 1.5 s produce one write of the
                    // third object.
                    if (path.Equals(info.path))
                    {
                        info.obj = obj;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    toSaveFileList.Add(new SaveFileInfo(path, obj));
                }
            }
        }

        private static void timer_fired(object sender, ElapsedEventArgs e)
        {
            lock (toSaveFileList)
            {
                // Snapshot and clear under the lock, so saves arriving during the write form the
                // next batch instead of changing the list being iterated.
                if (saveThread == null)
                {
                    saveThread = new Thread(threadRun);
                    List<SaveFileInfo> list = new List<SaveFileInfo>(toSaveFileList);
                    toSaveFileList.Clear();
                    saveThread.Start(list);
                    return;
                }
                // A worker is still busy, so the timer retries after another 1500 ms and the
                // pending entries stay queued.
                timer.Enabled = true;
                timer.Start();
            }
        }

        public static void threadRun(object obj)
        {
            List<SaveFileInfo> list = (List<SaveFileInfo>)obj;
            int count = 0;
            // Each entry is written on its own: an exception is logged to the console and the loop
            // moves on to the next entry.
            foreach (SaveFileInfo info in list)
            {
                try
                {
                    doSaveObject(info.obj, info.path);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                count++;
                // Pause 200 ms after every fifth write. A batch of 12 sleeps twice, after items 5
                // and 10.
                if (count % 5 == 0)
                {
                    Thread.Sleep(200);
                }
            }
            // The slot is cleared under the same lock timer_fired uses, so the next tick can start
            // a new worker for items queued in the meantime.
            lock (toSaveFileList)
            {
                saveThread = null;
            }
        }
    }
}
