/*
 * Wraps a BackgroundWorker in a three-step pattern. An optional pre-step runs on the caller's
 * thread, the background delegate runs on a worker thread, and its return value goes to the
 * post-step when the worker completes. The delegates come from the constructor or from setDelegate
 * and must be in place before execute. Cancelling either aborts the running background thread or
 * flags a pending cancel, and a cancelled run skips the post-step.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace sellario
{
    public class AsynTask
    {
        /// <summary>
        /// One worker per task instance. RunWorkerAsync throws if execute is called again while
        /// that worker is still busy.
        /// </summary>
        BackgroundWorker bgWorker = new BackgroundWorker();
        /// <summary>
        /// Set only while doBackgroundMethod runs, so cancel can tell whether there is a live
        /// thread to abort.
        /// </summary>
        Thread workerThread = null;

        public delegate void onPreExecute();
        public delegate object doBackground();
        public delegate void onPostExecute(object result);

        private onPreExecute onPreExecuteMethod;
        private doBackground doBackgroundMethod;
        private onPostExecute onPostExecuteMethod;

        public AsynTask(onPreExecute preMethod, doBackground backgroundMethod, onPostExecute postMethod)
        {
            this.onPreExecuteMethod = preMethod;
            this.doBackgroundMethod = backgroundMethod;
            this.onPostExecuteMethod = postMethod;
            init();
        }

        public AsynTask()
        {
            init();
        }

        private void init()
        {
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += new DoWorkEventHandler(doBackgroundWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerCompleted);
        }

        public void cancel() 
        {
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread = null;
            }
            else
            {
                // Before the background delegate has started, only the pending flag is set;
                // doBackgroundWork then marks the run cancelled without calling the delegate.
                bgWorker.CancelAsync();
            }
        }

        public void setDelegate(onPreExecute preMethod, doBackground backgroundMethod, onPostExecute postMethod)
        {
            this.onPreExecuteMethod = preMethod;
            this.doBackgroundMethod = backgroundMethod;
            this.onPostExecuteMethod = postMethod;
        }

        public void execute()
        {
            if (onPreExecuteMethod != null)
            {
                onPreExecuteMethod();
            }
            bgWorker.RunWorkerAsync();
        }

        public void doBackgroundWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (bgWorker.CancellationPending)
                {
                    e.Cancel = true;
                }
                else
                {
                    workerThread = Thread.CurrentThread;
                    // Any exception other than an abort is swallowed below, so the post-step then
                    // receives a null result.
                    e.Result = doBackgroundMethod();
                }
            }
            catch (ThreadAbortException)
            {
                // An abort from cancel marks the run cancelled, and ResetAbort lets the worker
                // thread continue instead of dying.
                e.Cancel = true;
                Thread.ResetAbort();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared on every exit path, so a later cancel cannot abort the worker thread
                // while it runs unrelated work.
                workerThread = null;
            }
        }

        public void workerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is read only when the run was not cancelled, because reading it on a
            // cancelled run throws.
            if(!e.Cancelled) 
            {
                if (onPostExecuteMethod != null)
                {
                    onPostExecuteMethod(e.Result);
                }
            }
        }
    }
}
