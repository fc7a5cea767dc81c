<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_move.aspx.cs" Inherits="pages_report_move" %>



<%@ Register Src="~/userControls/move_list.ascx" TagPrefix="uc1" TagName="move_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:move_list runat="server" ID="uc_test" />
 
  </asp:Content>
