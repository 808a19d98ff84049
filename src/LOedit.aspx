<%@ Page Language="C#" Inherits="testEditor.LOedit" ValidateRequest="false" EnableEventValidation="false" %>
<%@ Register TagPrefix="FCKeditorV2" Namespace="FredCK.FCKeditorV2" Assembly="FredCK.FCKeditorV2" %>
<%@ Register TagPrefix="uc" TagName="webheader" Src="webheader.ascx" %>
<%@ Register TagPrefix="uc" TagName="sidebar" Src="sidebar.ascx" %>
<%@ Register TagPrefix="uc" TagName="toolbar" Src="toolbar.ascx" %>
<%@ Register TagPrefix="uc" TagName="webfooter" Src="webfooter.ascx" %>
<html>
<head><title>Learning object</title>
<script type="text/javascript">
function warningMeta() {
	return confirm("Please remember to update the metadata of this learning object. Save the changes now?");
}
function unsetValue() {
}
</script>
</head>
<body>
<form id="Form1" runat="server">
<uc:webheader id="ucHeader" runat="server" />
<uc:sidebar id="ucSidebar" runat="server" />
<uc:toolbar id="ucToolbar" runat="server" />
<p><asp:Label id="lblMsg" runat="server" Visible="false" /></p>
<p><asp:Label id="Lblmeta" runat="server">Edit the metadata:
<asp:HyperLink id="Hlmeta" runat="server">metadata editor</asp:HyperLink>
<asp:HyperLink id="Hlmetanew" runat="server">new metadata editor</asp:HyperLink></asp:Label></p>
<asp:Literal id="LiteralIfrContent" runat="server" />
<FCKeditorV2:FCKeditor id="FCKeditor1" runat="server" />
<div id="divSaveOption" runat="server">
<p>Summary of the changes: <asp:TextBox id="TextBoxSummary" runat="server" TextMode="MultiLine" />
<asp:RequiredFieldValidator id="RFValidatorSum" runat="server" ControlToValidate="TextBoxSummary" ErrorMessage="Please enter a summary of the changes">*</asp:RequiredFieldValidator></p>
<p><asp:RadioButton id="RadioBtnMinor" runat="server" GroupName="changeType" Text="Minor changes" />
<asp:RadioButton id="RadioBtnMajor" runat="server" GroupName="changeType" Text="Major changes" />
<asp:CustomValidator id="CustomValidator1" runat="server" OnServerValidate="ServerValidation" ErrorMessage="Please choose minor or major changes">*</asp:CustomValidator></p>
<asp:ValidationSummary id="ValidationSummary1" runat="server" />
<asp:Button id="BtnSave" runat="server" Text="Save" />
<asp:Button id="BtnCancel" runat="server" Text="Cancel" CausesValidation="false" />
<asp:ImageButton id="ImgBtnLock" runat="server" ImageUrl="images/lock.gif" AlternateText="Acquire Lock" CausesValidation="false" />
</div>
<asp:Literal id="Literal1" runat="server" />
<uc:webfooter id="ucFooter" runat="server" />
</form>
</body>
</html>
