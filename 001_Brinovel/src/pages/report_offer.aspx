<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_offer.aspx.cs" Inherits="pages_report_offer" %>





<%@ Register Src="~/userControls/offer_list.ascx" TagPrefix="uc1" TagName="offer_list" %>



<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:offer_list runat="server" ID="uc_test"  />
  </asp:Content>
