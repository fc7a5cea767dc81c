<%@ Page Language="C#" AutoEventWireup="true" CodeFile="report_other_template.aspx.cs" Inherits="pages_report_other_template" %>
<%@ Register Src="~/userControls/report_other_template.ascx" TagPrefix="uc1" TagName="report_other_template" %>
<!DOCTYPE html>
<html dir="rtl" lang="ar">
<head runat="server"><meta charset="utf-8" /><title></title></head>
<body>
    <form id="form1" runat="server">
        <uc1:report_other_template runat="server" ID="uc_test" />
    </form>
</body>
</html>
