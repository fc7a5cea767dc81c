<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_offer.aspx.cs" Inherits="pages_add_offer" %>
<%@ Register Src="~/userControls/offer_edit.ascx" TagPrefix="uc1" TagName="offer_edit" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:offer_edit runat="server" ID="uc_test" />
</asp:Content>
