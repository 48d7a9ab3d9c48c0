using System;
using System.IO;
using System.Data;
using System.Text;
using System.Windows.Forms;


namespace nsExportHTML
{
    public class cExportHTML
    {
        //proceddure to export dataset as HTMML file
        public static void vExportToHTML(DataSet dsDataSet, string sHTMLExportDirectoryFullPath, ProgressBar progressBarRemote)
        {
            try
            {
                //reset pointer
                progressBarRemote.Value = progressBarRemote.Minimum;

                //get HTML code from Data Table
                string HTML = sDataTableToHTML(dsDataSet.Tables[0]);

                //check if directory already exist
                if (!Directory.Exists(sHTMLExportDirectoryFullPath))
                {
                    //create directory if it does not exist
                    Directory.CreateDirectory(sHTMLExportDirectoryFullPath);
                }

                //advance pointer
                progressBarRemote.Value = progressBarRemote.Maximum/2;

                //get file full path
                string sNewHTMLFileFullPath = sGetNewFileName();

                // write html code to new file
                File.WriteAllText(sHTMLExportDirectoryFullPath + sNewHTMLFileFullPath, HTML);

                //set progress done
                progressBarRemote.Value = progressBarRemote.Maximum;

                //show message
                DialogResult result1 = MessageBox.Show("Export to HTML done.", "Done.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch
            {
                //show message
                DialogResult result1 = MessageBox.Show("Export to HTML Failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        //return code to export file html 
        private static string sDataTableToHTML(DataTable dt)
        {
            //creating instance of string build 
            StringBuilder HTML = new StringBuilder();

            //create html tag
            HTML.Append("<html >");

            //create head tag
            HTML.Append("<head>");
            HTML.Append("</head>");

            //create bode tag
            HTML.Append("<body>");

            //create table and add css style
            HTML.Append("<table border='1px' cellpadding='1' cellspacing='1' " +
                        "bgcolor='lightyellow' " +
                        "style='font-family:Garamond; font-size:smaller'>");

            //add header row
            HTML.Append("<tr >");
            foreach (DataColumn dtcol in dt.Columns)
            {
                HTML.Append("<td >");
                HTML.Append(dtcol.ColumnName);
                HTML.Append("</td>");
            }

            //close header row
            HTML.Append("</tr>");

            int rowcount = 0;   //define ho many times to loop over datatable


            //loop over every row in data table
            foreach (DataRow dr in dt.Rows)
            {
                // initialise column number
                int colNum = 0;

                // constructor data line
                HTML.Append("<tr >");

                //loop over every column of the row
                foreach (DataColumn dtcol in dt.Columns)
                {
                    //add next data cell to row
                    HTML.Append("<td >");
                    HTML.Append(dr[dtcol.ColumnName].ToString());
                    HTML.Append("</td>");
                    //incrment column number
                    colNum += 1;

                }

 
                //close table row line
                HTML.Append("</tr>");
                //incrment row number
                rowcount += 1;

            }



            //close table
            HTML.Append("</table>");

            //close bode html tags
            HTML.Append("</body>");
            HTML.Append("</html>");

            // return raw html code
            return HTML.ToString();
        }


        //helper function to share directory name beween functions
        private static string sGetNewFileName()
        {
            //declare and init variable for storing file struction and name
            string sFileFullPath;

            // get subfolder backslash inside and new relative file subfolder inside directory root
            sFileFullPath = "DataExport - " +
               DateTime.Now.Year.ToString("D4") +
               DateTime.Now.Month.ToString("D2") +
               DateTime.Now.Day.ToString("D2") +
               DateTime.Now.Hour.ToString("D2") +
               DateTime.Now.Minute.ToString("D2") +
               DateTime.Now.Second.ToString("D2") +
                        ".html";

            return sFileFullPath;
        }
       
    }
}
