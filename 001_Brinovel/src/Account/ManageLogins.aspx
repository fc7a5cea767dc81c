<%@ Page Title="تسجيلات الدخول" Language="C#" MasterPageFile="~/SiteLogin.Master" AutoEventWireup="true" CodeFile="ManageLogins.aspx.cs" Inherits="ManageLogins" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>تسجيلات الدخول الخارجية</h2>
    <asp:ObjectDataSource ID="LoginsSource" runat="server" TypeName="ManageLogins" SelectMethod="GetLogins" DeleteMethod="RemoveLogin" />
    <asp:ListView ID="lvLogins" runat="server" DataSourceID="LoginsSource" DataKeyNames="LoginProvider,ProviderKey">
        <LayoutTemplate><table><tr runat="server" id="itemPlaceholder" /></table></LayoutTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("LoginProvider") %></td>
                <td><asp:Button runat="server" Text="إزالة" CommandName="Delete" CausesValidation="false" Visible="<%# CanRemoveExternalLogins %>" /></td></tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>لا توجد تسجيلات دخول خارجية لهذا الحساب.</p></EmptyDataTemplate>
    </asp:ListView>
</asp:Content>
