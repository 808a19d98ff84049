<%@ Page Language="C#" Inherits="testEditor.importPage" %>
<%@ Register TagPrefix="uc" TagName="webheader" Src="webheader.ascx" %>
<%@ Register TagPrefix="uc" TagName="sidebar" Src="sidebar.ascx" %>
<%@ Register TagPrefix="uc" TagName="webfooter" Src="webfooter.ascx" %>
<html>
<head><title>Import a learning object</title></head>
<body>
<form id="Form1" method="post" enctype="multipart/form-data" runat="server">
<uc:webheader id="ucHeader" runat="server" />
<uc:sidebar id="ucSidebar" runat="server" />
<p>Title (optional): <asp:TextBox id="TextBoxTitle" runat="server" /></p>
<p>Zipped learning object: <input type="file" id="FileUpload" runat="server" />
<asp:RequiredFieldValidator id="RFValidatorFile" runat="server" ControlToValidate="FileUpload" ErrorMessage="Please choose a zip file">*</asp:RequiredFieldValidator></p>
<asp:ValidationSummary id="ValidationSummary1" runat="server" />
<asp:Button id="BtnImport" runat="server" Text="Import" />
<p><asp:Label id="lblErrMsg" runat="server" /><asp:Label id="lblNotif" runat="server" />
<asp:HyperLink id="HLtoFile" runat="server" Visible="false">Open the learning object</asp:HyperLink></p>
<uc:webfooter id="ucFooter" runat="server" />
</form>
</body>
</html>
