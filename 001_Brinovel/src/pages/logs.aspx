<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="logs.aspx.cs" Inherits="pages_logs" %>
<%@ Register Src="~/userControls/logs.ascx" TagPrefix="uc1" TagName="logs" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:logs runat="server" ID="uc_test" />
</asp:Content>
