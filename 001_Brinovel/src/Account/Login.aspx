<%@ Page Title="تسجيل الدخول" Language="C#" MasterPageFile="~/Light.Master" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="Login" %>
<%@ Register Src="~/Account/OpenAuthProviders.ascx" TagPrefix="uc" TagName="OpenAuthProviders" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <div class="login">
        <dx:ASPxLabel ID="lblUserName" runat="server" Text="اسم المستخدم" AssociatedControlID="tbUserName" />
        <dx:ASPxTextBox ID="tbUserName" runat="server" Width="100%">
            <ValidationSettings ValidationGroup="login" ErrorDisplayMode="Text" ErrorTextPosition="Bottom">
                <RequiredField IsRequired="true" ErrorText="أدخل اسم المستخدم" />
            </ValidationSettings>
        </dx:ASPxTextBox>
        <dx:ASPxLabel ID="lblPassword" runat="server" Text="كلمة المرور" AssociatedControlID="tbPassword" />
        <dx:ASPxTextBox ID="tbPassword" runat="server" Password="true" Width="100%" />
        <dx:ASPxButton ID="btnLogin" runat="server" Text="دخول" OnClick="btnLogin_Click" ValidationGroup="login" />
        <uc:OpenAuthProviders runat="server" ID="OpenAuthLogin" />
    </div>
</asp:Content>
