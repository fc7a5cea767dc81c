<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_daily.aspx.cs" Inherits="pages_add_daily" %>



<%@ Register Src="~/userControls/transactions_daily.ascx" TagPrefix="uc1" TagName="transactions_daily" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:transactions_daily runat="server" ID="uc_test" />
 
</asp:Content>
