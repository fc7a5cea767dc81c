<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_adj.aspx.cs" Inherits="pages_print_adj" %>



<%@ Register Src="~/userControls/adj_print.ascx" TagPrefix="uc1" TagName="adj_print" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:adj_print runat="server" ID="uc_test" />
 
</asp:Content>
