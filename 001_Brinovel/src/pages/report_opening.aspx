<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_opening.aspx.cs" Inherits="pages_report_opening" %>



<%@ Register Src="~/userControls/opening_list.ascx" TagPrefix="uc1" TagName="opening_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:opening_list runat="server" ID="uc_test"  />
</asp:Content>
