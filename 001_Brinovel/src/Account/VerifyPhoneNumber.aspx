<%@ Page Title="تأكيد رقم الجوال" Language="C#" MasterPageFile="~/SiteLogin.Master" AutoEventWireup="true" CodeFile="VerifyPhoneNumber.aspx.cs" Inherits="VerifyPhoneNumber" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>تأكيد رقم الجوال</h2>
    <div class="login">
        <dx:ASPxHiddenField ID="HiddenField" runat="server" />
        <dx:ASPxTextBox ID="Code" runat="server" NullText="رمز التحقق" />
        <dx:ASPxButton ID="btnCode" runat="server" Text="تأكيد" OnClick="Code_Click" />
    </div>
</asp:Content>
