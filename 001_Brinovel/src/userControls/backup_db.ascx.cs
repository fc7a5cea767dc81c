/*
 * Backs up the database through pgstore.Control into a fixed local folder and streams the file to
 * the browser. It also restores the database from an uploaded file. Each pgstore operation is
 * preceded by SetConf, which assigns a new Config as pgstore.Control.CurrentConfig. A restore
 * first takes a fresh backup and then restores from the saved upload. The text in
 * pgstore.Control.Result is shown in result_out with a "*" prefix.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.IO;
using System.Web.Security;
using pgstore;
public partial class userControls_backup_db : mohaseb.ControlBase
{
    /// <summary>
    /// This folder is created on demand by backup_db.
    /// </summary>
    private string path = "c:\\dbm\\backup\\";
    private const string UploadDirectory = "~/UploadFiles/";
    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            reset_sessions_info();
        }
    }

    //***************
    private string backup_db()
    {
        SetConf();
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
         // The file name is the connection string without "Dsn=", followed by timestamp parts with
         // no zero padding. Month 1 and day 3, for example, give "_1_3_" rather than "_01_03_".
         string cc = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString.Replace("Dsn=", "");
        string filename = cc+"_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString() ;
        
        
        pgstore.Control.Backup(path, filename, true);

        return filename;
    }
    //----------------
    private void restore_db(string path)
    {
        // The current database is backed up before the restore overwrites it.
        string filename_ = backup_db();
        SetConf();
        pgstore.Control.Restaure(path, false);

   
    }

    //----------------------
     // ***********************
   
    protected void btn_save_Click(object sender, EventArgs e)
    {
        string filename_ = backup_db();
        // The name returned by backup_db has no extension, so ".backup" is appended here to locate
        // the file.
        string file_path_ = path + filename_ + ".backup";
        FileInfo file_info_ = new FileInfo(file_path_);
        // The file is streamed only if it exists and is non-empty. Response.End then stops the
        // request, so result_out is set only when nothing was sent.
        if (File.Exists(file_path_) && file_info_.Length > 0)
        {

            Response.AppendHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(file_path_));
            Response.WriteFile(file_path_);
            Response.End();
        }

        result_out.Text = "*" + pgstore.Control.Result;
    }



    //***********************
    private void SetConf()
    {
        Config con = new Config();

        pgstore.Control.CurrentConfig = con;

    }

    protected void ASPxUploadControl2_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
    {
        string path_ = Path.GetFullPath(e.UploadedFile.FileName);
        string description_ = e.UploadedFile.FileName;
        string imagename_ = Path.GetFileName(path_);
        string extension_ = Path.GetExtension(e.UploadedFile.FileName);

        // Every upload is saved under the fixed name bk_db with the upload's extension, replacing
        // the previous file. For example, "x.backup" becomes "bk_db.backup".
        string savename_ = Path.ChangeExtension("bk_db", extension_);
        string fileSavePath = UploadDirectory + savename_;

        
     
        string sourcePath = Server.MapPath(fileSavePath);
        DB.fun my_fun = define_db();
        if (File.Exists(sourcePath))
            File.Delete(sourcePath);
        e.UploadedFile.SaveAs(sourcePath);
        if (File.Exists(sourcePath))
        {
            // The restore runs only if the save produced a file, and its result is sent back as
            // the upload callback data.
            restore_db(sourcePath);
            e.CallbackData = SavePostedFile(e.UploadedFile);
        }



    }

    protected string SavePostedFile(UploadedFile uploadedFile)
    {
        // An invalid upload returns empty callback data and leaves result_out unchanged.
        if (!uploadedFile.IsValid)
            return string.Empty;
        result_out.Text = "*" + pgstore.Control.Result;
        return "*"+pgstore.Control.Result;
    }
}
