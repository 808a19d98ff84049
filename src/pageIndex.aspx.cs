using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace testEditor
{
	/// <summary>
	/// Summary description for pageIndex.
	/// </summary>
	public class pageIndex : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblIndex;
		protected webheader ucHeader;

		private void Page_Load(object sender, System.EventArgs e)
		{
			ucHeader.pageTitle="Learning Object Editing Toolkit";
			// Put user code to initialize the page here
			if(!Page.IsPostBack)
				populateIndex();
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
		
		private void populateIndex()
		{
			string UserFilesPath = Request.PhysicalApplicationPath + "UserFiles\\";
			
			string [] paths = Directory.GetDirectories(UserFilesPath);
			// With no subfolders the label stays empty and no table is written.
			if(paths.Length>0)
			{
				lblIndex.Text="<table border=\"0\" cellspacing=\"0\" cellpadding=\"5\" width=\"100%\">";
				for(int i=0; i<paths.Length; i++)
				{
					string subfolder=Path.GetFileName(paths[i]);
					//checking if the folder is a lo or not, by filtering some folders
					if(!subfolder.ToLower().Equals("flash") &&
					   !subfolder.ToLower().Equals("image") &&
					   !subfolder.ToLower().Equals("file"))
					{
						// The name is URL-encoded for the query string and HTML-encoded for the
						// link text.
						lblIndex.Text += "<tr><td class=\"tdnoborder\"><a href=\"LOedit.aspx?title=" + HttpUtility.UrlEncode(subfolder) + "&action=view\">" + HttpUtility.HtmlEncode(subfolder) + "</a></td></tr>";
					}
				}
				lblIndex.Text += "</table>";
			}
		}
	}
}
