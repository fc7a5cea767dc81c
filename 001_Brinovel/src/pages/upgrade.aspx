<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="upgrade.aspx.cs" Inherits="pages_upgrade" %>

<%@ Register Src="~/userControls/upgrade_uc.ascx" TagPrefix="uc1" TagName="upgrade_uc" %>


<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:upgrade_uc runat="server" ID="upgrade_uc" />
</asp:Content>
