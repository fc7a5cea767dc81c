<%@ Application Language="C#" %>
<script runat="server">
    void Session_Start(object sender, EventArgs e)
    {
        // The editors keep their scratch rows (items_temp, tr_p_temps) per session under this id.
        Session["session_id"] = Session.SessionID;
    }
</script>
