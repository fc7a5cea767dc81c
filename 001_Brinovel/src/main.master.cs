/*
 * Main master page that builds its side navigation from the user's privileges. On first load it
 * binds the nav bar. For a user with user_id in session, it hides the item selected by each row's
 * id and c_id in the inherited priv_list2 table, then hides every group left with no visible item.
 * Without a session user, it hides every item. Binding also fills add links for items named 3, 4
 * and 7, and afterwards selects the item whose link contains the current page name and opens its
 * group.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using DevExpress.Web;
using System.Web.UI;
using mohaseb;

public partial class MainMaster : MasterBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ASPxNavBar2.DataBind();
            if (Session["user_id"]!=null)
            {
                DataTable dt = priv_list2;
                // A null privilege table returns before the group pass, so every item and group
                // stays as bound.
                if (dt == null) 
                    return;
                // Each row takes at most one branch, and the if/else order decides overlaps. A row
                // with id 14 and c_id 2 hides Groups[2].Items[2], while id 14 with any other c_id
                // falls through to Groups[3].Items[0]. Rows matching no branch change nothing.
                foreach (DataRow dr in dt.Rows)
                { 
                    // id 1 picks an item by c_id: 2 hides the first item of group 0, 3 hides the
                    // sixth, and other c_id values hide nothing.
                    if ((int)dr["id"]==(1)&& (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[0].Items[0].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == (4) && (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[0].Items[1].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 2 && (int)dr["c_id"] == 2)
                    {
                        // The pair id 2, c_id 2 is the only case that hides two items at once.
                        ASPxNavBar2.Groups[0].Items[2].ClientVisible = false;
                        ASPxNavBar2.Groups[0].Items[3].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 3)
                    {
                        ASPxNavBar2.Groups[0].Items[4].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 1 && (int)dr["c_id"] == 3)
                    {
                        ASPxNavBar2.Groups[0].Items[5].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 5)
                    {
                        ASPxNavBar2.Groups[0].Items[6].ClientVisible = false;
                    }

                    else if ((int)dr["id"] == 6 && (int)dr["c_id"] == 1)
                    {
                        // In group 1, each of ids 6, 7 and 8 covers two adjacent items, c_id 1 the
                        // first and c_id 2 the second; for example, id 7 with c_id 2 hides
                        // Items[3].
                        ASPxNavBar2.Groups[1].Items[0].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 6 && (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[1].Items[1].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 7 && (int)dr["c_id"] == 1)
                    {
                        ASPxNavBar2.Groups[1].Items[2].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 7 && (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[1].Items[3].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 8 && (int)dr["c_id"] == 1)
                    {
                        ASPxNavBar2.Groups[1].Items[4].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 8 && (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[1].Items[5].ClientVisible = false;
                    }

                    else if ((int)dr["id"] == 9 && (int)dr["c_id"] == 1)
                    {
                        ASPxNavBar2.Groups[2].Items[0].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 12 && (int)dr["c_id"] == 1)
                    {
                        ASPxNavBar2.Groups[2].Items[1].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 14 && (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[2].Items[2].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 13 && (int)dr["c_id"] == 1)
                    {
                        ASPxNavBar2.Groups[2].Items[3].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 13 && (int)dr["c_id"] == 2)
                    {
                        ASPxNavBar2.Groups[2].Items[4].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 14)
                    {
                        ASPxNavBar2.Groups[3].Items[0].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 18)
                    {
                        // Groups 4 and 5 go by id alone: ids 18 to 21 and 25 cover group 4, and
                        // ids 22 to 24 cover group 5.
                        ASPxNavBar2.Groups[4].Items[0].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 19)
                    {
                        ASPxNavBar2.Groups[4].Items[1].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 20)
                    {
                        ASPxNavBar2.Groups[4].Items[2].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 21)
                    {
                        ASPxNavBar2.Groups[4].Items[3].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 25)
                    {
                        ASPxNavBar2.Groups[4].Items[4].ClientVisible = false;
                    }
                    
                    
                    else if ((int)dr["id"] == 22)
                    {
                        ASPxNavBar2.Groups[5].Items[0].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 23)
                    {
                        ASPxNavBar2.Groups[5].Items[1].ClientVisible = false;
                    }
                    else if ((int)dr["id"] == 24)
                    {
                        ASPxNavBar2.Groups[5].Items[2].ClientVisible = false;
                    }
                }

                int sum1 = 0;
                // A group stays shown only if at least one of its items is still ClientVisible
                // after the privilege rows, so a group whose items were all hidden disappears with
                // them.
                for (int i = 0; i < ASPxNavBar2.Groups.Count; i++)
                {
                    bool visible = false;
                    for (int j = 0; j < ASPxNavBar2.Groups[i].Items.Count; j++)
                    {
                        if (ASPxNavBar2.Groups[i].Items[j].ClientVisible)
                        {
                            visible = true;
                            sum1 = sum1 + (ASPxNavBar2.Groups[i].Items.Count);
                            break;
                        }
                    }
                    ASPxNavBar2.Groups[i].ClientVisible = visible;
                }
            }
            else
            {
                // Items here is the nav bar's list of all items across groups; the groups keep
                // their bound visibility.
                for (int i = 0; i < ASPxNavBar2.Items.Count; i++)
                    ASPxNavBar2.Items[i].ClientVisible = false;
            }
        }
    }
    protected void ASPxNavBar2_ItemClick(object source, DevExpress.Web.NavBarItemEventArgs e)
    {
        Session["tr_id"]=null;
    }
    protected void ASPxNavBar1_ItemDataBound(object source, NavBarItemEventArgs e)
    {
        // Only items named 3, 4 and 7 get a link here, each pointing at its add page with id=0;
        // other items keep the URL they were bound with.
        if (e.Item.Name=="3")
        {
            e.Item.NavigateUrl= "pages/add_move.aspx?id=0";
        }
        else if (e.Item.Name == "4")
        {
            e.Item.NavigateUrl = "pages/add_adj.aspx?id=0";
        }
        else if (e.Item.Name == "7")
        {
            e.Item.NavigateUrl = "pages/add_inv.aspx?id=0";
        }
    }
    protected void ASPxNavBar2_DataBound(object sender, EventArgs e)
    {
        // Takes the file name after the last slash; for example, /pages/add_inv.aspx gives
        // add_inv.aspx, which is matched as a substring of each item's link.
        string pageUrl = Request.Path.Substring(Request.Path.LastIndexOf("/") + 1);
        ASPxNavBar curNavBar = (ASPxNavBar)sender;
        // The first matching item wins: selecting it and opening its group marks the current page,
        // and the return ignores later matches. With no match, the selection is left unchanged.
        for (int i = 0; i < curNavBar.Items.Count; i++)
        {
            if (curNavBar.Items[i].NavigateUrl.Contains(pageUrl))
            {
                curNavBar.ActiveGroup = curNavBar.Items[i].Group;
                curNavBar.SelectedItem = curNavBar.Items[i];
                return;
            }
        }
    }
}
