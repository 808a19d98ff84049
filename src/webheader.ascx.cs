namespace testEditor
{
	using System; 
	using System.Web; 
	using System.Web.UI.WebControls; 
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Page header control.
	/// </summary>
	public class webheader : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.HyperLink hlLogo;
        protected System.Web.UI.WebControls.Label lblTitle;
      

        /// <summary>
        /// Reads and writes the label text directly, so lblTitle must already exist. Pages set it
        /// from their own Page_Load, by which point it does.
        /// </summary>
        public string pageTitle
        {
            get
            {
                return this.lblTitle.Text;
            }
            set
            {
                this.lblTitle.Text = value;
            }
        }
      

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Attaches the empty Load handler before the base init.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
