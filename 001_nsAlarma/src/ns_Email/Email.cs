/*
 * Sends one e-mail over SMTP from a Config with the server, login and addressing, plus the body
 * and HTML flag stored by body(); send() builds a new message and client from both on every call.
 */
using System;
using System.Net;
using System.Net.Mail;
using ns_Log;

namespace ns_Email
{
    public class Email
    {
        public class Config
        {
            public string m_strHost;
            public int m_nPort = 25;
            public bool m_bSSL;

            public string m_strUser;
            public string m_strPassword;

            public string m_strFrom;
            public string m_strTo;
            public string m_strSubject;
        }

        private Config m_config;
        /// <summary>
        /// Stays empty until body() is called, so a send before it mails an empty body.
        /// </summary>
        private string m_strBody = "";
        private bool m_bHtml;

        public Email( Config config )
        {
            m_config = config;
        }

        public void body( string strBody, bool bHtml )
        {
            m_strBody = strBody;
            m_bHtml = bHtml;
        }

        // intoarce true daca trimiterea a esuat
        public bool send( bool bLog )
        {
            try
            {
                using ( var message = new MailMessage( m_config.m_strFrom, m_config.m_strTo, m_config.m_strSubject, m_strBody ) )
                using ( var client = new SmtpClient( m_config.m_strHost, m_config.m_nPort ) )
                {
                    message.IsBodyHtml = m_bHtml;
                    client.EnableSsl = m_config.m_bSSL;
                    // The client logs in only when a user name is given.
                    if ( !string.IsNullOrEmpty( m_config.m_strUser ) )
                        client.Credentials = new NetworkCredential( m_config.m_strUser, m_config.m_strPassword );

                    client.Send( message );
                }
                // Any exception from building, connecting or sending goes to the catch below.
                return false;
            }
            catch ( Exception ex )
            {
                if ( bLog ) Log.log( ex );
                return true;
            }
        }
    }
}
