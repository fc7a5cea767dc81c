<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_move.aspx.cs" Inherits="pages_add_move" %>




<%@ Register Src="~/userControls/move_edit.ascx" TagPrefix="uc1" TagName="move_edit" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
      <uc1:move_edit runat="server" ID="uc_test"  />

</asp:Content>
