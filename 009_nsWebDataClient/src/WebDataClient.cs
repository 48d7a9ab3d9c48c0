/*
 * Collects parameter/value pairs and sends them as a two-column table inside a DataSet through an
 * XML client on a background worker. Values set so far are copied into rows when a send starts,
 * and any send failure is stored rather than thrown.
 */
using System;

namespace ns_WebDataClient
{
	//================================== WebDataClient ===================================
    //
    //====================================================================================
	public class WebDataClient: ns_Thread.Worker
	{
		ns_XmlClient.XmlClient m_xmlClient;
		System.Data.DataSet m_dataSet=new System.Data.DataSet();
		System.Data.DataTable m_dataTable=new System.Data.DataTable();
		System.Collections.Generic.Dictionary<string,string> m_data=new System.Collections.Generic.Dictionary<string,string>();

		public WebDataClient(string strServer,string strClientID="")
		{
			// The server is assigned to a static member of the HTTP client, so it applies beyond
			// this instance.
			ns_HttpClient.HttpClient.server=strServer;
			m_xmlClient=new ns_XmlClient.XmlClient();
			m_xmlClient.PlugIn="WebData";
            //------------------
            if(strClientID!="") m_dataSet.DataSetName=strClientID;
            m_dataSet.Tables.Add(m_dataTable);
            //------------------
            m_dataTable.Columns.Add("Parameter",typeof(string));
            m_dataTable.Columns.Add("Value",typeof(string));
		}

		public void set(string strParameter,string strValue)
		{
			// A repeated parameter overwrites its earlier value; entries are never removed, so
			// they are sent again on later sends.
			m_data[strParameter]=strValue;
		}

		public bool send()
		{
			// Returns false without touching the table while a send is running, since the worker
			// reads the same DataSet.
			if(IsBusy) return false;
			m_dataTable.Rows.Clear();
			foreach(string strParameter in m_data.Keys)
			{
				m_dataTable.Rows.Add(strParameter,m_data[strParameter]);
			}
			return start();
		}

		override protected void on_DoWork(object sender,System.ComponentModel.DoWorkEventArgs e)
		{
			m_exception.value=null;
			try
			{
				m_xmlClient.send(m_dataSet,null);
			}
			catch(Exception ex)
			{
				// The exception is kept for the caller to inspect after the work ends.
				m_exception.value=ex;
			}
		}
	}
}
