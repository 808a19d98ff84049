<%@ Control Language="C#" Inherits="testEditor.webfooter" %>
<div><asp:HyperLink id="HyperLink1" runat="server" NavigateUrl="default.aspx">Home</asp:HyperLink>
<asp:HyperLink id="HyperLink2" runat="server" NavigateUrl="pageIndex.aspx">Page index</asp:HyperLink></div>
