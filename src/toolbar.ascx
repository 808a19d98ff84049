<%@ Control Language="C#" Inherits="testEditor.toolbar" %>
<div><asp:Button id="BtnEdit" runat="server" Text="Edit" CausesValidation="false" />
<asp:Button id="BtnView" runat="server" Text="View" CausesValidation="false" />
<asp:Button id="BtnVersions" runat="server" Text="Versions" CausesValidation="false" />
<asp:Button id="BtnExport" runat="server" Text="Export" CausesValidation="false" />
<asp:Button id="BtnNew" runat="server" Text="New" CausesValidation="false" /></div>
