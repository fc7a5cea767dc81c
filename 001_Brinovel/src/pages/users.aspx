<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="users.aspx.cs" Inherits="pages_users" %>
<%@ Register Src="~/userControls/user_setting.ascx" TagPrefix="uc1" TagName="user_setting" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:user_setting runat="server" ID="uc_test" />
</asp:Content>
