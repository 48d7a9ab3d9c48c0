/*
 * Exercises the ns_Thread helpers through small subclasses: Counter, a Task that counts until
 * stopped or throws; Waiter, a LoopTask that calls waitfor once; and Job, a Worker held busy by an
 * event. It also covers the Syncron, SyncronData and CriticalOperation containers. Each test
 * builds its own objects and starts them from the test thread. It then polls fields the worker
 * threads write, through wait_until, before asserting. The CriticalOperation test checks ordering
 * with events and stopwatch timings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using ns_Thread;
using Xunit;

namespace Tests.nsLog
{
    public class ThreadTests
    {
        class Counter : Task
        {
            /// <summary>
            /// Written only by the task thread and polled by the test thread.
            /// </summary>
            public volatile int m_nCount;
            public string m_strThrow;

            protected override void task()
            {
                while ( true )
                {
                    // A non-null m_strThrow ends the loop by exception on the first pass; the
                    // second test expects the base class to keep that exception for exception().
                    if ( m_strThrow != null ) throw new InvalidOperationException( m_strThrow );
                    m_nCount++;
                    Thread.Sleep( 10 );
                }
            }
        }

        class Waiter : LoopTask
        {
            public volatile bool m_bFlag;
            public bool? m_bResult;
            public int m_nTimeout = 100;

            protected override void task()
            {
                // The null check makes waitfor run only once, even if task() is called again; the
                // LoopTask test expects true when the condition held within m_nTimeout
                // milliseconds and false otherwise.
                if ( m_bResult == null ) m_bResult = waitfor( () => m_bFlag, m_nTimeout );
            }
        }

        class Job : Worker
        {
            public ManualResetEvent m_go = new ManualResetEvent( false );

            protected override void on_DoWork( object sender, DoWorkEventArgs e )
            {
                // Blocks the work until the test sets m_go, which keeps IsBusy true while the
                // second start() is tried.
                m_go.WaitOne();
                m_exception.value = new Exception( "from worker" );
            }
        }

        /// <summary>
        /// Polls every 10 ms for up to 5 s, then asserts once more, so a condition that turns true
        /// at the last moment still passes.
        /// </summary>
        static void wait_until( Func<bool> condition )
        {
            Stopwatch sw = Stopwatch.StartNew();
            while ( !condition() && sw.ElapsedMilliseconds < 5000 ) Thread.Sleep( 10 );
            Assert.True( condition() );
        }

        [Fact]
        public void Task_runs_until_stopped_by_abort()
        {
            Counter counter = new Counter();

            counter.start();
            wait_until( () => counter.m_nCount > 2 );
            counter.stop();
            wait_until( () => !counter.is_running );
            int nCount = counter.m_nCount;
            // The loop advances every 10 ms, so an unchanged count after 50 ms shows the task
            // thread no longer runs.
            Thread.Sleep( 50 );

            Assert.Equal( nCount, counter.m_nCount );
            counter.exception( out Exception ex );
            // A task ended by stop() reports no exception.
            Assert.Null( ex );
        }

        [Fact]
        public void Task_keeps_the_exception_that_ended_it()
        {
            Counter counter = new Counter { m_strThrow = "task failed" };

            counter.start();
            wait_until( () => !counter.is_running );

            counter.exception( out Exception ex );
            Assert.Equal( "task failed", ex.Message );
        }

        [Fact]
        public void Worker_starts_once_while_busy_and_keeps_its_exception()
        {
            Job job = new Job();

            Assert.True( job.start() );
            // The first job still waits on m_go, so a second start() while busy returns false.
            Assert.False( job.start() );
            job.m_go.Set();
            wait_until( () => !job.IsBusy );

            job.exception( out Exception ex );
            Assert.Equal( "from worker", ex.Message );
        }

        [Fact]
        public void LoopTask_waitfor_returns_when_the_condition_holds_or_times_out()
        {
            // No start() call is made; the test expects each LoopTask to run its task once
            // constructed.
            Waiter timesOut = new Waiter();
            Waiter holds = new Waiter { m_nTimeout = 5000 };

            // The flag is set after construction, racing the first waitfor, which the 5000 ms
            // timeout covers; timesOut's flag stays false, so its 100 ms wait ends with false.
            holds.m_bFlag = true;

            wait_until( () => timesOut.m_bResult != null && holds.m_bResult != null );
            Assert.False( timesOut.m_bResult );
            Assert.True( holds.m_bResult );
        }

        [Fact]
        public void Syncron_exchanges_values_and_copies_arrays()
        {
            Syncron<int> value = new Syncron<int>( 1 );
            // Built from a count and a value; the asserts show an array of three 7s.
            Syncron<int> array = new Syncron<int>( 3, 7 );

            Assert.Equal( 1, value.exchange( 2 ) );
            Assert.Equal( 2, value.value );
            // aget hands out a copy: writing 9 into it leaves the stored array at 7, 7, 7, as
            // anUnchanged shows.
            array.aget( out int[] an );
            an[0] = 9;
            array.aget( out int[] anUnchanged );
            array.aset( new[] { 1, 2, 3 } );
            array.aget( out int[] anSet );

            Assert.Equal( new[] { 7, 7, 7 }, anUnchanged );
            Assert.Equal( new[] { 1, 2, 3 }, anSet );
        }

        class Data : SyncronData<Data> { public int m_n; }

        [Fact]
        public void SyncronData_get_returns_a_copy()
        {
            Data data = new Data { m_n = 5 };

            data.get( out Data copy );
            data.m_n = 6;

            Assert.Equal( 5, copy.m_n );
        }

        [Fact]
        public void CriticalOperation_begin_waits_for_running_operations_up_to_its_timeout()
        {
            CriticalOperation critical = new CriticalOperation();

            critical.operation_begin();
            Stopwatch sw = Stopwatch.StartNew();
            // One operation is still open, so begin waits out its 300 ms; the asserted range
            // allows a slightly early return and a slow machine.
            critical.begin( 300 );
            long nWaited = sw.ElapsedMilliseconds;
            critical.operation_end();
            ManualResetEvent released = new ManualResetEvent( false );
            // While begin holds the section, operation_wait blocks: released must stay unset for
            // 200 ms and be set soon after end().
            new Thread( () => { critical.operation_wait(); released.Set(); } ).Start();
            bool bWaitedForEnd = !released.WaitOne( 200 );
            critical.end();

            Assert.True( bWaitedForEnd );
            Assert.True( released.WaitOne( 2000 ) );
            Assert.InRange( nWaited, 280, 2000 );

            // Nothing is open now, so this returns at once and begin() without a timeout does not
            // wait.
            critical.operation_wait();
            critical.begin();
            ManualResetEvent counted = new ManualResetEvent( false );
            // operation_begin blocks while the section is held, so counted is set only after end()
            // releases it.
            new Thread( () => { critical.operation_begin(); counted.Set(); critical.operation_end(); } ).Start();
            bool bCountedAfterEnd = !counted.WaitOne( 200 );
            critical.end();

            Assert.True( bCountedAfterEnd );
            Assert.True( counted.WaitOne( 2000 ) );
        }
    }
}
