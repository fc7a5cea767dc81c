<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_inv.aspx.cs" Inherits="pages_report_inv" %>
<%@ Register Src="~/userControls/inv_list.ascx" TagPrefix="uc1" TagName="inv_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:inv_list runat="server"  ID="uc_test"/>
 
  </asp:Content>
