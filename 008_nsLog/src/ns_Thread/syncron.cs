/*
 * Thread helpers. Syncron guards a value or a fixed-size array behind a private lock. Task and
 * LoopTask run work on background threads and log uncaught exceptions, and Worker wraps
 * BackgroundWorker. CriticalOperation lets one section wait for counted operations to finish while
 * new ones block; its counter and event are static, so every instance shares one gate.
 */
using ns_Log;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace ns_Thread
{
    public class Syncron<T>
    {
        private T m_t;
        private T[] m_at;
        private Object m_lock = new Object();

        public Syncron(T t)
        {
            m_t = t;
        }

        /// <summary>
        /// Every slot starts as the same t, and for a reference type all slots hold one shared
        /// object. Each constructor fills only one store, so aget and aset work only after this
        /// one.
        /// </summary>
        public Syncron(int nArraySize, T t)
        {
            m_at = new T[nArraySize];
            for (int i = 0; i < nArraySize; i++)
            {
                m_at[i] = t;
            }
        }

        public T value
        {
            get { lock (m_lock) return m_t; }
            set { lock (m_lock) { m_t = value; } }
        }

        public void aget(out T[] at)
        {
            at = new T[m_at.Length];
            lock (m_lock)
            {
                Array.Copy(m_at, at, at.Length);
            }
        }

        /// <summary>
        /// Copies exactly m_at.Length elements, so at must be at least that long or Array.Copy
        /// throws.
        /// </summary>
        public void aset(T[] at)
        {
            lock (m_lock)
            {
                Array.Copy(at, m_at, m_at.Length);
            }
        }

        /// <summary>
        /// Reading the old value and storing the new one under a single lock means two callers
        /// never receive the same old value.
        /// </summary>
        public T exchange(T tNewValue)
        {
            T tOldValue;
            lock (m_lock)
            {
                tOldValue = m_t;
                m_t = tNewValue;
                return tOldValue;
            }
        }
    }

    /// <summary>
    /// Intended as a base of T: get returns a shallow copy of this object, and the cast succeeds
    /// only when the object is a T. The copy shares the same m_lock object, which is public so
    /// derived setters can lock on it.
    /// </summary>
    public class SyncronData<T>
    {
        public Object m_lock = new Object();

        public void get(out T t)
        {
            lock (m_lock)
            {
                t = (T)MemberwiseClone();
            }
        }
    }

    // ===================================================================================================================
    // Task

    public abstract class Task
    {
        private Thread m_thread = null;
        private Syncron<Exception> m_exception = new Syncron<Exception>(null);

        protected abstract void task();

        protected virtual void on_start()
        {
        }

        protected virtual void on_stop()
        {
        }

        protected Task()
        {
        }

        /// <summary>
        /// on_start runs after the thread has started, so task may already be executing. Once task
        /// returns, is_running is false and start launches a fresh thread.
        /// </summary>
        public void start()
        {
            if (!is_running)
            {
                m_thread = new Thread(thread);
                m_thread.IsBackground = true;
                m_thread.Start();
                on_start();
            }
        }

        public void stop()
        {
            if (is_running)
            {
                // The abort arrives in thread as ThreadAbortException, where ResetAbort ends it
                // quietly without logging.
                m_thread.Abort();
                on_stop();
            }
        }

        public bool is_running
        {
            get { return m_thread != null && m_thread.IsAlive; }
        }

        public void exception(out Exception ex)
        {
            ex = m_exception.value;
        }

        private void thread()
        {
            try
            {
                task();
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                // The stored exception is never cleared, so exception() keeps reporting it after
                // later successful runs.
                m_exception.value = ex;
                Log.log(ex);
            }
        }
    }

    // ===================================================================================================================
    // Worker

    public abstract class Worker : BackgroundWorker
    {
        /// <summary>
        /// The base class never assigns this; derived workers fill it so exception() can report it.
        /// </summary>
        protected Syncron<Exception> m_exception = new Syncron<Exception>(null);

        protected Worker()
        {
            DoWork += on_DoWork;
            RunWorkerCompleted += on_RunWorkerCompleted;
            WorkerSupportsCancellation = true;
        }

        public bool start()
        {
            if (!IsBusy)
            {
                RunWorkerAsync();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Only requests cancellation; on_DoWork has to check CancellationPending and stop on its
        /// own.
        /// </summary>
        public void stop()
        {
            if (IsBusy)
            {
                CancelAsync();
            }
        }

        protected virtual void on_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        protected virtual void on_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        public void exception(out Exception ex)
        {
            ex = m_exception.value;
        }
    }

    // ===================================================================================================================
    // LoopTask

    public abstract class LoopTask
    {
        private Thread m_thread = null;

        protected abstract void task();

        /// <summary>
        /// The thread starts inside this constructor, so task can first run before a derived
        /// constructor body has finished.
        /// </summary>
        protected LoopTask()
        {
            m_thread = new Thread(thread);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void thread()
        {
            try
            {
                // task runs again 50 ms after each return; any exception ends the loop for good
                // once it is logged.
                while (true)
                {
                    task();
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                Log.log(ex);
            }
        }

        protected void waitfor(Func<bool> condition)
        {
            while (true)
            {
                if (condition.Invoke())
                {
                    break;
                }

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Returns true as soon as condition holds and false once more than nMilliseconds have
        /// passed. The condition is tested before the deadline on each pass, so with 120 ms it is
        /// tested at roughly 0, 50, 100 and 150 ms.
        /// </summary>
        protected bool waitfor(Func<bool> condition, int nMilliseconds)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (true)
            {
                if (condition.Invoke())
                {
                    return true;
                }

                if (stopwatch.ElapsedMilliseconds > nMilliseconds)
                {
                    return false;
                }

                Thread.Sleep(50);
            }
        }
    }

    // ===================================================================================================================
    // CriticalOperation

    public class CriticalOperation
    {
        private static long m_nOperations = 0;
        private static ManualResetEvent m_eventOperation = new ManualResetEvent(true);

        /// <summary>
        /// Resetting first makes new operation_begin calls wait. It then polls every 100 ms until
        /// the counter reaches zero or nTimeout ms pass, and it proceeds after the timeout even if
        /// operations are still counted. end must follow, or operation_begin and operation_wait
        /// block indefinitely.
        /// </summary>
        public void begin(int nTimeout = 2500)
        {
            m_eventOperation.Reset();
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            while (true)
            {
                if (Interlocked.Read(ref m_nOperations) == 0)
                {
                    break;
                }

                if (stopwatch.ElapsedMilliseconds >= nTimeout)
                {
                    break;
                }

                Thread.Sleep(100);
            }
        }

        public void end()
        {
            m_eventOperation.Set();
        }

        public void operation_wait()
        {
            m_eventOperation.WaitOne();
        }

        public void operation_begin()
        {
            // counts only while no critical section has begun; else waits for its end
            while (true)
            {
                // Increments before testing the event, so a concurrent begin either sees this
                // operation in the counter or this call sees the reset event and backs out.
                Interlocked.Increment(ref m_nOperations);
                if (m_eventOperation.WaitOne(0))
                {
                    break;
                }

                Interlocked.Decrement(ref m_nOperations);
                m_eventOperation.WaitOne();
            }
        }

        public void operation_end()
        {
            Interlocked.Decrement(ref m_nOperations);
        }
    }
}
