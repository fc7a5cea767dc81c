<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_inv.aspx.cs" Inherits="pages_print_inv" %>



<%@ Register Src="~/userControls/inv_print.ascx" TagPrefix="uc1" TagName="inv_print" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:inv_print runat="server" ID="uc_test" />
 
</asp:Content>
