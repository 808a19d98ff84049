<%@ Control Language="C#" Inherits="testEditor.webheader" %>
<div><asp:HyperLink id="hlLogo" runat="server" NavigateUrl="default.aspx">Home</asp:HyperLink>
<h1><asp:Label id="lblTitle" runat="server" /></h1></div>
