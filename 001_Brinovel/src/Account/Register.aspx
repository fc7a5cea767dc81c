<%@ Page Title="تسجيل مستخدم" Language="C#" MasterPageFile="~/SiteLogin.Master" AutoEventWireup="true" CodeFile="Register.aspx.cs" Inherits="Register" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>تسجيل مستخدم جديد</h2>
    <div class="login">
        <dx:ASPxTextBox ID="tbUserName" runat="server" NullText="اسم المستخدم" />
        <dx:ASPxTextBox ID="tbEmail" runat="server" NullText="البريد الإلكتروني" />
        <dx:ASPxTextBox ID="tbPassword" runat="server" Password="true" NullText="كلمة المرور" />
        <dx:ASPxButton ID="btnCreateUser" runat="server" Text="تسجيل" OnClick="btnCreateUser_Click" />
        <dx:ASPxLabel ID="ErrorMessage" runat="server" ForeColor="Red" />
    </div>
</asp:Content>
