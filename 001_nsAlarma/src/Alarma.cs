/*
 * Checks measured values against programmed setpoints and reports status changes by email. Callers
 * pass values to each Alarma through parametri. Once started, the Alarme task calls alarma_task on
 * every registered Alarma about once a second. Each call uses the alarm's Stopwatch to decide
 * whether its status flips between OK and ALARMA. A flip sets m_bNotify, which the loop clears
 * while adding a line to one email per pass. Alarms must be added before the task runs.
 */
using System;
using System.Threading;
using System.Diagnostics;
using ns_Thread;
using ns_Email;
using ns_Log;
using ns_Util;
using System.Collections.Generic;

namespace ns_Alarma
{
    public class Alarma
    {
        public class Config
        {
            /// <summary>
            /// Both delays are in seconds. The first is continuous out-of-range time before raising
            /// the alarm; the second is in-range time before clearing it.
            /// </summary>
            public int m_nTimpDeclansare;
            public int m_nTimpRevenire;

            /// <summary>
            /// Tolerances around the setpoint; a side whose flag is false puts no bound on that
            /// side.
            /// </summary>
            public double m_fDeltaPlus;
            public bool m_bDeltaPlusEnabled;
            public double m_fDeltaMinus;
            public bool m_bDeltaMinusEnabled;

            public string m_strNume;
        }

        private Config m_config;

        public Alarma( Config config )
        {
            m_config = config;
        }

        public Config config { get { return m_config; } }

        private Syncron<bool> m_bEnabled = new Syncron<bool>( false );
        public bool enabled
        {
            get { return m_bEnabled.value; }
            set 
            { 
                // reset runs only when exchange returns false and the new value is true, so that
                // case clears any alarm and restarts timing.
                if ( !m_bEnabled.exchange( value ) ) 
                {
                    if ( value ) reset();
                }
            }
        }

        /// <summary>
        /// Set on every status flip and cleared by Alarme.task once the flip is written into the
        /// email body.
        /// </summary>
        internal bool m_bNotify = false;

        private enum STATUS { OK = 0, ALARMA = 1 };

        private Syncron<STATUS> m_eAlarma = new Syncron<STATUS>( STATUS.OK );
        public bool is_alarma { get { return m_eAlarma.value != STATUS.OK; } }

        private Syncron<double> m_fParametru = new Syncron<double>( 0 );
        private Syncron<double> m_fProgramat = new Syncron<double>( 0 );
        private Syncron<double> m_fProgramatOld = new Syncron<double>( 0 );

        private Syncron<bool> m_bInitialized = new Syncron<bool>( false );

        private void reset()
        {
            m_eAlarma.value = STATUS.OK;
            m_sw.Restart();
        }

        internal void alarma_task()
        {
            if ( m_bEnabled.value && m_bInitialized.value )
            {
                double fParametru = m_fParametru.value;
                double fProgramat = m_fProgramat.value;

                // Bounds are strict: with setpoint 20, minus 2 and plus 3, only values strictly
                // between 18 and 23 count as OK.
                bool bOk = ( !m_config.m_bDeltaMinusEnabled || fParametru > fProgramat - m_config.m_fDeltaMinus )
                    && ( !m_config.m_bDeltaPlusEnabled || fParametru < fProgramat + m_config.m_fDeltaPlus );

                var fProgramatOld = m_fProgramatOld.value;
                // A setpoint move larger than the tolerance since the previous call clears the
                // alarm and restarts timing, without setting m_bNotify.
                if ( m_config.m_bDeltaMinusEnabled && fProgramat < fProgramatOld - m_config.m_fDeltaMinus ||
                     m_config.m_bDeltaPlusEnabled && fProgramat > fProgramatOld + m_config.m_fDeltaPlus )
                    reset(); // s-a schimbat programul cu mult

                m_fProgramatOld.value = m_fProgramat.value;

                switch ( m_eAlarma.value )
                {
                    case STATUS.OK:
                        // Any in-range sample restarts the clock, so only an unbroken out-of-range
                        // stretch can raise the alarm.
                        if ( bOk ) m_sw.Restart();
                        else if ( m_sw.Elapsed.TotalSeconds > m_config.m_nTimpDeclansare )
                        {
                            m_eAlarma.value = STATUS.ALARMA;
                            m_sw.Restart();
                            m_bNotify = true;
                        }
                        break;

                    case STATUS.ALARMA:
                        if ( bOk )
                        {
                            // Stop below keeps the elapsed time, so the clearing delay counts
                            // in-range time added up across interruptions.
                            if ( !m_sw.IsRunning ) m_sw.Start();

                            if ( m_sw.Elapsed.TotalSeconds > m_config.m_nTimpRevenire )
                            {
                                m_eAlarma.value = STATUS.OK;
                                m_sw.Restart();
                                m_bNotify = true;
                            }
                        }
                        else m_sw.Stop();
                        break;
                }
            }
        }

        public void parametri( double fParametru, double fProgramat )
        {
            m_fParametru.value = fParametru;

            m_fProgramat.value = fProgramat;
            // On the first call the old setpoint equals the new one, so no setpoint-jump reset
            // fires, and timing starts from here.
            if ( !m_bInitialized.exchange( true ) )
            {
                m_fProgramatOld.value = fProgramat;
                m_sw.Restart();
            }
        }

        public double parametru { get { return m_fParametru.value; } }
        public double programat { get { return m_fProgramat.value; } }

        private Stopwatch m_sw = Stopwatch.StartNew();
    }

    public class Alarme: Task
    {
        private Email m_email;

        public Alarme( Email.Config emailConfig = null )
        {
            if ( emailConfig != null ) m_email = new Email( emailConfig );
        }

        private List<Alarma> m_alarme = new List<Alarma>();
        public void add( Alarma alarma )
        {
            // m_alarme is not locked, and task enumerates it on its own thread.
            if ( is_running ) throw new Exception( "Cannot add alarms while running !" );

            m_alarme.Add( alarma );
        }

        public bool enabled
        {
            set
            {
                foreach ( var alarma in m_alarme ) alarma.enabled = value;
            }
        }

        private Syncron<bool> m_bErrors = new Syncron<bool>( false );
        protected override void task()
        {
            while ( true )
            {
                string strBody = DateTime_Extensions.format_now + "\n";
                bool bNotify = false;

                foreach ( var alarma in m_alarme )
                {
                    alarma.alarma_task();

                    if ( alarma.m_bNotify )
                    {
                        alarma.m_bNotify = false;

                        bNotify = true;
                        // Name is left-aligned in 15 characters, status in 10, and values are
                        // shown with two decimals.
                        strBody += string.Format( "{0,-15} - {1,-10} ( Actual: {2:0.00} / Programat: {3:0.00} )\n", 
                            alarma.config.m_strNume != null ? alarma.config.m_strNume : "",
                            alarma.is_alarma ? "ALARMA" : "OK",
                            alarma.parametru, alarma.programat );
                    }
                }

                if ( bNotify && m_email != null )
                {
                    m_email.body( strBody, false );
                    // error reports whatever send returns for the latest message.
                    m_bErrors.value = m_email.send(true);
                }

                // This pause sets how often alarms are sampled, so timing is accurate only to
                // about one second.
                Thread.Sleep( 1000 );    
            }
        }

        public bool error { get { return m_bErrors.value; } }
    }
}
