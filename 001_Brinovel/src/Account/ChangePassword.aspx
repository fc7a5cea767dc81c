<%@ Page Title="تغيير كلمة المرور" Language="C#" MasterPageFile="~/SiteLogin.Master" AutoEventWireup="true" CodeFile="ChangePassword.aspx.cs" Inherits="ChangePassword" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2 id="PageHeader" runat="server">تغيير كلمة المرور</h2>
    <p id="PageDescription" runat="server"></p>
    <div class="login">
        <dx:ASPxTextBox ID="tbCurrentPassword" runat="server" Password="true" NullText="كلمة المرور الحالية" />
        <dx:ASPxTextBox ID="tbPassword" runat="server" Password="true" NullText="كلمة المرور الجديدة" />
        <dx:ASPxButton ID="btnChangePassword" runat="server" Text="تغيير" OnClick="btnChangePassword_Click" />
        <dx:ASPxButton ID="btnSetPassword" runat="server" Text="تعيين" Visible="false" OnClick="btnSetPassword_Click" />
        <dx:ASPxLabel ID="ErrorMessage" runat="server" ForeColor="Red" />
    </div>
</asp:Content>
