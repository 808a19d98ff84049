/*
 * Sets the title text on the shared header control whenever the page loads. OnInit attaches
 * Page_Load to the Load event before the base page initialization runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace testEditor
{
    public class _default : Page
    {
        protected Label lblPage;
        protected webheader ucHeader;

        private void Page_Load(object sender, EventArgs e)
        {
            ucHeader.pageTitle = "Learning Object Editing Toolkit";
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }
    }
}
