<%@ Control Language="C#" AutoEventWireup="true" CodeFile="setting_others.ascx.cs" Inherits="userControls_setting_others" %>
<dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" RightToLeft="True">
    <Items>
        <dx:LayoutItem Caption="طريقة الطباعة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="printer_type" runat="server" RepeatDirection="Horizontal"><Items><dx:ListEditItem Text="صفحة PDF" Value="0" /><dx:ListEditItem Text="طابعة حرارية" Value="1" /></Items></dx:ASPxRadioButtonList>
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="طريقة حساب التكلفة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="avg_type" runat="server" RepeatDirection="Horizontal"><Items><dx:ListEditItem Text="المتوسط المرجح" Value="0" /><dx:ListEditItem Text="آخر سعر شراء" Value="1" /></Items></dx:ASPxRadioButtonList>
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="الصندوق الافتراضي"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="cash_type_rl" runat="server" DataSourceID="SqlDataSource_cash" TextField="name" ValueField="id" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="الطابعة الحرارية"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="thermal_printer_name" runat="server" DropDownStyle="DropDown" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="ملاحظات الإيصال الحراري"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxMemo ID="thermal_remarks" runat="server" Rows="3" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="ملاحظات كشف الحساب"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxMemo ID="account_remarks" runat="server" Rows="3" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxCheckBox ID="qty_nevgative" runat="server" Text="السماح بالبيع بالسالب" /><br />
            <dx:ASPxCheckBox ID="cost_price" runat="server" Text="إعادة حساب التكلفة عند فتح الفاتورة" /><br />
            <dx:ASPxCheckBox ID="doc_negative" runat="server" Text="السماح بتجاوز رصيد الصندوق" /><br />
            <dx:ASPxCheckBox ID="item_price_edit" runat="server" Text="تعديل سعر البيع وحفظه" /><br />
            <dx:ASPxCheckBox ID="paid_amount" runat="server" Text="إظهار المبلغ المدفوع" /><br />
            <dx:ASPxCheckBox ID="bill_type" runat="server" Text="نوع الفاتورة الافتراضي نقدي" /><br />
            <dx:ASPxCheckBox ID="qr_bill" runat="server" Text="رمز QR في الفاتورة" /><br />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxButton ID="ASPxFormLayout1_E2" runat="server" Text="حفظ" OnClick="ASPxFormLayout1_E2_Click" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
    </Items>
</dx:ASPxFormLayout>
<asp:SqlDataSource ID="SqlDataSource_cash" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from customers where acc_p_id=121 and comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
