/*
 * Shared data-access and utility class for a web application backed by an ODBC database. Most
 * query helpers open their own connection per call and bind values through add_params. The helpers
 * ending in 3 instead reuse the conn2/comm2 fields. Failures are written to the logs table through
 * insert_log and reported as null, 0 or a partial result rather than thrown. On top of these
 * helpers sit balance, price, stock-count and bill queries, plus a machine-identity and licence
 * check that combines the local hd_valid table with remote REST calls. Static helpers handle
 * header text, the logo thumbnail, PDF download responses and a tag-length-value byte block built
 * from a bill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using RestSharp;
using Newtonsoft.Json;
using System.Threading;
using System.Web.SessionState;
using System.Globalization;
using System.Text;
using System.Net.NetworkInformation;


using DevExpress.Web;
using DevExpress.XtraPrintingLinks;
using DevExpress.XtraPrinting;
using System.Net.Mime;

namespace DB
{
	/// <summary>
	/// Instances hold one connection string and the last error message, while the static fields are
	/// shared by every instance and every request in the process.
	/// </summary>
	public class fun
	{
		/// <summary>
		/// Read from the "ConnectionString" entry on construction; every per-call connection and
		/// read_imei's prefix come from it.
		/// </summary>
		public string conn_string ;
		public fun() { conn_string = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString; }
		public string query="";
		public string exception = "";
		/// <summary>
		/// Used only by the methods ending in 3; the caller must create conn2 and comm2 and attach
		/// comm2 to conn2 first, since nothing here assigns them.
		/// </summary>
		public OdbcConnection conn2;
		public OdbcCommand comm2;
		public static int screen_no=1,module_no=1;
		public static string [] header_s;

		public static string app_ver="1.10000";
		/// <summary>
		/// Machine identity cached for the whole process: read_imei fills it once, and
		/// set_block_status and check_lisence both key hd_valid rows on it.
		/// </summary>
		public static string imei="";
		public static string error="";
		public static System.Drawing.Image myThumbnail;
		/// <summary>
		/// Set by check_black_list_mac's callback and by set_block_status, so callers can tell when
		/// the asynchronous blacklist answer has been applied.
		/// </summary>
		public static bool block_done=false;
		public static bool update_done = false;

		/// <summary>
		/// Builds a quoted, comma-separated list such as '4','7' for an IN clause, e.g. {4,7} gives
		/// "'4','7',", and the last comma is cut.
		/// </summary>
		public string castLongToStrin(long []ids) {
		string s="";
			for (int i = 0; i < ids.Length; ++i) {
				s+="'"+ids[i].ToString()+"',";
			}
			// With an empty array s is "", so Substring(0,-1) throws ArgumentOutOfRangeException.
			return s.Substring(0,s.Length-1);
		}

		public string CastStrin(string txt)
		{
			// Splitting on the quote and rejoining with two quotes doubles each quote. For
			// example, O'Neil splits into "O" and "Neil", which become "O''Neil''".
			string []str=txt.Split('\'');
			string txt_in="";
			for (int i=0;i<str.Length;++i)
			{
				txt_in+=str[i]+"''";
			}

			// Drops the pair added after the last piece, so "O''Neil''" becomes "O''Neil", and the
			// result is then wrapped in outer quotes.
			txt_in=txt_in.Substring(0,txt_in.Length-2);
			return "'"+txt_in+"'";
		}

		private static string escape_sql(string value_)
		{
			// Null becomes an empty string, so a null value matches rows whose column is empty
			// text.
			return value_ == null ? "" : value_.Replace("'", "''");
		}

		// SQL values go as ODBC parameters: each ? in the statement takes the next of args, in order.
		// A double goes as the text that SQL built from it held (the driver would send all its 17 digits).
		private static void add_params(OdbcCommand comm, object[] args)
		{
			comm.Parameters.Clear();
			// Parameters are cleared first because ExecuteTransaction reuses one command for
			// several statements; a null value is sent as DBNull.
			if (args != null) foreach (object a in args) comm.Parameters.AddWithValue("", a is double ? ((double)a).ToString(CultureInfo.InvariantCulture) : (a ?? DBNull.Value));
		}

		// A statement with its values, for ExecuteTransaction.
		public class sql_p
		{
			public string sql;
			public object[] args;
			public sql_p(string sql_, params object[] args_) { sql = sql_; args = args_; }
		}

        /// <summary>
        /// Returns the first column of the first row as text, or null when there are no rows or the
        /// statement fails; the caller cannot tell these two cases apart.
        /// </summary>
        public string excute_query(string sql, params object[] args)
		{
			string _id=null;
			OdbcConnection conn = new OdbcConnection(conn_string);
			OdbcCommand comm2 = new OdbcCommand();
			comm2.Connection=conn;
			comm2.CommandText=sql;
			add_params(comm2, args);
			try
			{
                // The reader is closed before the connection, and the connection is opened inside
                // try so that a failed open is also logged and yields null.
                conn.Open();
				OdbcDataReader dr=comm2.ExecuteReader();
				if (dr.Read())
                    _id= dr[0].ToString();
				
				dr.Close();
                conn.Close();
				return _id;
			}
			catch (Exception exc)
			{
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                // Quotes in the SQL are turned into * so the logged text can sit inside
                // insert_log's quoted literal.
                insert_log("exec_query:" + sql.Replace("'", "*") + ":" + exc.Message);
				return _id;
			}

		}


        /// <summary>
        /// Like excute_query but returns every column of the first row as strings, with DBNull as
        /// ""; null means no row or a failure.
        /// </summary>
        public string[] excute_query_row(string sql, params object[] args)
        {
            string[] _id = null;
            OdbcConnection conn = new OdbcConnection(conn_string);
            OdbcCommand comm2 = new OdbcCommand();
            comm2.Connection = conn;
            comm2.CommandText = sql;
            add_params(comm2, args);
            try
            {
                conn.Open();
                OdbcDataReader dr = comm2.ExecuteReader();
                if (dr.Read())
                {
                    _id = new string[dr.FieldCount];
                    for (int i = 0; i < dr.FieldCount; ++i)
                    {
                        _id[i] = dr[i].ToString();
                    }
                }

                dr.Close();
                conn.Close();
                return _id;
            }
            catch (Exception exc)
            {
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                insert_log("exec_query:" + sql.Replace("'", "*") + ":" + exc.Message);
                return _id;
            }

        }

        /// <summary>
        /// Returns each row as an ArrayList of strings. If reading fails midway, the rows read so
        /// far are returned, so a partial list is possible.
        /// </summary>
        public List<ArrayList> excute_query_list(string sql, params object[] args)
        {
            List<ArrayList> retval = new List<ArrayList>();
            OdbcConnection conn = new OdbcConnection(conn_string);
            OdbcCommand comm2 = new OdbcCommand();
            comm2.Connection = conn;
            comm2.CommandText = sql;
            add_params(comm2, args);
            try
            {
                conn.Open();
                OdbcDataReader dr = comm2.ExecuteReader();
                while (dr.Read())
                {
                    ArrayList row = new ArrayList();
                    for (int i = 0; i < dr.FieldCount; ++i)
                    {                        
                        row.Add(dr[i].ToString());
                    }                    
                    retval.Add(row);
                }

                dr.Close();
                conn.Close();
                return retval;
            }
            catch (Exception exc)
            {
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                insert_log("exec_query:" + sql.Replace("'", "*") + ":" + exc.Message);
                return retval;
            }

        }

        /// <summary>
        /// Runs on the shared conn2 and opens it only when it is not already open. After success
        /// the connection stays open for the next call, and only a failure closes it.
        /// </summary>
        public string excute_query3(string sql)
		{
			string _id=null;
			comm2.CommandText=sql;
			try
			{
                if(conn2.State != System.Data.ConnectionState.Open)conn2.Open();

				OdbcDataReader dr=comm2.ExecuteReader();
				if (dr.Read())
                    _id= dr[0].ToString();
				dr.Close();
				return _id;
			}
			catch (Exception exc)
			{
                if (conn2.State == System.Data.ConnectionState.Open) conn2.Close();
				insert_log("exec_query:"+sql.Replace("'","*")+":"+exc.Message);
				return _id;
			}

		}


		/// <summary>
		/// Returns ExecuteNonQuery's affected-row count, or 0 on failure, which also stores the
		/// message in the exception field.
		/// </summary>
		public int excute_query_update_del(string sql, params object[] args)
		{
            OdbcConnection conn = new OdbcConnection(conn_string);
			OdbcCommand comm2 = new OdbcCommand();
			comm2.Connection=conn;
			int ret_=0;
			try
			{
				comm2.CommandText=sql;
				add_params(comm2, args);
                conn.Open();
				ret_= comm2.ExecuteNonQuery();
                conn.Close();
				return ret_;

			}
			catch (Exception exc)
			{
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
				exception=exc.Message;

				insert_log(exception+":"+sql.Replace("'","*"));
				// During a web request the encoded message and SQL are written into the page,
				// except for messages carrying any of the four listed error codes, which are only
				// logged.
				if (HttpContext.Current != null && !(exception.Contains ("ERROR [42701]") || exception.Contains("ERROR [23505]")|| exception.Contains("ERROR [42P07]")||exception.Contains("ERROR [42710]")))
					HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(exception+":"+sql)+"<br>");
				return ret_;
			}
		}
		/// <summary>
		/// Shared-connection form of excute_query_update_del with the same error handling; it
		/// leaves conn2 open after success.
		/// </summary>
		public int excute_query_update_del3(string sql )
		{
			int ret_=0;
			try
			{
				comm2.CommandText=sql;
                if (conn2.State != System.Data.ConnectionState.Open) conn2.Open();
				ret_= comm2.ExecuteNonQuery();
				return ret_;

			}
			catch (Exception exc)
			{
                if (conn2.State == System.Data.ConnectionState.Open) conn2.Close();
				exception=exc.Message;

				insert_log(exception+":"+sql.Replace("'","*"));
				if (HttpContext.Current != null && !(exception.Contains ("ERROR [42701]") || exception.Contains("ERROR [23505]")|| exception.Contains("ERROR [42P07]")||exception.Contains("ERROR [42710]")))
					HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(exception+":"+sql)+"<br>");
				return ret_;
			}
		}
		/// <summary>
		/// Runs SQL text with no parameters and no logging. insert_log uses it, so a failing log
		/// insert ends here instead of recursing back into insert_log.
		/// </summary>
		public int excute_query_update_del2(string sql )
        {            
            OdbcConnection conn = new OdbcConnection(conn_string);
            OdbcCommand comm2 = new OdbcCommand();
            comm2.Connection=conn;
            
                int ret_=0;
			try
			{
				comm2.CommandText=sql;
				conn.Open();
				ret_= comm2.ExecuteNonQuery();
				conn.Close();
				return ret_;

			}
			catch (Exception exc)
			{
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
				exception=exc.Message;

				return ret_;
			}
		}

		/// <summary>
		/// Returns the first result table, or null on failure. A statement that yields no result
		/// set makes Tables[0] throw, which also ends in null.
		/// </summary>
		public DataTable Get_Data(string sql, params object[] args)
		{
            OdbcConnection conn = new OdbcConnection(conn_string);
            DataTable dt = null;
            OdbcCommand comm2 = new OdbcCommand();
            comm2.Connection = conn;
            try
            {
                comm2.CommandText = sql;
                add_params(comm2, args);
                
                conn.Open();
                OdbcDataAdapter adp = new OdbcDataAdapter(comm2);
                DataSet ds = new DataSet();
                adp.Fill(ds);
                comm2.Dispose();
                conn.Close();
                return ds.Tables[0];

            }
            catch (Exception exc)
            {
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                exception = exc.Message;

                insert_log(exception + ":" + sql.Replace("'", "*"));
                return dt;
            }

		}

		/// <summary>
		/// Shared-connection variant of Get_Data; conn2 is left open when the fill succeeds.
		/// </summary>
		public DataTable Get_Data3(string sql )
		{
			DataTable  dt=null;
			try
			{
				comm2.CommandText=sql;
                if (conn2.State != System.Data.ConnectionState.Open) conn2.Open();
				OdbcDataAdapter adp =new OdbcDataAdapter (comm2);
				DataSet ds=new DataSet ();
				adp.Fill(ds);
				return ds.Tables[0];

			}
			catch (Exception exc)
			{
                if (conn2.State == System.Data.ConnectionState.Open) conn2.Close();
				exception=exc.Message;

				insert_log(exception+":"+sql.Replace("'","*"));
				return dt;
			}
		}

		public int insert_log(string log_)
		{
			// Quotes are replaced by * rather than doubled, so the log text never closes the
			// literal early.
			return excute_query_update_del2("insert into logs(name) values('"+log_.Replace ("'","*")+"');");
        }

		/// <summary>
		/// Sums the pending amount of a document's temporary lines for one session, user and
		/// company, and returns its absolute value, or 0.
		/// </summary>
		public double get_doc_account_pending(string session_id,string user_id,string tr_id,string comp_id)
		{
			double bal=0;
			// Zero prices count as 1. A line with t_cus_id on the customer adds -out*curr/p_curr,
			// and any other line adds in_*out*curr/p_curr. For example, out=100, curr_price=2,
			// p_curr_price=0 gives -200, and abs turns this into 200.
			string sql =@"select COALESCE(abs (sum(case when (b.t_cus_id=a.id) then -1*b.out*
(case when b.curr_price=0 then 1 else
b.curr_price end )
/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end ) else  (b.in_*b.out*(case when b.curr_price=0 then 1 else
b.curr_price end )/(case when b.p_curr_price=0 then 1 else
b.p_curr_price end )) end)),0) as _id from  tr_p_temps b, customers a where
(b.cus_id=a.id or b.t_cus_id=a.id) and session_id='"+escape_sql(session_id)+@"' and user_id='"+escape_sql(user_id)+
@"' and p_id='"+escape_sql(tr_id)+"' and a.comp_id='"+escape_sql(comp_id)+"' ";
			string bal_s = excute_query(sql);
			// double.Parse uses the current culture, so the database's decimal separator must
			// match it.
			if(bal_s != null)bal = double.Parse(bal_s);
			return bal;
		}

		/// <summary>
		/// Net balance of one account in one currency for a company; b_name is matched against
		/// cus_id.
		/// </summary>
		public double get_account_bal(string cus_id,string comp_id,string curr_id)
		{
			double bal=0;
			// Each row's value is -out when t_cus_id equals b_id, otherwise in*out. The expression
			// takes (abs of the negative sum minus abs of the positive sum)*-1, which equals the
			// plain net sum: values 50 and -20 give (20-50)*-1 = 30.
			string sql=@"select   (COALESCE(abs( sum(case when (case when (a.t_cus_id=a.b_id) then -1*a.out else     
                   (a.in*a.out) end)>= 0 then 0 else  (case when (a.t_cus_id=a.b_id) then -1*a.out else     
                        (a.in * a.out) end)  end )),0)   
                            -COALESCE(abs(sum(case when(case when(a.t_cus_id = a.b_id) then - 1 * a.out else
                (a.in * a.out) end)>= 0 then(case when(a.t_cus_id = a.b_id) then - 1 * a.out else
                (a.in * a.out) end) else 0 end )),0)) *-1
                   AS f2
     FROM cus_tr_curr_view a
   where  a.a_id is not null
and a.comp_id = '"+escape_sql(comp_id)+@"' and a.b_name = '"+escape_sql(cus_id)+"' and d_id = '"+escape_sql(curr_id)+"' ";
			string bal_s = excute_query(sql);
			if(bal_s != null)bal = double.Parse(bal_s);
			return bal;
		}

		/// <summary>
		/// Writes a FAILED marker for block_ 1 and a SUCESS marker otherwise, each followed by
		/// imei, into f3 of the machine's hd_valid row; check_lisence later reads this marker.
		/// </summary>
		public void set_block_status(int block_)
		{
			// Without an identity there is no row to mark, so nothing is written and block_done
			// stays unchanged.
			if(imei == null || imei == "" || imei.Length == 0)
				return ;
		
			string session_ = "";
			if(block_ == 1)
			 session_ = "FAILED"+imei;
			else
			 session_ = "SUCESS"+imei;

			// The marker passes through Encrypt.EncryptString before being stored, and imei is
			// escaped as the row key.
			excute_query(string.Format("update  hd_valid set f3='{0}' where f1='{1}'",Encrypt.EncryptString(session_),escape_sql(imei)));
			block_done = true;
		}

		/// <summary>
		/// True only when the machine has an hd_valid row, its decrypted f3 does not carry a FAILED
		/// marker for this identity, and the current date is no later than the decrypted date in
		/// f2.
		/// </summary>
		public bool check_lisence()
		{
			bool ret = false;

			// Makes sure imei is filled before it is used as the lookup key.
			read_imei();
			DataTable dtt = Get_Data("select f2,f3 from hd_valid where f1='"+escape_sql(imei)+"' ");
			if(dtt == null || dtt.Rows.Count == 0)
			return false;			

			string dtt_ = Encrypt.DecryptString(dtt.Rows[0]["f2"].ToString());
			string session_ = Encrypt.DecryptString(dtt.Rows[0]["f3"].ToString());
			// A blacklist marker written by set_block_status(1) blocks the licence even before the
			// expiry date.
			if(session_.Contains("FAILED") && session_.Contains(imei))
				return false;

			// Any result other than null or "0" counts as licensed; a failed query gives null and
			// therefore false.
			string tmp = excute_query("select count(*) from hd_valid where f1='"+escape_sql(imei)+"' and date('now')<=date('"+escape_sql(dtt_)+"')");
			if(tmp != null && tmp != "0")
				ret = true;
			return ret;
		}

		/// <summary>
		/// Builds the machine identity once per process from WMI disk drives, skipping interface
		/// types listed in hd_exclude. The identity is prefixed with the DSN name taken from the
		/// connection string.
		/// </summary>
		public void read_imei()
		{
			// A cached value only loses its spaces; later calls never query WMI again.
			if(imei != null && imei != "" )
				{
					imei = imei.Replace(" ","");
					return ;
				}
           
			ArrayList arr = new ArrayList();
			string Win32_DiskDrive;
            System.Management.ManagementObjectSearcher searcher =new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
			// Both lookups can return null: a null exclusion table excludes nothing, and a null
			// stored key means no machine is registered yet.
			DataTable dt = Get_Data("select * from hd_exclude");
			string imei_ = excute_query("select f1 from hd_valid");
			bool ff_ =false;
			foreach (System.Management.ManagementObject share in searcher.Get())
			{

				ff_ =false;

				if(dt != null)	{		
					ff_ = false;
					foreach(DataRow ddr in dt.Rows)
					{
						if(ddr["f1"].ToString() == share["InterfaceType"].ToString().Replace(" ",""))
							ff_ = true;
					}
				}

				if(!ff_)	{
							// Each drive becomes Interface-Model-Serial with spaces removed.
							// PNPDeviceID is used when there is no serial, and backslashes and
							// ampersands are removed from that last part.
							Win32_DiskDrive = share["InterfaceType"].ToString().Trim().Replace(" ","")+"-"+
								share["Model"].ToString().Trim().Replace(" ","")+"-"+
							(share["SerialNumber"]==null? share["PNPDeviceID"]:share["SerialNumber"]).ToString().Trim().Replace(" ","").Replace("\\","").Replace("&","") ;

							// With nothing stored, each drive overwrites imei, so the last drive
							// seen wins and the later join is skipped because imei is no longer
							// empty.
							if(imei_ == null)
							{
								arr.Add(Win32_DiskDrive );
								imei= Win32_DiskDrive ;
								continue ;
							}
							// A drive equal to the stored key selects that key as the identity.
							if(imei_ == Win32_DiskDrive )
							{
								imei = imei_;
								continue;
							}
							arr.Add(Win32_DiskDrive );
						}
			}
		
			// When no drive matched and none was taken, all collected drives are joined with
			// "***", for example "A***B".
			if(arr.Count > 0 && imei.Length==0 ) for(int i=0;i<arr.Count;++i) imei = ((imei.Length==0)?"":imei+"***")+arr[i].ToString();			
			imei = imei.Replace(" ","");
			// The DSN prefix is added here, so a connection string "Dsn=inv" and drive
			// "SATA-M1-S9" give "inv-SATA-M1-S9".
			imei = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString.Replace("Dsn=","")+"-"+imei;	
		}

		/// <summary>
		/// Counts transactions with this reference number, type, document id and company; a failed
		/// query returns null, and int.Parse then throws ArgumentNullException.
		/// </summary>
		public int get_doc_tr_id_check2(string bill_no,int tr_type,string tr_id,string comp_id)
		{
			int id=0;
			string sql="select count(*) from transactions where p_ref_no=? and tr_type=? and p_id=? and comp_id=?" ;
			id= int.Parse(excute_query(sql, bill_no, tr_type, tr_id, comp_id));

			return id;
		}

		public int get_bill_tr_id_check2(string bill_no,int tr_type,string comp_id)
		{
			int id=0;
			string sql="select count(*) from bills where bill_no2=? and tr_type=?  and comp_id=?" ;
			id= int.Parse(excute_query(sql, bill_no, tr_type, comp_id));

			return id;
		}

		public int get_doc_tr_id_check(string  bill_no, int bill_id,string tr_id,string comp_id)
		{
			int id=0;
			string sql="select count(*) from transactions where p_ref_no=? and bill_id=? and p_id=? and comp_id=?" ;
			id= int.Parse(excute_query(sql, bill_no, bill_id, tr_id, comp_id));

			return id;
		}

		/// <summary>
		/// Runs the statements in order in one transaction and returns 1 after commit, or 0 after
		/// rollback. Any failing statement undoes all earlier ones.
		/// </summary>
		public int ExecuteTransaction(params object[] sql_s)
		{
			int ret = 0;
			using (OdbcConnection conn = new OdbcConnection(conn_string))
			{
				OdbcCommand comm=new OdbcCommand();
				OdbcTransaction trans_w = null;
				comm.Connection = conn;


				try
				{
					conn.Open();
					trans_w = conn.BeginTransaction();
					comm.Connection = conn;
					comm.Transaction = trans_w;
					for (int i=0;i<sql_s.Length;++i)
					{
						// Items can be sql_p objects or plain strings. A string[] argument binds
						// as the whole list through array covariance, so each element is one
						// statement.
						sql_p s = sql_s[i] as sql_p ?? new sql_p(sql_s[i] as string);
						// Null or empty entries, including items of other types, which become null
						// here, are skipped rather than run.
						if (string.IsNullOrEmpty(s.sql)) continue;
						comm.CommandText=s.sql;
						// Clearing inside add_params keeps one statement's parameters from leaking
						// into the next.
						add_params(comm, s.args);
						comm.ExecuteNonQuery();
					}

					trans_w.Commit();
					ret = 1;
				}
				catch (Exception exc)
				{
					try
					{
						// Rollback and logging are wrapped so that a failure in them still returns
						// 0; the log shows the statement that was running when the failure
						// happened.
						if (trans_w != null) trans_w.Rollback();
						insert_log("exe_transaction:"+exc.Message+":"+comm.CommandText.Replace ("'","*"));
					}
					catch {}
				}
				return ret;
			}
		}

		/// <summary>
		/// Runs the text of every statement element in an XML file as a separate command on one
		/// connection, with no transaction. A failing statement is logged and skipped while the
		/// others still apply.
		/// </summary>
		public void read_xml_file(string file_path)
		{
			OdbcConnection conn = new OdbcConnection(conn_string);
			OdbcCommand comm2 = new OdbcCommand();
			comm2.Connection = conn;

			XmlDocument doc=new XmlDocument ();
			// With no resolver, external DTDs and entities in the file are not fetched during
			// Load.
			doc.XmlResolver = null;
			doc.Load(file_path);
			conn.Open();
			XmlNodeList nodes = doc.GetElementsByTagName("statement");
			foreach(XmlNode n in nodes)
			{
				try
				{
					comm2.CommandText=n.InnerText ;
					comm2.ExecuteNonQuery();
				}
				catch (Exception exc)
				{try
					 {
						// The message is escaped, but quotes are stripped from the statement text
						// so it fits inside the literal.
						comm2.CommandText="insert into logs(name) values('"+escape_sql(exc.Message)+":"+n.InnerText .Replace ("'","")+"')";
						comm2.ExecuteNonQuery();
					 }
					 catch(Exception){}
				}
			}
			// An exception from Load or Open leaves this method before the loop, and it propagates
			// to the caller.
			conn.Close();

		}

		/// <summary>
		/// Delegates pricing to the database function get_item_price, passing seven values in the
		/// order of the placeholders.
		/// </summary>
		public double get_item_price( string item_id,string curr_id,int tr_type,bool is_back,string r_tr_id,int org_tr_type,string unit_name )
		{
			double bal=0;
			string sql=@"select get_item_price(?,?,?,?
                ,?,?,?)";
			string bal_s = excute_query(sql, item_id,curr_id,tr_type,
				is_back,r_tr_id,org_tr_type,unit_name);
			// A failed call returns null, and double.Parse then throws ArgumentNullException.
			bal=double.Parse(bal_s);
			return bal;
		}

		/// <summary>
		/// Looks up one item by exact barcode within a company. The result holds id, name, barcode
		/// and name concatenated with barcode, or null when no item matches.
		/// </summary>
		public string[] get_item_id( string item_name_,string comp_id_)
		{
			// comp_id_ is formatted into the text unquoted, so it must be numeric text.
			string[] data_s=excute_query_row(string.Format("select id,name,barcode,name||barcode name_ from items where comp_id={0} \r\n"+
				"and   barcode = '{1}'  limit  1 ",comp_id_,escape_sql(item_name_)));
			return data_s;
		}

		/// <summary>
		/// Latest unit cost of an item, taken from the items_cost_calc row with the greatest ctid;
		/// 0 when none exists.
		/// </summary>
		public double get_item_cost( string item_id)
		{
			string bal=excute_query(@" select d.n_u as _id from items_cost_calc d where d.ctid=  ( select max(e.ctid) from items_cost_calc e where e.item_id=? )",item_id);
			if(bal == null) return 0;
			return double.Parse(bal);
		}

		/// <summary>
		/// Same as the overload above but limited to the company's items and to cost rows dated on
		/// or before date_.
		/// </summary>
		public double get_item_cost( string item_id,string date_,string comp_id_)
		{
			string bal=excute_query(@" select d.n_u as _id from items_cost_calc d,items a where d.item_id=a.id and a.comp_id=? and d.ctid=  ( select max(e.ctid) from items_cost_calc e where e.item_id=?  and e.date_<=date(?) )",comp_id_,item_id,date_ );
			if(bal == null) return 0;
			return double.Parse(bal);
		}

		/// <summary>
		/// Conversion value of a named unit for an item in a company; 0 when the unit is not
		/// linked.
		/// </summary>
		public double get_item_u_val(string item_id_,string unit_name_,	string comp_id_)
		{
			string bal=excute_query(@"select a.u_val from unit_item a, units b,items c
where a.unit_id = b.id and a.item_id=c.id and c.comp_id=?
                    and a.item_id=? and b.name=? ",comp_id_,item_id_,unit_name_);
			if(bal == null) return 0;
			return double.Parse(bal);
		}

		/// <summary>
		/// Exchange rate in force on date_; a missing t_date means the range is still open. Returns
		/// 1 when no range covers the date.
		/// </summary>
		public double get_currency_price(string curr_id,string date_)
		{
			string bal=excute_query(@" select price from currency_price
		where curr_id=? and
		date(?)
		between f_date and
		COALESCE(t_date,date(?))",curr_id,date_,date_);
			if(bal == null) return 1;
			return double.Parse(bal);

		}

		public DataTable update_item_qty_balance(int tr_id_,int item_no_,int br_id_,int tr_type_,bool is_back_,bool bill_edit,string user_id,string session_id)
		{
			// Values are concatenated into the call. The bools appear as True or False through
			// ToString, and only session_id is quoted.
			string sql="SELECT * from get_item_qty("+tr_id_+", "
				+item_no_+", "+br_id_+", "+tr_type_+", "+is_back_+", "+bill_edit+","+user_id+",'"+escape_sql(session_id)+"')";
			DataTable dt=Get_Data(sql);

			return dt;
		}

		/// <summary>
		/// Each read runs a new query for the next document number (highest p_id plus 1); null when
		/// the query fails.
		/// </summary>
		public string doc_tr_id2
		{ get {
			return excute_query("select max(COALESCE(p_id,0)::numeric)+1  from transactions");
		} }

		public void recreate_items_calc()
		{
			string recalc_type = this.excute_query("select value_ from sys_conf where id=11");
			// The sys_conf value "0" runs calculation 2 and then 1. Every other value, including
			// null from a failed read, runs only calculation 2.
			if(recalc_type=="0")
			{
				excute_query("select recreate_items_cost_calc_2();");
				excute_query("select recreate_items_cost_calc_1();");
			}
			else
				excute_query("select recreate_items_cost_calc_2();");
		}

		public DataTable get_tr_currency_list(string bill_id,string usre_id,string session_id)
		{
			// Lists the distinct currencies used by a bill's temporary lines, from both curr_id
			// and p_curr_id, skipping id 0 and ordering by id descending. The three values are
			// passed twice because each half of the union has its own placeholders.
			DataTable dt=Get_Data(@"select  a.curr_id as _id,b.name  
          ,a.curr_price price from tr_p_temps a,currency b 
                         where a.bill_id=? and a.curr_id=b.id and a.curr_id<>0
                    and user_id=? and session_id=?
                         union
                         select  a.p_curr_id as _id,b.name  ,a.p_curr_price price 
                         from tr_p_temps a,currency b 
                         where a.bill_id=? and a.p_curr_id=b.id and a.p_curr_id<>0 
            and user_id=? and session_id=?
                         order by 1 desc ",bill_id,usre_id,session_id,bill_id,usre_id,session_id);

			return dt;
		}

		/// <summary>
		/// Rebuilds the per-branch view inv_check_v_&lt;branch&gt; comparing counted stock with
		/// book stock. int.Parse throws FormatException on non-numeric ids before any SQL is run.
		/// </summary>
		public int create_inv_check_view(string br_id,string f_bill_no,string t_bill_no,string inv_date)
		{
			// A view's DDL takes no parameters: the branch and bill ids go in as numbers.
			br_id = int.Parse(br_id).ToString(); f_bill_no = int.Parse(f_bill_no).ToString(); t_bill_no = int.Parse(t_bill_no).ToString();
			// Dropping and creating run together in ExecuteTransaction, so a failed create keeps
			// the old view and the method returns 0.
			string del_view =@"drop view if EXISTS inv_check_v_"+br_id;
			// br_qty sums inbound quantities minus outbound ones by transaction type. inv_qty sums
			// quantity*u_val*c_val from type 7 bills with ids between the two bill numbers.
			// diff_qty is inv_qty minus br_qty, so 12 counted against 10 on the books gives 2.
			string sql = @" create view inv_check_v_"+br_id+@" as select aa.id as _id ,aa.f2 br_id,aa._id br_name,aa.id item_id,aa.f1 item_name,COALESCE((select name from units where id=aa.unit_id),'') unit_item
,COALESCE(bb.inv_qty,0) inv_qty,COALESCE(aa.f3,0) br_qty,COALESCE(bb.inv_qty,0)-COALESCE(aa.f3,0) diff_qty,aa.item_cost
 FROM
 (
select c.id , b.name as _id,c.name as f1, b.id f2,
    sum( case when ( (a.tr_type=2 and a.is_back=0)  or (a.tr_type=1 and a.is_back=1) 
     or (a.tr_type=3 and a.i_q<>0) or a.tr_type=0 or (a.tr_type=4 and a.adj_id in(2,4))) then a.i_q else 0 end) - 
    sum( case when ( (a.tr_type=1 and a.is_back=0)  or (a.tr_type=2 and a.is_back=1) 
     or (a.tr_type=3 and a.o_q<>0) or (a.tr_type=4 and a.adj_id not in(2,4))) then a.o_q else 0 end) f3,c.unit_id
,(select d.n_u from items_cost_calc d where d.rowid=( select max(e.rowid) from items_cost_calc e where e.item_id=a.item_id and e.br_id=a.br_id  and e.date_=max(a.date_))) item_cost
    from items_cost_calc a,branches b,items c 
     where a.br_id=b.id and a.item_id=c.id 
 and b.id='"+escape_sql(br_id)+@"'  and date(a.date_)<=date('"+escape_sql(inv_date)+@"')  group by c.id,c.name,a.item_id,b.id,a.br_id,b.name  ) 
 aa left join
 (
  select 
  b.item_id as item_id,a.br_id as br_id , 
  sum(b.qty_pr*b.u_val*b.c_val) inv_qty
  from bills2 a,bill_transactions2_v b,items_v c 
  where a.id=b.bill_id and b.item_id=c.id 
  and a.tr_type =7 and a.id BETWEEN "+f_bill_no+@" and "+t_bill_no+@" 
  group by b.item_id,a.br_id
  ) bb
  on( aa.id=bb.item_id and aa.f2=bb.br_id )
";
			return ExecuteTransaction(new string[]{del_view,sql});
		}

		/// <summary>
		/// cond_ is appended as raw SQL after the rounded difference, so "&lt;&gt;0" counts items
		/// whose count differs from the books.
		/// </summary>
		public int get_inv_check_cnt(string cond_,string br_id)
		{
			int ret=0;
			// The branch is parsed to int so that the view name matches the one built by
			// create_inv_check_view.
			ret=int.Parse(excute_query(@"SELECT count(*) as _id from inv_check_v_"+int.Parse(br_id)+
               @" where round(diff_qty::numeric,7) "+cond_));
			return ret;
		}

		/// <summary>
		/// The next bill id is the highest id plus 1, so an empty table gives 1.
		/// </summary>
		public int bill_tr_id
		{ get {
			int id=0;
			string sql="select COALESCE(max(a.id),0)+1   as _id from bills a  ";
			id= int.Parse(excute_query(sql));
			return id;
		} }

		/// <summary>
		/// Numbering is kept separately for each type, return flag and branch, e.g. if the highest
		/// bill_no2 for that combination is 41, the next one is 42.
		/// </summary>
		public int get_bill_tr_id(int tr_type,int is_back,string br_id)
		{
			int id=0;
			string sql="select COALESCE(max(a.bill_no2),0)+1   as _id from bills a where a.tr_type=? and a.is_back=? and a.br_id=? ";
			id= int.Parse(excute_query(sql, tr_type, is_back, br_id));
			return id;
		}

		public DataTable header_info(string comp_id)
		{
			DataTable dt=null;
            dt = Get_Data("select name,gsm,address,tax_no,logo from companies where id='" + escape_sql(comp_id) + "'");
			return dt;
		}

		public DataTable get_bill_info(string tr_id_)
		{
			DataTable dt=null;
			// f2 shows bill_no2 unless it is empty, then the id. f7 is the line total in units,
			// taken from sales price for type 1, cost price for type 2 and 0 otherwise, negated on
			// returns and multiplied by u_val. f14 is the same for one unit.
			string sql=@"select a.id _id, f.name f1,( case when COALESCE(a.bill_no2::text,'')='' then a.id else a.bill_no2 end) f2,a.date_::text f3,COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2) f4,c.name f5,(case when a.is_back=0 then b.qty else -1*b.qty end) f6, (case  when a.tr_type=1 and a.is_back=0 then b.qty_pr*b.sls_u_price  when a.tr_type=1 and a.is_back=1 then -1*b.qty_pr*b.sls_u_price  when a.tr_type=2 and a.is_back=0 then b.qty_pr*cost_price  when a.tr_type=2 and a.is_back=1 then -1*b.qty_pr*cost_price  else 0 end )*b.u_val f7,d.name f8, round((b.qty*b.d_amount)::numeric,2) f9,a.remarks f10,g.name f11,a.remarks f12  ,(select code from units where id=b.unit_id) f13  ,(case  when a.tr_type=1 and a.is_back=0 then b.sls_u_price  when a.tr_type=1 and a.is_back=1 then -1*b.sls_u_price  when a.tr_type=2 and a.is_back=0 then cost_price  when a.tr_type=2 and a.is_back=1 then -1*cost_price  else 0 end )*b.u_val f14 ,( case when COALESCE(b.remark,'')='' then '' else ' '||b.remark end) f15  from bills_v a,bill_transactions_v b,items c,currency d,branches f,bill_type g where a.id=b.bill_id and b.item_id=c.id and a.curr_id=d.id  and a.br_id=f.id  and a.bill_type=g.id and a.id =? ";
			dt= Get_Data(sql, tr_id_);
			return dt;
		}

		public DataTable get_bill_info2(string tr_id_)
		{
			DataTable dt=null;
			// One summary row per bill with its branch and type name; total adds discount, tax and
			// amount.
			string sql=@"select a.id _id, f.name f1,f.id f2,a.tr_type f3,a.tran_status f4,a.is_back f5,a.bill_no f6,(select name from tran_type where id=a.tr_type) f7,a.remarks f8,'' f9,'' f10,a.d_amount,a.tax_amount,a.amount ,a.d_amount+a.tax_amount+a.amount total,a.time_ from bills_v a,branches f where  a.br_id=f.id and a.id =? ";
			dt= Get_Data(sql, tr_id_);
			return dt;
		}

		public string get_thermal_remarks()
		{
			string ret = "";
			// Returns null when the sys_conf row is missing or the query fails.
			ret= excute_query("select value_ from sys_conf where id=8");
			return ret;
		}

		/// <summary>
		/// Sends the identity and code to the mac_check_server setting and returns before any reply
		/// arrives. The reply is parsed on a callback thread, and parse errors are swallowed there.
		/// </summary>
		public void check_mac(string mac,string code)
		{
			try
			{
			if(!(check_internet()))return;
            
		        var client = new RestClient(ConfigurationManager.AppSettings["mac_check_server"]);
	         	RestRequest req = new RestRequest("abd3/v1/imei/{_ID_}/check", Method.GET);
				req.AddParameter("code",code);
				req.AddUrlSegment("_ID_",mac);
				req.RequestFormat=DataFormat.Json;
                int valid = -1;
                // The callback may run after this method has returned.
                client.ExecuteAsync(req, (response_) =>
                {
                    try
                    {
                        Valid_Mac result_ = Newtonsoft.Json.JsonConvert.DeserializeObject<Valid_Mac>(response_.Content);
                        valid = result_.imei_cnt[0].Count;
                    }
                    catch (Exception ex_)
                    {
                    }
                });
			}
			catch (Exception ex)
			{
			}

		}

        /// <summary>
        /// JSON shape of the MAC check reply: an error flag and an imei_cnt array whose items carry
        /// cnt.
        /// </summary>
        public class Valid_Mac
        {
            public bool error { get; set; }
            public Imei_Cnt[] imei_cnt { get; set; }
        }

        public class Imei_Cnt
        {
            [JsonProperty("cnt")]
            public int Count { get; set; }

        }


        /// <summary>
        /// Reachability test: one 32-byte ping to a fixed host with a 1000 ms timeout. Any failure
        /// or exception gives false.
        /// </summary>
        public bool check_internet()
        {
            bool ret = false;
            try
            {

                Ping myPing = new Ping();
                String host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.Success)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }

            }
            catch (Exception ex)
           {
                ret = false;
            }
            return ret;

        }

		/// <summary>
		/// Asks the licence server whether this identity is blacklisted for app 3. Both path
		/// segments carry the same value.
		/// </summary>
		public void check_black_list_mac(string mac)
		{
			try
			{
			if(!(check_internet()))return;
            
		        var client = new RestClient(ConfigurationManager.AppSettings["licence_server"]);
	         	RestRequest req = new RestRequest("inv/v1/black_list/{_ID_}/{_AID_}/check", Method.GET);
				req.AddUrlSegment("_ID_",mac);
				req.AddUrlSegment("_AID_",mac);
				req.AddParameter("app_id","3");
				req.RequestFormat=DataFormat.Json;
                int black = -1;
                client.ExecuteAsync(req, (response_) =>
                {
                    try
                    {
                        Black_MAC result_ = Newtonsoft.Json.JsonConvert.DeserializeObject<Black_MAC>(response_.Content);
                        black = result_.black_list[0].Count;
			// Set before the count is checked, so it is true whenever a well-formed reply arrives.
			block_done = true;
                        // A count of 1 writes the FAILED marker and 0 writes the success marker;
                        // any other count changes nothing.
                        if (black == 1)
                        {
				set_block_status(black);
                        }
                        else if (black == 0)
                        {
                            set_block_status(black);							
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
			}
			catch (Exception ex_)
			{
			}

		}

		public class Black_MAC
		{
			public bool error { get; set; }
			public Black_List[] black_list { get; set; }
		}

		public class Black_List
		{
			[JsonProperty("cnt")]
			public int Count { get; set; }
			public string t_date { get; set; }
		}

        /// <summary>
        /// Fetches the latest notification for app 3 in the background and replaces the contents of
        /// app_notif with it.
        /// </summary>
        public void check_app_notify()
        {
            try
            {
            if(!(check_internet()))return;
            
		        var client = new RestClient(ConfigurationManager.AppSettings["licence_server"]);
	         	RestRequest req = new RestRequest("inv/v1/imei/notify/{_ID_}", Method.GET);
				req.AddUrlSegment("_ID_","3");
				req.RequestFormat=DataFormat.Json;
                client.ExecuteAsync(req, (response_) =>
                {
                    try
                    {
                        dynamic result_2 = Newtonsoft.Json.JsonConvert.DeserializeObject(response_.Content);
                        
                        if (result_2.error == false)
                        {                            
                            // Only the first message is kept; its eight fields become escaped
                            // strings in column order.
                            object[] str_ = { result_2.messages[0].id, result_2.messages[0].app_id, result_2.messages[0].ver, result_2.messages[0].url,
					result_2.messages[0].remarks, result_2.messages[0].action_type,
					result_2.messages[0].action_det, result_2.messages[0].date_};
                            for (int i = 0; i < str_.Length; ++i)
                                str_[i] = escape_sql(Convert.ToString(str_[i]));
					
                                string del = @"delete from app_notif";
						string sql = String.Format(@"insert into app_notif(id,app_id,ver,url,remarks,
action_type,action_det,date_) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",str_);

						// Delete and insert share one transaction, so a failed insert keeps the
						// old row; update_done is set only after commit.
						int ret = this.ExecuteTransaction(new string[]{del,sql});
						if(ret > 0) update_done=true;

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
            catch (Exception ex_)
            {
            }

        }

        /// <summary>
        /// Posts a registration request for this identity and blocks until the reply arrives. The
        /// result is true only when the reply parses and its error flag is false.
        /// </summary>
        public bool send_request(string mac, string cus_name, string cus_gsm)
        {

            bool val_=false;

            try
            {
            if(!(check_internet()))
                    return false;

            var client = new RestClient(ConfigurationManager.AppSettings["licence_server"]);
            RestRequest req = new RestRequest("inv/v1/imei/request", Method.POST);
							req.AddParameter("name",cus_name);
							req.AddParameter("phone",cus_gsm);
							req.AddParameter("country","PC");
							req.AddParameter("imei",mac);
							req.AddParameter("aid",mac);
							req.AddParameter("app_id","3");
							req.AddParameter("email","");
							req.AddParameter("user_reply","");
							req.RequestFormat=DataFormat.Json;
		
							try{
                            IRestResponse response_d = client.Execute(req);
                            Valid_Request result = Newtonsoft.Json.JsonConvert.DeserializeObject<Valid_Request>(response_d.Content);
							// A reply that fails to parse throws inside the inner try, and the
							// method then returns false.
							if(result.error)						
							   return false;		
								
							return true;
							}catch(Exception ex){val_=false;}

            }
            catch (Exception ex_)
			{
				val_= false;
			}

             

             return val_;
        }

		public class Valid_Request
		{
			public bool error { get; set; }
			public users_ _users{get;set;}
		}

		public class users_
		{
			[JsonProperty("imei")]
			public string  Imei { get; set; }
		}


		/// <summary>
		/// Blocks on the licence server's check2 call. The result is "-1" when the ping fails, "0"
		/// when the count is 0 or anything fails, and otherwise the t_date text from the first
		/// imei_cnt entry.
		/// </summary>
		public string check_activation(string mac)
        {
            string val_ = "0";

            try
            {
				if(!(check_internet()))
                return "-1";

            var client = new RestClient(ConfigurationManager.AppSettings["licence_server"]);
            RestRequest req = new RestRequest("inv/v1/imei/{_ID_}/check2", Method.GET);
				req.AddUrlSegment("_ID_",mac);
				req.AddParameter("imei",mac);
				req.AddParameter("app_id","3");
				req.AddParameter("user_reply","");
				req.RequestFormat=DataFormat.Json;
                int cnt = 0;
              
							try{
							var task = client.ExecuteTaskAsync(req);
							task.Wait();
							var response_d = task.Result;
							
							dynamic result_ = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(response_d.Content);

							// A missing key or an unexpected shape throws and is swallowed,
							// leaving the initial "0".
							cnt = result_["imei_cnt"][0]["cnt"];													
							if(cnt == 0) return "0";
							
							val_ = result_["imei_cnt"][0]["t_date"];
                        
							}catch(Exception ex){}
            }
            catch (Exception ex_)
             {
             }

             return val_;
        }

		/// <summary>
		/// Formats a byte count with up to two decimals in the largest fitting unit.
		/// </summary>
		public static string readableFileSize(long size)
		{
		if (size <= 0) return "0";
		string[] units = new [] {"B", "kB", "MB", "GB", "TB"};
		// i is the whole power of 1024 below size, e.g. 1536 gives log ratio 1.06 and i=1, so 1.5
		// kB. Sizes of 1024^5 or more give i=5, past the table, and throw.
		int i = (int)(System.Math.Log10(size) / System.Math.Log10(1024));
		double fd=size / System.Math.Pow(1024, i);
		return fd.ToString("0.##") + " " + units[i];
		}


		/// <summary>
		/// Loads the header lines into the shared header_s from a fixed path. When reading fails,
		/// it falls back to four blank lines and writes such a file.
		/// </summary>
		public static void read_headers()
		{
			try
			{
			header_s=System.IO.File.ReadAllLines(@"C:\dbm\header.txt");
			// Fewer than three lines are replaced by four blanks; three or more lines are kept
			// exactly as read.
			if(header_s.Length < 3)
			{
				header_s=new string[4];
				header_s[0]=" ";
				header_s[1]=" ";
				header_s[2]=" ";
				header_s[3]=" ";
			}
			}
			catch
			{
				header_s=new string[4];
				header_s[0]=" ";
				header_s[1]=" ";
				header_s[2]=" ";
				header_s[3]=" ";
				// The written file holds four space-only lines in UTF-16; if the directory is
				// missing, this write throws out of the catch.
				System.IO.File.WriteAllText(@"C:\dbm\header.txt", " \n" +
					" \n"+" \n"+" \n", Encoding.Unicode);
			}

		}

		/// <summary>
		/// GetThumbnailImage requires an abort callback, and returning false lets it run to
		/// completion.
		/// </summary>
		public static bool ThumbnailCallback()
		{
			return false;
		}

		/// <summary>
		/// Fills the shared myThumbnail with a square thumbnail of side size_. The source is a logo
		/// file in the fixed folder or, failing that, the icon of the running assembly.
		/// </summary>
		public static void read_logo(int size_)
		{
			string path_ = @"C:\dbm";
			string fileName = Path.Combine(path_,"logo");
			if (System.IO.File.Exists(fileName))
				{
					System.Drawing.Image.GetThumbnailImageAbort myCallBack =new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
					Bitmap myBitmap = new Bitmap(fileName);
					myThumbnail = myBitmap.GetThumbnailImage(size_,size_,myCallBack,System.IntPtr.Zero);
					myBitmap.Dispose();
				}
				else
				{
		     		// Without a logo file the assembly's associated icon is used.
		     		Icon icon_d=Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
					System.Drawing.Image.GetThumbnailImageAbort myCallBack =new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
					Bitmap myBitmap = new Bitmap(icon_d.ToBitmap());
					myThumbnail = myBitmap.GetThumbnailImage(size_,size_,myCallBack,System.IntPtr.Zero);
				}
		}

		public static string date_now()
		{
			DateTime date_ = DateTime.Now;
			// The en-US culture fixes the Gregorian calendar and Latin digits whatever the thread
			// culture, e.g. "2024-05-01" style output.
			return date_.Date.ToString("yyyy-MM-dd",new CultureInfo("en-US"));
		}

		/// <summary>
		/// Renders the grid exporter's document into memory as a PDF and sends it as a downloadable
		/// attachment named filename_.pdf.
		/// </summary>
		public void export_pdf(System.Web.UI.UserControl page_,ASPxGridViewExporter Exporter,string filename_)
		{
				using (MemoryStream stream = new MemoryStream())
				{
					
					DevExpress.XtraPrintingLinks.PrintableComponentLinkBase link = new PrintableComponentLinkBase(new DevExpress.XtraPrinting.PrintingSystemBase());

					link.Component = Exporter ;
					link.CreateDocument(false);
					// The layout is set right-to-left and scaled to fit one page wide before
					// export.
					link.PrintingSystemBase.Document.RightToLeftLayout=true;
					link.PrintingSystemBase.Document.AutoFitToPagesWidth = 1;
					link.ExportToPdf(stream);
					WriteResponse(page_.Response, stream.ToArray(), DispositionTypeNames.Attachment,filename_);
				}


		}
		
		/// <summary>
		/// Replaces the response with the PDF bytes. type sets the disposition (attachment or
		/// inline), while the content type is always PDF.
		/// </summary>
		public static void WriteResponse(System.Web.HttpResponse response, byte[] filearray, string type,string filename_)
		{            
			response.ClearContent();
			response.Buffer = true;
			response.Cache.SetCacheability(HttpCacheability.Private);
			response.ContentType = "application/pdf";
			ContentDisposition contentDisposition = new ContentDisposition();
			contentDisposition.FileName =filename_+".pdf";
			contentDisposition.DispositionType = type;
			response.AddHeader("Content-Disposition", contentDisposition.ToString());

			response.BinaryWrite(filearray);

			// CompleteRequest lets the pipeline finish; End then throws ThreadAbortException,
			// which is caught here so the request ends quietly.
			HttpContext.Current.ApplicationInstance.CompleteRequest();

			try
			{
				response.End();
			}
			catch (System.Threading.ThreadAbortException)
			{}
		}

		/// <summary>
		/// Encodes one tag-length-value item: a tag byte, a length byte and the UTF-8 bytes. For
		/// example, tag 1 with "AB" gives 01 02 41 42.
		/// </summary>
		public byte[] TLV(int tag,string value_)
		{
		UTF8Encoding utf8 = new UTF8Encoding();

				byte[] tl=null;
				try
				{
				 // Both casts keep only the low byte, so tag 300 becomes 44 and a 300-byte value
				 // also records length 44.
				 tl=new  byte[2]{(byte)tag,(byte)(utf8.GetBytes(value_)).Length};
				}
				catch (Exception exc)
				{

				}

				byte[] tmp = new byte[0];
				// A null value_ throws here from GetBytes, after the try above has left tl null.
				tmp= append_bytes(tl,utf8.GetBytes(value_));  


				return tmp;
		}

		/// <summary>
		/// Concatenates the arrays in argument order into one new array sized by their total
		/// length.
		/// </summary>
		private byte[] append_bytes(params byte[][] arrays)
		{
			byte[] ret = new byte[arrays.Sum(a => a.Length)];
			int offset = 0;
			foreach (byte[] data in arrays)
			{
				Buffer.BlockCopy(data, 0, ret, offset, data.Length);
				offset += data.Length;
			}
			return ret;
		}

		/// <summary>
		/// Builds a byte block for a bill of the given type and company from five TLV items, or
		/// returns null when no row matches.
		/// </summary>
		public byte[] generate_qr(string comp_id_,string bill_id_,string tr_type_)
		{
			byte[] ret =null;
			string sql_stat = @"select a.id bill_id,a.date_::text||' '|| a.time_ date_time
,b.name comp_name,b.tax_no tax_no,a.amount tot_amount,a.tax_amount tax_amount
from bills a,companies b
where a.comp_id=b.id and a.id=? and a.tr_type=? and b.id=?";
			// The statement text itself is written to the logs table on every call.
			insert_log(sql_stat);
			DataTable dt=Get_Data(sql_stat, bill_id_, tr_type_, comp_id_);
            if (dt != null && dt.Rows.Count > 0)
            {

                // Tags 1 to 5 hold, in order, company name, tax number, date with time, total
                // amount and tax amount.
                byte[] t1 = TLV(1,dt.Rows[0]["comp_name"].ToString());
                byte[] t2 = TLV(2,dt.Rows[0]["tax_no"].ToString());
                byte[] t3 = TLV(3,dt.Rows[0]["date_time"].ToString());
                byte[] t4 = TLV(4,dt.Rows[0]["tot_amount"].ToString());
                byte[] t5 = TLV(5,dt.Rows[0]["tax_amount"].ToString());
                ret = append_bytes(t1,t2,t3,t4,t5);
 
            }
			return ret;
		}
	}
}
