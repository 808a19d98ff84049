/*
 * Lists the saved variants of a learning object named by the "title" request value. On load the
 * page sets the shared header's title and, when a title is given, reads a tab-separated change log
 * from that title's folder under the application's variants directory. Each log line becomes one
 * table row, with the last line shown first. The whole table is built as one HTML string and
 * assigned to a div.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Globalization;

namespace testEditor
{
    public class variants : Page
    {
        protected HtmlGenericControl divVariantList;
        protected webheader ucHeader;


        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
            ucHeader.pageTitle = "Learning Object Editing Toolkit";

            if (Request["title"] != null)
            {
                string loname = Request["title"].ToString();
                getVariants(loname);
            }
        }

        void getVariants(string loname)
        {
            string logfile;
            // For title "abc" this gives <app root>\variants\abc\changes.log; nothing is rendered
            // unless utilities.isInsideFolder accepts the path and the file exists.
            logfile = Request.PhysicalApplicationPath + "variants\\" + loname + "\\changes.log";
            if (utilities.isInsideFolder(Path.GetFullPath(Request.PhysicalApplicationPath + "variants\\"), logfile) && File.Exists(logfile))
            {
                
                //read in from lines, splitting on tab.
                ArrayList lines = new ArrayList();
                StreamReader sr  = null;

                string line;
                try
                {
                    sr = new StreamReader(logfile);
                    // All lines are buffered first so the loop below can walk them backwards.
                    while ((line = sr.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }
                catch (IOException ex)
                {           
                    throw (ex);
                }
                finally
                {
                    // Runs whether or not reading failed, so the file is closed before a rethrown
                    // IOException leaves the method.
                    if (sr != null)
                        sr.Close();
                }

                divVariantList.InnerHtml = "<table border=\"0\" cellspacing=\"0\" cellpadding=\"5\" width=\"78%\">";            
                char[] splitter = {'\t'};

                //reverse order, i.e. print in order of most recent first...
                for (int i=lines.Count-1; i>=0; i--)
                {      
                    // Each line needs at least five fields: date, title, variant id, description,
                    // and a change count or "noa".
                    string[] linearr = lines[i].ToString().Split(splitter);
                    string currentLabel;
                    // The file's last line is shown first and is the only one marked as current.
                    if (i==lines.Count-1)
		                      currentLabel = "(current version)";
	                else
		                      currentLabel = "";

                    IFormatProvider culture = new CultureInfo("en-US",true);
                    // Parsing with en-US reads "3/4/2010 10:00" as 4 March, which the next line
                    // prints day first as "4/3/2010" plus the time in the server culture's short
                    // format.
                    DateTime ld = DateTime.Parse(linearr[0],culture);
                    string datestr = ld.Day.ToString() + "/" + ld.Month.ToString() + "/" + ld.Year.ToString() + " " + ld.ToShortTimeString();
                    
                    divVariantList.InnerHtml = divVariantList.InnerHtml + "<tr><td>" + datestr + "</td><td><a href=\"LOedit.aspx?title=" + HttpUtility.UrlEncode(linearr[1]) + "&action=view&var=" + linearr[2] + "\">" + HttpUtility.HtmlEncode(linearr[1]) + "</a></td><td>"  + HttpUtility.HtmlEncode(linearr[3]) + "</td><td>";
                    // A "noa" entry, in any letter case, leaves the count cell empty and drops the
                    // current label.
                    if (linearr[4].ToLower().Equals("noa"))
                        divVariantList.InnerHtml = divVariantList.InnerHtml + "</td></tr>";
                    else
                        divVariantList.InnerHtml = divVariantList.InnerHtml  + HttpUtility.HtmlEncode(linearr[4]) + " changes " + currentLabel + "</td></tr>";

                }
                divVariantList.InnerHtml = divVariantList.InnerHtml + "</table>";

            }
        }
        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
