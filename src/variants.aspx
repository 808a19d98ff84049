<%@ Page Language="C#" Inherits="testEditor.variants" %>
<%@ Register TagPrefix="uc" TagName="webheader" Src="webheader.ascx" %>
<%@ Register TagPrefix="uc" TagName="sidebar" Src="sidebar.ascx" %>
<%@ Register TagPrefix="uc" TagName="toolbar" Src="toolbar.ascx" %>
<%@ Register TagPrefix="uc" TagName="webfooter" Src="webfooter.ascx" %>
<html>
<head><title>Versions</title></head>
<body>
<form id="Form1" runat="server">
<uc:webheader id="ucHeader" runat="server" />
<uc:sidebar id="ucSidebar" runat="server" />
<uc:toolbar id="ucToolbar" runat="server" />
<div id="divVariantList" runat="server"></div>
<uc:webfooter id="ucFooter" runat="server" />
</form>
</body>
</html>
