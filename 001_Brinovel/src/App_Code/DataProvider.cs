using System.Collections;
using System.Collections.Generic;
using System.Data;

public static class DataProvider
{
    // The units an item is sold in (its unit conversions), for the unit combo of the bill lines.
    public static IEnumerable GetUnits(int item_id)
    {
        List<object> units = new List<object>();
        // Ordered by u_val, so the smallest unit comes first. item_id is an int, so only digits go
        // into the SQL.
        DataTable dt = new DB.fun().Get_Data("select b.id,b.name,a.u_val from unit_item a,units b where a.unit_id=b.id and a.item_id=" + item_id + " order by a.u_val");
        // When Get_Data returns no table, the result is an empty list.
        if (dt != null)
            foreach (DataRow dr in dt.Rows)
                units.Add(new { id = dr["id"], name = dr["name"], u_val = dr["u_val"] });
        return units;
    }
}
