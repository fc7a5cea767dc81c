<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="page_test_tr.aspx.cs" Inherits="_Test" %>
<%@ Register Src="~/userControls/users.ascx" TagPrefix="uc1" TagName="users" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:users runat="server" ID="uc_test" />
</asp:Content>
