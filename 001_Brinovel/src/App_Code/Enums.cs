// Page ids (the argument of VerifyPermission), document kinds and callback codes that the code names.
public enum pagePrivilages { View = 1 }

public enum PagePermission { Add_Permission = 4 }

public enum Session_item { user_profile_adj = 7 }

public enum UserControlPermissionNames { move = 6 }

// Callback parameters of the opening-balance form besides 1/-1 (debit/credit).
public enum js_mode { Update = 2, Delete = 3, Back = -200, Refresh = -300 }

namespace mohaseb
{
    /// <summary>
    /// Only the members named here exist. Other ids are passed as plain numbers.
    /// </summary>
    public static class global
    {
        public enum permissions { bill = 8 }

        public enum Bill_type { inv_adj_bill = 4, valued_inventory_check = 7 }
    }
}

namespace DB
{
    /// <summary>
    /// add_bill passes BUY_BILL as the transaction type to get_item_price for the third value it
    /// returns.
    /// </summary>
    public enum BillType { SALE_BILL = 1, BUY_BILL = 2, ADJUST = 4 }
}

// Namespaces that files import without using a type from them.
namespace Mohaseb { internal static class NamespaceMarker { } }
namespace mohaseb.utilites { internal static class NamespaceMarker { } }
namespace App_Code { internal static class NamespaceMarker { } }
namespace App_GlobalResources { internal static class NamespaceMarker { } }
namespace Mail { internal static class NamespaceMarker { } }
namespace DataAccessLayer.BLL { internal static class NamespaceMarker { } }
namespace System.Web.UI.DataVisualization.Charting { internal static class NamespaceMarker { } }
