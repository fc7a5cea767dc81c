<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_move.aspx.cs" Inherits="pages_print_move" %>



<%@ Register Src="~/userControls/move_print.ascx" TagPrefix="uc1" TagName="move_print" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:move_print runat="server" ID="uc_test" />
 
  </asp:Content>
