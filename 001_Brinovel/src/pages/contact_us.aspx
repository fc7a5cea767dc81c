<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="contact_us.aspx.cs" Inherits="pages_contact_us" %>
<%@ Register Src="~/userControls/contacts.ascx" TagPrefix="uc1" TagName="contacts" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:contacts runat="server" id="contacts" />
  </asp:Content>
