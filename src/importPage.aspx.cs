/*
 * Imports a zipped learning object uploaded from the form. On an Import click, a folder name is
 * made from the typed title, or else from the uploaded file's name, with spaces turned into
 * underscores. The name is rejected if it leads outside UserFiles or the folder already exists.
 * Otherwise the zip is saved into a new folder, extracted there, then moved to variants as version
 * 1 and logged in changes.log. If any of these steps throws, the new UserFiles folder is deleted
 * and the message is shown; on success a notice and an edit link appear.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;


namespace testEditor
{
    public class importPage : Page
    {
        // declare controls
        protected Button BtnImport;
        protected TextBox TextBoxTitle;
        protected HtmlInputFile FileUpload;
        protected RequiredFieldValidator RFValidatorFile;
        protected ValidationSummary ValidationSummary1;
        protected Label lblErrMsg;
        protected Label lblNotif;
        protected HyperLink HLtoFile;
        protected webheader ucHeader;

        private void Page_Load(object sender, EventArgs e)
        {
            ucHeader.pageTitle = "Learning Object Editing Toolkit";
            lblErrMsg.Text = "";
            lblNotif.Text = "";
            // This clears the title on every load, postbacks included, and it runs before the
            // click handler.
            TextBoxTitle.Text = "";
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            BtnImport.Click += new EventHandler(BtnImport_Click);
            Load += new EventHandler(Page_Load);
        }

        private void BtnImport_Click(object sender, System.EventArgs e)
        {
            // server path on IIS server where files are saved
            string uploadFolder = Request.PhysicalApplicationPath + "UserFiles\\";
            string fileName = "";
            string savePath = "";

            // process only if the file is not null
            if (FileUpload.PostedFile != null && FileUpload.PostedFile.ContentLength > 0)
            {
                fileName = Path.GetFileName(FileUpload.PostedFile.FileName);
                string loName = "";
                // The posted form value is read instead of TextBoxTitle.Text, because Page_Load
                // has already emptied that property.
                if (Request.Form["TextBoxTitle"].ToString() != "")
                {
                    loName = replaceSpace(Request.Form["TextBoxTitle"]);
                    uploadFolder += loName;
                }
                else
                {
                    // Only the text before the first dot is kept: "my course.zip" gives
                    // "my_course", and "a.b.zip" gives "a".
                    loName = replaceSpace(fileName.Split('.')[0]);
                    uploadFolder += loName;
                }
                // the LO folder must stay inside the upload folder
                if (!utilities.isInsideFolder(Path.GetFullPath(Request.PhysicalApplicationPath + "UserFiles\\"), uploadFolder))
                {
                    lblErrMsg.Text = "The LO name \"" + loName + "\" is not valid. Please use a different name";
                }
                else if (Directory.Exists(uploadFolder))
                {
                    // The name shown is the text after the last backslash of uploadFolder.
                    lblErrMsg.Text = "The LO with the same name \"" + uploadFolder.Substring(uploadFolder.LastIndexOf("\\") + 1) + "\" already exists. Please use a different name";
                }
                else
                {
                    Directory.CreateDirectory(uploadFolder);
                    // The base name is swapped for loName and the rest of the file name is kept.
                    // For example, "my course.zip" becomes "my_course.zip", and title "Intro" with
                    // "pkg.v2.zip" becomes "Intro.v2.zip".
                    savePath = uploadFolder + "\\" + loName + fileName.Substring(fileName.Split('.')[0].Length);                    
                    // Save, unzip and move run in this order because extraction reads the saved
                    // file and the move then takes it out of the LO folder.
                    try
                    {
                        // save the file to server
                        FileUpload.PostedFile.SaveAs(savePath);

                        // unzip uploaded file
                        UnzipPackage(savePath);

                        // Create variants folder and move zip file to save as first version
                        MoveZipFile(savePath, loName); 

                        // show success message
                        lblNotif.Text = "The file has been uploaded";

                        // display link on successful upload
                        HLtoFile.NavigateUrl = "LOedit.aspx?title=" + Server.UrlEncode(loName) + "&action=view";
                        HLtoFile.Visible = true;
                    }
                    catch (Exception exp)
                    {
                        // remove the new folder so that the import can be tried again
                        Directory.Delete(uploadFolder, true);

                        // display message on error
                        lblErrMsg.Text = "An error occurred while saving this file to server, please try again. <Br>Message: " + exp.Message;
                    }
                }
            }
        }

        private void UnzipPackage(string zipPath)
        {
            // Entries are read one after another from a single stream, so each entry's bytes must
            // be read before asking for the next entry.
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipPath)))
            {
                string baseDir = Path.GetFullPath(zipPath.Substring(0, zipPath.LastIndexOf("\\")));
                // The trailing separator stops a sibling folder such as "UserFiles\abc2" from
                // passing a prefix test against "UserFiles\abc".
                string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
                ZipEntry entry;
                while ((entry = s.GetNextEntry()) != null)
                {
                    string directoryName = Path.GetDirectoryName(entry.Name);
                    string fileName = Path.GetFileName(entry.Name);
                    // Directory entries have an empty file name and are skipped. Their folders are
                    // created later, when a file inside them is written.
                    if (fileName != String.Empty)
                    {
                        string targetPath = Path.GetFullPath(Path.Combine(baseDir, entry.Name));
                        // An entry whose resolved path falls outside the LO folder, such as
                        // "..\x.txt", is skipped without writing anything.
                        if (!targetPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                            continue;

                        string unZipDest = "";
                        if (directoryName != "")
                        {
                            // Directory.CreateDirectory also creates any missing parent folders
                            // for nested entry paths.
                            string dir = zipPath.Substring(0, zipPath.LastIndexOf("\\")) + "\\" + directoryName;
                            if (!Directory.Exists(dir))
                                Directory.CreateDirectory(dir);
                            unZipDest = dir + "\\" +fileName;
                        }
                        else
                            unZipDest = zipPath.Substring(0, zipPath.LastIndexOf("\\")) + "\\" + fileName;

                        // File.Create replaces any file already at that path.
                        using (FileStream streamWriter = File.Create(unZipDest))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Data is copied in 2048-byte chunks until Read returns 0, which
                                // marks the end of the current entry.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void MoveZipFile(string zipFile, string loDirName)
        {
            //create variants root directory if not exist
            string variantsRoot = Request.PhysicalApplicationPath + "variants\\";
            if (!Directory.Exists(variantsRoot))
                Directory.CreateDirectory(variantsRoot);

            //create lo specific directory if not exist
            string variantsFolder = variantsRoot + loDirName;
            // An existing variants folder for this name is reused rather than recreated.
            if (!Directory.Exists(variantsFolder))
                Directory.CreateDirectory(variantsFolder);

            //move zip file with modified file name
            string v1ZipDest = variantsFolder + "\\" + loDirName + "_v1.zip";
            // Directory.Move also moves single files. It throws if v1ZipDest already exists, and
            // the caller's catch then handles the error.
            Directory.Move(zipFile, v1ZipDest);
            addLogEntry(variantsFolder, loDirName);
        }

        private void addLogEntry(string logPath, string loName){
            string logFile = logPath + "\\changes.log";
            // The fields are, in order: local date and short time, the LO name, version "1", a
            // description, the literal "noa" and the client address. They are joined with tabs
            // into one line.
            string[] logArr = {DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), loName, "1", "first version created", "noa", Request.UserHostAddress};
            string logstr = String.Join("\t", logArr);

            StreamWriter w = null;
            try
            {
                // Append mode adds to an existing changes.log or creates it if missing.
                w = new StreamWriter(logFile, true);
                w.WriteLine(logstr);
            }
            catch (IOException ioe)
            {
                // The rethrown error reaches the catch in BtnImport_Click, which deletes the new
                // UserFiles folder.
                throw ioe;
            }
            finally
            {
                // The writer is closed whether or not the write succeeded, so the log file is not
                // left open.
                if (w != null)
                    w.Close();
            }
        }

        private string replaceSpace(string oldStr)
        {
            char[] delimStr = { ' ' };
            string newStr = "";
            // Each space becomes one underscore: "a  b " splits into "a", "", "b", "" and gives
            // "a__b_" after the trailing underscore is cut. Other whitespace, such as tabs, is
            // left unchanged.
            if (oldStr.IndexOf(" ") >= 0)
            {
                string[] oldStrArr = oldStr.Split(delimStr);
                for (int i = 0; i < oldStrArr.Length; i++)
                    newStr += oldStrArr[i] + "_";
                newStr = newStr.Substring(0, newStr.Length - 1);
                return newStr;
            }
            return oldStr;
        }
    }
}
