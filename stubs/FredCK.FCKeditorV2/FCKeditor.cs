// Stand-in for the rich-text editor web control that LOedit uses: the browser editor itself is not
// rebuilt. It renders a plain textarea holding the HTML of Value and takes Value back from the posted form.
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FredCK.FCKeditorV2
{
	public class FCKeditor : WebControl, IPostBackDataHandler
	{
		public string Value
		{
			get { return (string)ViewState["Value"] ?? ""; }
			set { ViewState["Value"] = value; }
		}

		public string BasePath { get; set; } = "";

		public string CustomConfigurationsPath { get; set; } = "";

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<textarea name=\"" + UniqueID + "\" id=\"" + ClientID + "\" rows=\"30\" cols=\"100\">"
				+ HttpUtility.HtmlEncode(Value) + "</textarea>");
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			Value = postCollection[postDataKey];
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}
	}
}
