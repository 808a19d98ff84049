<%@ Control Language="C#" Inherits="testEditor.sidebar" %>
<div><asp:HyperLink id="hlHome" runat="server" NavigateUrl="default.aspx">Home</asp:HyperLink>
<asp:HyperLink id="hlPageIndex" runat="server" NavigateUrl="pageIndex.aspx">Page index</asp:HyperLink></div>
