<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="others.aspx.cs" Inherits="pages_others" %>



<%@ Register Src="~/userControls/setting_others.ascx" TagPrefix="uc1" TagName="setting_others" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:setting_others runat="server" ID="uc_test" />
 
  </asp:Content>
