<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_items_balance.aspx.cs" Inherits="pages_report_items_balance" %>



<%@ Register Src="~/userControls/items_balance_list.ascx" TagPrefix="uc1" TagName="items_balance_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:items_balance_list runat="server" ID="uc_test"  />
</asp:Content>
