/*
 * Toolbar user control that shows or hides its buttons according to the action request value, and
 * turns clicks into redirects to the edit, view and variants pages or into a zip download. Every
 * handler except BtnNew_Click looks up the learning object title first in the request and then in
 * the lotitle session entry, and it stops with a timeout message if neither has one.
 */
namespace testEditor
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using System.IO;

	/// <summary>
	///		Summary description for toolbar.
	/// </summary>
	public class toolbar : System.Web.UI.UserControl
	{
        /// <summary>
        /// InitializeComponent attaches a Click handler to each of these buttons.
        /// </summary>
        protected System.Web.UI.WebControls.Button BtnEdit;
        protected System.Web.UI.WebControls.Button BtnView;
        protected System.Web.UI.WebControls.Button BtnVersions;
        protected System.Web.UI.WebControls.Button BtnExport;
        protected System.Web.UI.WebControls.Button BtnNew;


        /// <summary>
        /// Request[] checks the query string, form, cookies and server variables, so action may
        /// come from any of them.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // BtnVersions isn't assigned in this branch or the edit branch, so it keeps whatever
            // visibility it already had.
            if (Request["action"] == "view")
            {
                BtnEdit.Visible = true;
                BtnView.Visible = false;
                BtnExport.Visible = true;
            }
            else if (Request["action"] == "edit")
            {
                BtnEdit.Visible = false;
                BtnView.Visible = true;
                BtnExport.Visible = false;
            }
            else if (Request["action"] == "showvariants")
            {
                // showvariants is the action BtnVersions_Click opens variants.aspx with; Edit and
                // Versions are hidden there.
                BtnEdit.Visible = false;
                BtnView.Visible = true;
                BtnVersions.Visible = false;
                BtnExport.Visible = true;
            }
            else
            {
                // A missing or unknown action hides all four; BtnNew is never hidden here.
                BtnEdit.Visible = false;
                BtnView.Visible = false;
                BtnVersions.Visible = false;
                BtnExport.Visible = false;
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
            this.BtnEdit.Click += new System.EventHandler(this.BtnEdit_Click);
            this.BtnView.Click += new System.EventHandler(this.BtnView_Click);
            this.BtnVersions.Click += new System.EventHandler(this.BtnVersions_Click);
            this.BtnNew.Click += new System.EventHandler(this.BtnNew_Click);
            this.BtnExport.Click += new System.EventHandler(this.BtnExport_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
		#endregion

        private void BtnEdit_Click(object sender, System.EventArgs e)
        {
            string title = "";

            // A title in the request wins over the one kept in session.
            if (Request["title"] != null)
                title = Request["title"].ToString();
            else if (Session["lotitle"] != null)
                title = Session["lotitle"].ToString();
            else
            {
                // With no title from either source, a message is written and no redirect happens.
                Response.Write("This page is timed out, please select your learning object again");
                return;
            }

            // A var value is passed on unchanged to LOedit.aspx; Response.Redirect ends the
            // response, so nothing after it runs.
            if (Request["var"] != null)
                Response.Redirect("LOedit.aspx?title=" + Server.UrlEncode(title) + "&action=edit&var=" + Request["var"].ToString());
            else
                Response.Redirect("LOedit.aspx?title=" + Server.UrlEncode(title) + "&action=edit");
        }

        /// <summary>
        /// Same title lookup as BtnEdit_Click, then the same redirect with action=view.
        /// </summary>
        private void BtnView_Click(object sender, System.EventArgs e)
        {
            string title = "";
            if (Request["title"] != null)
                title = Request["title"].ToString();
            else if (Session["lotitle"] != null)
                title = Session["lotitle"].ToString();
            else
            {
                Response.Write("This page is timed out, please select your learning object agian");
                return;
            }
            if (Request["var"] != null)
                Response.Redirect("LOedit.aspx?title=" + Server.UrlEncode(title) + "&action=view&var=" + Request["var"].ToString());
            else
                Response.Redirect("LOedit.aspx?title=" + Server.UrlEncode(title) + "&action=view");
        }

        private void BtnNew_Click(object sender, System.EventArgs e)
        {
            // Needs no title, so it redirects in every case.
            Response.Redirect("importPage.aspx");
        }

        //跳转到当前的variants界面
        private void BtnVersions_Click(object sender, System.EventArgs e)
        {
            string title = "";
            if (Request["title"] != null)
                title = Request["title"].ToString();
            else if (Session["lotitle"] != null)
                title = Session["lotitle"].ToString();
            else
            {
                Response.Write("This page is timed out, please select your learning object agian");
                return;
            }
            // Only the title is passed; var is not carried over.
            Response.Redirect("variants.aspx?title=" + Server.UrlEncode(title) + "&action=showvariants");
        }

        //导出压缩文件给客户
        private void BtnExport_Click(object sender, System.EventArgs e)
        {
            string title = "";
            string varNum = "";

            if (Request["title"] != null)
                title = Request["title"].ToString();
            else if (Session["lotitle"] != null)
                title = Session["lotitle"].ToString();
            else
            {
                Response.Write("This page is timed out, please select your learning object agian");
                return;
            }
            // varNum comes only from session; when it is absent it stays empty and the file looked
            // for becomes title_v.zip.
            if (Session["varNum"] != null)
                varNum = Session["varNum"].ToString();
            exportZipFile(title, varNum);
        }

        private void exportZipFile(string title, string varNum)
        {
            //创建下载文件
            string variantsRoot = System.IO.Path.GetFullPath(Request.PhysicalApplicationPath + "variants\\");
            // The local named Path hides System.IO.Path for this whole method, which is why the
            // type is written out in full. Example: title "Intro" and varNum "2" give
            // variants\Intro\Intro_v2.zip under the application folder.
            string Path = Request.PhysicalApplicationPath + "variants\\" + title + "\\" + title + "_v" + varNum + ".zip";
            // The resolved path must start with the variants folder (compared case-insensitively)
            // and the file must exist; a title with ".." that leads elsewhere fails the first
            // test.
            if (String.Compare(System.IO.Path.GetFullPath(Path), 0, variantsRoot, 0, variantsRoot.Length, true) != 0 || !File.Exists(Path))
            {
                Response.Write("The requested learning object could not be found, please select your learning object again");
                return;
            }

            System.IO.FileInfo DownloadFile = new System.IO.FileInfo(Path);
            // Drops output buffered so far, so only the zip bytes reach the client.
            Response.Clear();


            // 添加头信息，为"文件下载/另存为"对话框指定默认文件名 
            string fileName = title + ".zip";
            // The download is named title.zip, without the variant suffix.
            Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName);

            // 添加头信息，指定文件大小，让浏览器能够显示下载进度
            Response.AddHeader("Content-Length", DownloadFile.Length.ToString());

            // 指定返回的是一个不能被客户端读取的流，必须被下载
            Response.ContentType = "application/zip";

            // 把文件流发送到客户端
            Response.WriteFile(DownloadFile.FullName);
            // 停止页面的执行
            Response.End();
        }

	}
}
