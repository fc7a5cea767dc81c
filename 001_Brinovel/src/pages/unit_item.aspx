<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="unit_item.aspx.cs" Inherits="pages_unit_item" %>
<%@ Register Src="~/userControls/unit_item.ascx" TagPrefix="uc1" TagName="unit_item" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:unit_item runat="server" ID="uc_test" />
</asp:Content>
