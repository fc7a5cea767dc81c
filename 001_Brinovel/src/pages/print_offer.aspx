<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_offer.aspx.cs" Inherits="pages_print_offer" %>
<%@ Register Src="~/userControls/offer_print.ascx" TagPrefix="uc1" TagName="offer_print" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:offer_print runat="server" ID="uc_test" />
</asp:Content>
