using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using FredCK.FCKeditorV2;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace testEditor
{
	/// <summary>
	/// Summary description for LOedit.
	/// </summary>
	public class LOedit : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.WebControls.Button BtnSave;
		protected FredCK.FCKeditorV2.FCKeditor FCKeditor1;
		protected System.Web.UI.WebControls.Label lblMsg;
		protected System.Web.UI.WebControls.Label lblPage;
		protected System.Web.UI.WebControls.Button BtnCancel;
		protected System.Web.UI.WebControls.Literal LiteralIfrContent;
		protected System.Web.UI.WebControls.TextBox TextBoxSummary;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSaveOption;
		protected System.Web.UI.WebControls.RequiredFieldValidator RFValidatorSum;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.RadioButton RadioBtnMinor;
		protected System.Web.UI.WebControls.RadioButton RadioBtnMajor;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.Literal Literal1;
		protected System.Web.UI.WebControls.ImageButton ImgBtnLock;
		protected webheader ucHeader;
		protected System.Web.UI.WebControls.HyperLink Hlmeta;
		protected System.Web.UI.WebControls.Label Lblmeta;
        protected System.Web.UI.WebControls.HyperLink Hlmetanew;		
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(Session["relativePath"] != null)
				Trace.Write("Show LO: Session path",Session["relativePath"].ToString());
			if(!IsPostBack)
			{
				FCKeditor1.CustomConfigurationsPath = FCKeditor1.BasePath + "myconfig.js";
				BtnSave.Attributes.Remove("onclick");
				BtnSave.Attributes.Add("onclick", "return warningMeta();");
				ImgBtnLock.Attributes.Remove("onclick");				
				ImgBtnLock.Attributes.Add("onclick", "unsetValue();");
				
				ucHeader.pageTitle="Learning Object Editing Toolkit";
				//Populate edit box with existing contents
				FCKeditor1.Value="Please enter your Learning Object content here";
								
				//read LO name and action from the query string
				if(Request["title"]==null || Request["action"] == null)
				{
					//redirect to index page
					Response.Redirect("default.aspx");
				}
				else
				{
					string title=Request["title"];
					string action=Request["action"];	

					string varNum=null;
					if(Request["var"] != null)
						varNum = Request["var"];

					//the LO name and variant must name folders inside the base folders
					string userFilesDir = Request.PhysicalApplicationPath + "UserFiles\\";
					string variantsDir = Request.PhysicalApplicationPath + "variants\\";
					// The title is used under both roots, so it must resolve inside each of them.
					if(!isInsideFolder(userFilesDir, userFilesDir + title) ||
					   !isInsideFolder(variantsDir, variantsDir + title))
					{
						Response.Redirect("default.aspx");
						return;
					}
					// The variant number is checked for both the extraction folder and the zip
					// file name, because showLO builds both from it.
					if(varNum != null &&
					   (!isInsideFolder(variantsDir + title + "\\templo\\", variantsDir + title + "\\templo\\" + title + "_v" + varNum) ||
					    !isInsideFolder(variantsDir + title + "\\", variantsDir + title + "\\" + title + "_v" + varNum + ".zip")))
					{
						Response.Redirect("default.aspx");
						return;
					}
					// This fills Session["varNum"] from the last changes.log line. If there is no
					// log, any earlier session value stays.
					getVariantNum(title);
					
					// store LO serial name in session variable
					Session["lotitle"]=title;
					
					// call method showLO
					showLO(title,action,varNum);
				}					
			}
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
			this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
			this.ImgBtnLock.Click += new System.Web.UI.ImageClickEventHandler(this.ImgBtnLock_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		//checks that a path resolves to a location underneath the given base folder
		private bool isInsideFolder(string baseDir, string path)
		{
			// The base always gets a trailing separator, so a sibling such as "UserFilesX" cannot
			// pass the prefix test.
			string fullBase = Path.GetFullPath(baseDir);
			if(!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
				fullBase += Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			// A path that resolves to the base folder itself gets the separator added, so the base
			// folder counts as inside.
			if(!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && fullPath.Length == fullBase.Length - 1)
				fullPath += Path.DirectorySeparatorChar;
			// The comparison is ordinal and case-insensitive.
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}

		protected void ServerValidation(object source, ServerValidateEventArgs args)
		{
			try
			{
				//if neither of the check boxes is checked, return invalid
				if(!RadioBtnMinor.Checked && !RadioBtnMajor.Checked)
					args.IsValid=false;
				else
					args.IsValid=true;
			}
			catch(Exception)
			{
				args.IsValid=false;
			}
		}

		private void BtnSave_Click(object sender, System.EventArgs e)
		{
			if(!this.Page.IsValid)
				return;
			Trace.Write("Button Save click:","start saving...");
			string loName=null;
			string path=null;
			string usrPath="";
			string serverPath="";
			loName=Request["title"];
			if(!isInsideFolder(Request.PhysicalApplicationPath + "UserFiles\\", Request.PhysicalApplicationPath + "UserFiles\\" + loName) ||
			   !isInsideFolder(Request.PhysicalApplicationPath + "variants\\", Request.PhysicalApplicationPath + "variants\\" + loName))
				return;
			//save nothing while somebody else holds the lock
			if(isLocked(Request.PhysicalApplicationPath + "UserFiles\\" + loName + "\\currentlo.lock"))
			{
				lblMsg.Text="This LO \"" + loName +"\" is being edited by somebody else. Please try later.";
				lblMsg.Visible=true;
				return;
			}
			// Only the trace line below is conditional. The lines after it always run.
			if(Request["title"] != null)
				Trace.Write("Button Save click:Request value",Request["title"]);
				//path to get index.htm file inside UserFiles folder
				path = Request.PhysicalApplicationPath + "UserFiles\\" + loName;
				//if the user sent a variant, obtain usrpath pointing to dest dir
				if(Request["var"] != null)
				{
					// Keeps the application's virtual folder, for example "/app/LOedit.aspx" gives
					// "/app/".
					usrPath = Request.Path.Substring(0,Request.Path.LastIndexOf("/")+1);
					usrPath = usrPath + "variants/" + loName + "/templo/" + loName + "_v" + Request["var"];
					serverPath = System.Configuration.ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + loName;
				}
				else  //otherwise, use userfilesPath as original  path
					usrPath = System.Configuration.ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + loName;
				
				//add the relative path if there is any. just one folder under loname path
				if(Session["relativePath"] != null)
				{
					Trace.Write("Button Save click: Session Relpath",Session["relativePath"].ToString());
					path += Session["relativePath"].ToString();
					string relPath = Session["relativePath"].ToString();
					//replace the "\" with "/" if there is any
					if(relPath.IndexOf("\\") >= 0)
						relPath = relPath.Replace("\\", "/");
					usrPath = usrPath + relPath+ "/";
					serverPath = serverPath + relPath +"/";
				}
				else
				{
					usrPath = usrPath + "/";
					serverPath = serverPath + "/";
				}
				string fileName="";	
				// index.html is tried before index.htm, the same order showLO uses, so the file
				// shown is the file overwritten.
				if(File.Exists(path + "\\index.html"))
					fileName = path + "\\index.html";
				else if(File.Exists(path + "\\index.htm"))
					fileName = path + "\\index.htm";
				Trace.Write("Button Save:file path",path);
				Trace.Write("Button Save:file name",fileName);
				//have to replace again any "/" with the path separator
				string userfileDir = usrPath.Replace('/', Path.DirectorySeparatorChar);
				
				//serverDirRoot must equal path without ap.physicalappname
				//nor userfiles until the userfileDir is reached
				string serverDirRoot = Server.MapPath(usrPath);
				Trace.Write("Button Save click: value of userfileDir",userfileDir);
				Trace.Write("Button Save click: value of serverDirRoot",serverDirRoot);
				// serverDirRoot becomes the physical prefix in front of the virtual path. For
				// example, MapPath gives "C:\web\app\UserFiles\lo\" and userfileDir is
				// "\app\UserFiles\lo\", which leaves "C:\web". If the prefix is not found, IndexOf
				// returns -1 and Substring throws.
				int startIndex = serverDirRoot.ToLower().IndexOf(userfileDir.ToLower());
				serverDirRoot = serverDirRoot.Substring(0,startIndex);
				string textContent = FCKeditor1.Value;
				//if the LO is not a variant, make server path equals to usrPath
				if(Request["var"] == null )
					serverPath = usrPath;
				textContent = replaceHtml.getStdLOHtml(textContent,usrPath,serverDirRoot,serverPath);

				StreamWriter sw=null;
				Trace.Write("Button Save:filepath",fileName);
				if(!File.Exists(fileName))
					Response.Write("The LO file path is wrong " + fileName);
				else
				{
					//open file in writing mode to write the new contents
					try
					{
						sw = new StreamWriter(fileName, false);
						sw.Write(textContent);
					}
					catch(IOException ex)
					{
						throw ex;
					}
					finally
					{
						if(sw != null)
							sw.Close();
					}
					//take off the lock file after saved success
					string lockfile = Request.PhysicalApplicationPath + "UserFiles\\" + Request["title"] + "\\currentlo.lock";
					// The lock is released only after the write succeeded. An exception in the
					// write leaves it in place.
					if(File.Exists(lockfile))
						File.Delete(lockfile);
					//save as new variants if lo already got published
					getVariantNum(loName);
					saveAsOldVariant(loName);
					if(Session["varNum"] != null)
						Trace.Write("Button Save click:Session var",Session["varNum"].ToString());
					//add a new entry to changes.log file
					string changeType="";
					if(RadioBtnMinor.Checked)
						changeType="minor";
					else if(RadioBtnMajor.Checked)
						changeType="major";
					addLogEntry(loName,TextBoxSummary.Text, changeType);

					Trace.Write("Button Save click:","save ending...");
					//refreshing the page to show the updated page
					Response.Redirect("LOedit.aspx?title=" + Server.UrlEncode(Request["title"]) + "&action=view");
				}
		}
		
		//locate the folder holding the index page, recursively scan all
		//subfolders until finds index.htm files
		//returns value of the physical path
		private string locateIndex(string loPath)
		{
			string res=null;
			
			//if the physical folder does not exist, return null, nor continue
			if(!Directory.Exists(loPath))
				return res;
			else
			{
				//get all files underneath the parent folder

				string [] allFiles = Directory.GetFiles(loPath);
				// Files in a folder are checked before any subfolder, and name matching is
				// case-sensitive. The result is the first folder, depth-first, that holds an index
				// page.
				foreach(string file in allFiles)
				{
					string resFile=Path.GetFileName(file);
					if(resFile == "index.htm" || resFile == "index.html")
					{
						res = loPath;
						return res;
					}
				}
				
				//if index was not found, scan all folders underneath
				string [] subDirs = Directory.GetDirectories(loPath);
				foreach(string dir in subDirs)
				{
					string resDir = Path.GetFileName(dir);
					//if there is any other folder, scan it recursively
					res = locateIndex(loPath + "\\" + resDir);
					if(res != null)
						return res;
				}
			}
			return res;
		}
		
		//locate the metadata folder, recursively scan all new created
		//subfolders until finds metadata files
		//returns value of the physical path
		private string locateMeta(string mPath)
		{
			string res=null;
			
			//if the physical folder does not exist, return null, nor continue
			if(!Directory.Exists(mPath))
				return res;
			else
			{
				//get all files underneath the parent folder
				string [] allFiles = Directory.GetFiles(mPath);
				// The same depth-first search as locateIndex, keyed on imsmanifest.xml.
				foreach(string file in allFiles)
				{
					string resFile=Path.GetFileName(file);
					if(resFile == "imsmanifest.xml")
					{
						res = mPath;
						return res;
					}
				}
				
				//if the manifest was not found, scan all folders underneath
				string [] subDirs = Directory.GetDirectories(mPath);
				foreach(string dir in subDirs)
				{
					string resDir = Path.GetFileName(dir);
					//if there is any other folder, scan it recursively
					res = locateMeta(mPath + "\\" + resDir);
					if(res != null)
						return res;
				}
			}
			return res;
		}
		
		private void showLO(string title, string action,string varNum)
		{
			//if request is for variants, change the folder path
			string variantPath="";
			if(varNum!=null)
			{
				// A variant is unzipped again on every show, into a folder named after its number.
				variantPath = Request.PhysicalApplicationPath + "variants\\" + title + "\\templo\\";
				if(!Directory.Exists(variantPath))
					Directory.CreateDirectory(variantPath);
				variantPath = variantPath + title + "_v" + varNum;
				if(!Directory.Exists(variantPath))
					Directory.CreateDirectory(variantPath);
				string variantZip = Request.PhysicalApplicationPath + "variants\\" + title + "\\" + title + "_v" + varNum + ".zip";
				utilities.unzipLOPackage(variantZip, variantPath);
			}
			else
				variantPath = Request.PhysicalApplicationPath + "UserFiles\\" + title; 

			//find path to get index.htm file inside UserFiles folder
			//or inside variants folder if a LO varaint is proposed
			
			string path = locateIndex(variantPath);
			string metapath = locateMeta(variantPath);
			
			if(!Directory.Exists(variantPath))
			{
				lblMsg.Visible=true;
				lblMsg.Text = "The Learning Object does not exist or some files are missing!";
				//disabling editor box object
				FCKeditor1.Visible=false;
				//disabling save option area
				divSaveOption.Visible=false;
				return;
			}

			//if this is a Learning Object, but it does not have metadata files
			if(metapath == null )
			{
				lblMsg.Visible=true;
				lblMsg.Text = "The metadata is missing, you can't edit the metadata!";
				Lblmeta.Visible=false;
				Hlmeta.Visible=false;
			}
			else
			{
				//if the metadata files are directly inside the LO dir
				//don't set relative path
				if(metapath.Equals(variantPath))	
				{
					if(Session["relativeMetaPath"] != null)
						Session.Remove("relativeMetaPath");
				}
				else
					Session["relativeMetaPath"] = metapath.Substring(variantPath.Length).Replace("\\","/");
				//read path where metada file is stored
				//take off physical application name
				string metaPath = metapath.Substring(Request.PhysicalApplicationPath.Length);
				//replacing "\" with "/"
				metaPath = metaPath.Replace("\\","/");
				//wwwroot path in murlo-editing server
				string machineRoot = "//editserver.example/wwwroot/murlloEditing/";
				Session["metaReadPath"] = machineRoot + metaPath + "/" + "imsmanifest.xml";
				if(Session["relativeMetaPath"] != null)
					Session["metaWritePath"] = machineRoot + "UserFiles/" +title+Session["relativeMetaPath"]+ "/imsmanifest.xml";
				else
					Session["metaWritePath"] = machineRoot + "UserFiles/" +title+ "/imsmanifest.xml";
				string metaEditorAddress = "http://metaeditor.example/metaEditorService/Default.aspx?fpath=" + Session["metaReadPath"];
				metaEditorAddress += "&freturn=" + Session["metaWritePath"];
				//get the latest version num and create a variant name with it
				string loVarNum = getVersionNum(title);
				string loVarName=title + "_v" + loVarNum;
				string varRel="";
				if(RadioBtnMinor.Checked)
					varRel = "IsVersionOf";
				else if(RadioBtnMajor.Checked)
					varRel="IsBasedOn";
				//formatting metaEditorAddress to new metadata editor with two more parameters
				string metaEditorNewAddress = "http://metaeditor.example/metaEditorServiceNew/Default.aspx?fpath=" + Session["metaReadPath"];
				metaEditorNewAddress += "&freturn=" + Session["metaWritePath"] + "&name=" + loVarName +"&relation=" +varRel;
				Hlmeta.NavigateUrl=metaEditorAddress;
				Hlmeta.Target="_blank";
				Hlmetanew.NavigateUrl=metaEditorNewAddress;
				Hlmetanew.Target="_blank";
			}
			
			//end of check if the meta path exists
			if(!Directory.Exists(variantPath) || path==null)
			{
				lblMsg.Visible=true;
				if(varNum!=null)
					lblMsg.Text="The version " + varNum + " of the LO " + title + " doesn't exist!";
				else		
					lblMsg.Text="This Learning Object " + title + " doesn't exist!";
				//disabling editor box object
				FCKeditor1.Visible=false;
				//disabling save option area
				divSaveOption.Visible=false;
				return;
			}

			Trace.Write("Show LO: lopath",path);
			//store relative path in session variable if there is any
			if(path.Equals(variantPath))
			{
				//removing session variable by just navigating through the LO folder
				if(Session["relativePath"] != null)
					Session.Remove("relativePath");
					Trace.Write("Removing relativePath from Session");
			}
			else
			{
				// Stored with a leading separator, for example "\sub". Save, edit and view append
				// it directly to their base paths.
				Session["relativePath"] = path.Substring(variantPath.Length);
				Trace.Write("Setting relativePath to " + path.Substring(variantPath.Length));
			}

			//set the login page to index.htm
			string fpath = "";
			//try index.html first
			if(File.Exists(path + "\\index.html"))
				fpath = path + "\\index.html";
			//try index.htm if index.html is not found
			else if(File.Exists(path + "\\index.htm"))
				fpath = path + "\\index.htm";
			if(Request["title"] != null)
				Trace.Write("Show LO: Request value",Request["title"]);
			if(Session["relativePath"] != null)
				Trace.Write("Show LO: Session path",Session["relativePath"].ToString());
			if(action=="view")
			{
				viewPage(fpath,title,varNum);
				divSaveOption.Visible=false;
			}
			else if(action=="edit")
			{
				//check if file lock exists or not
				string lockfile = Request.PhysicalApplicationPath + "UserFiles\\" + title + "\\currentlo.lock";
				//if it does not exist, proceed to edit the file, otherwise stop the process and 
				//return publish error
				if(isLocked(lockfile))
				{
					lblMsg.Text="This LO \"" + title +"\" is being edited by somebody else. Please try later.";
					lblMsg.Visible=true;
					FCKeditor1.Visible=false;
					divSaveOption.Visible=false;
				}
				else
				{
					editPage(fpath,title,varNum);
					divSaveOption.Visible=true;
				}
			}
		}//end of show LO method
		
		//check if file, these so called objects, are being locked or not
		private bool isLocked(string lockfile)
		{
			
			//if the file does not exist return false - not-locked
			if(!File.Exists(lockfile))
				return false;
			else
			{
				//compare the last write datetime with now datetime
				//if greater than 15 minutes, return false. otherwise return true
				DateTime creationTime = File.GetCreationTime(lockfile);
				DateTime lastWrittenTime = File.GetLastWriteTime(lockfile);
				TimeSpan difCreatewrite=lastWrittenTime.Subtract(creationTime);
				TimeSpan dif;
				
				// A last-write time later than the creation time means the lock was renewed, so
				// expiry counts from the last write. ImgBtnLock sets it 15 minutes ahead. A click
				// at 10:00 writes 10:15, and the lock lasts until 10:30.
				if(difCreatewrite.TotalMinutes>0)
					dif = DateTime.Now.Subtract(lastWrittenTime);
				else
					dif = DateTime.Now.Subtract(creationTime);
				//if it has taken more than 15 minutes, return not lock and delete the file
				if(dif.TotalMinutes>=15)
				{
					File.Delete(lockfile);
					return false;
				}
				else
				{
					//detect if the lock has being made by this ip
					StreamReader sr = null;
					string ip="";
					try
					{
						sr = new StreamReader(lockfile);
						ip = sr.ReadLine();
					}
					catch(IOException ex)
					{
						Response.Write(ex.ToString());
					}
					finally
					{
						if(sr != null)
							sr.Close();
					}
					//if it was set by this ip, return false, otherwise return true
					if(ip.Equals(Request.UserHostAddress))
						return false;
					else
						return true;
				}
			}
		}

		
		/*This methods get a file path and shows it inside the 
		/HTML editor inside a textarea control runat server*/
		private void editPage(string path,string title,string variant)
		{
			//get User file path like a varible but it does not take m:\inetput\....
			//or lines like that, also it substitutes "\" with "/" if there is any..
			string usrPath="";
			//if the user sent a variant, obtain usrpath pointing to dest dir
			if(variant!=null)
			{
				usrPath = Request.Path.Substring(0,Request.Path.LastIndexOf("/")+1);
				usrPath = usrPath + "variants/" + title + "/templo/" + title + "_v" + variant;
			}
			else  //otherwise, use userfilesPath as original  path
				usrPath = System.Configuration.ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + title;

			if(Session["relativePath"] != null)
			{
				Trace.Write("editPage: relPath",Session["relativePath"].ToString());
				string loRel = Session["relativePath"].ToString();
				if(loRel.IndexOf("\\") >= 0)
					loRel = loRel.Replace("\\", "/");
				usrPath = usrPath + loRel + "/";
			}
			else
				usrPath += "/";
			Trace.Write("EditPage:current path",usrPath);
			StreamReader sr=null;
			try
			{
				sr = new StreamReader(path);
				string contents = sr.ReadToEnd();
				//this modifies the code to be used in the editor
				contents = replaceHtml.getEditorHtml(contents, usrPath);
				//making editor box area visible
				FCKeditor1.Visible=true;
				//setting editor box contents with file
				FCKeditor1.Value=contents;
			}
			catch(IOException ex)
			{
				Response.Write(ex.ToString());
			}
			finally
			{
				if(sr != null)
					sr.Close();
			}
			//adding timer to warn the user before the lock expires
			setTimer();
			
			//file lock stuff
			StreamWriter sw=null;
			//built the full physical path to lock file
			string lockfile = Request.PhysicalApplicationPath + "UserFiles\\" + title + "\\currentlo.lock";
			//if the file lock exists already, don't set writing time
			if(File.Exists(lockfile))
			{
			}
			else
			{
				//write the ip address of the client who set the file lock
				try
				{
					sw = new StreamWriter(lockfile, false);
					sw.WriteLine(Request.UserHostAddress);
				}
				catch(IOException ex)
				{
					throw ex;
				}
				finally
				{
					sw.Close();
				}
			}
		}
		
		//This method sets a timer for making the control area visible
		private void setTimer()
		{
			string msg="Your time slot for editing this LO is running out, please click Acquire Lock image " +
				"button at bottom right corner if you need more time; otherwise please cancel or save your changes";
			// 900000 ms is 15 minutes, matching the lock expiry. msg must contain no quotes,
			// because it sits inside nested JavaScript strings.
			string scriptcode = "<script language='javascript'>window.setTimeout('alert(\"" + msg + "\")', 900000);</script>";
			Literal1.Text = scriptcode;
		}

		//this method shows the page inside an iframe
		private void viewPage(string fpath, string title,string variant)
		{
			//reading relative path from a physical path
			string fileName = fpath.Substring(fpath.LastIndexOf("\\")+1);
			string usrPath="";
			//if the user sent a variant, obtain usrpath pointing to dest dir
			if(variant!=null)
			{
				usrPath = Request.Path.Substring(0,Request.Path.LastIndexOf("/")+1);
				usrPath = usrPath + "variants/" + title + "/templo/" + title + "_v" + variant;
			}
			else  //otherwise, use userfilesPath as original  path
				usrPath = System.Configuration.ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + title;
			//if the request contains info about a subfolder, get it
			if(Session["relativePath"] != null)
			{
				string subfolder = Session["relativePath"].ToString();
				if(subfolder.IndexOf("\\") >= 0)
					subfolder=subfolder.Replace("\\","/");
				usrPath = usrPath + subfolder + "/";
			}
			else
				usrPath += "/";
			fileName = usrPath + fileName;
			//disabling editing box
			FCKeditor1.Visible=false;
			//using an ifram object to show the whole page
			LiteralIfrContent.Text = "<iframe id=\"test_frame\" src=\"" + fileName + "\" frameBorder=\"no\" width=\"100%\" height=\"800px\">";
			LiteralIfrContent.Text += "You have an old browser, please click <a href=\"" + fileName +"\">this link</a> to view the learning object</iframe>";
		}
		
		//redirect to current page but not changing
		//anything
		private void BtnCancel_Click(object sender, System.EventArgs e)
		{
			//delete lock file when the user cancels the action
			string lockfile = Request.PhysicalApplicationPath + "UserFiles\\" + Request["title"] + "\\currentlo.lock";
			if(isInsideFolder(Request.PhysicalApplicationPath + "UserFiles\\", Request.PhysicalApplicationPath + "UserFiles\\" + Request["title"]) &&
			   File.Exists(lockfile))
				File.Delete(lockfile);
			
			Response.Redirect("LOedit.aspx?title=" + Server.UrlEncode(Request["title"]) + "&action=view");
		}

		private void saveAsOldVariant(string loname)
		{
			
			string zpath = Request.PhysicalApplicationPath + "UserFiles\\" + loname;
			// The top-level call passes null, so createZipFile increments the variant number and
			// creates the zip. With no Session["varNum"] it returns null and no zip is made.
			ZipOutputStream zipStream = createZipFile(zpath, loname, null);
			//close the stream
			if(zipStream != null)
			{
				zipStream.Finish();
				zipStream.Close();
			}
		}
		
		//add a log entry into the changes.log
		private void addLogEntry(string loName, string editSum, string changeType)
		{
			string logPath = Request.PhysicalApplicationPath + "variants\\" + loName + "\\changes.log";
			int varNum = 0;
			if(Session["varNum"] != null)
				varNum = Convert.ToInt32(Session["varNum"]);
			//formatting edit summary string
			editSum = editSum.Replace("\r\n",", ");
			// The columns are tab-separated. Index 2, the variant number, is what getVariantNum
			// and getVersionNum read back. Line breaks in the summary become ", " so the entry
			// stays on one line.
			string logLine = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + "\t" + loName + "\t" + varNum.ToString() + 
				"\t" + editSum  + "\t" + changeType + "\t" + Request.UserHostAddress;
			StreamWriter sw=null;
			try
			{
				sw = new StreamWriter(logPath, true);
				sw.WriteLine(logLine);
			}
			catch(IOException ex)
			{
				throw ex;
			}
			finally
			{
				sw.Close();
			}
		}
		
		//compress a directory into zip format
		private ZipOutputStream createZipFile(string zpath, string lonm, ZipOutputStream zipStream)
		{
			string [] files=Directory.GetFiles(zpath);
			Crc32 crc = new Crc32();
			// Only the outermost call creates the file and increments the number. Recursive calls
			// append to the same stream.
			if(zipStream==null)
			{
				int varNum;
				//increase the variant num
				if(Session["varNum"] != null)
				{
					varNum = Convert.ToInt32(Session["varNum"]) + 1;
					// Kept as a string, like the value getVariantNum stores.
					Session["varNum"] = varNum.ToString();
				}
				else
				{
					Trace.Write("createZipFile","Session varNum is null!! :(");
					return null;
				}
				//create a named zip file and compress options
				string destPath = Request.PhysicalApplicationPath + "variants\\" + lonm + "\\" + lonm + "_v" + varNum +".zip";
				// The zip is named with the incremented number, for example "lo_v3.zip" after a
				// last log entry of 2.
				zipStream = new ZipOutputStream(File.Create(destPath));
				//6 is a good medium compression/time
				zipStream.SetLevel(6);
			}
			foreach(string file in files)
			{
				//useful variables to handle zip files
				FileStream fs = File.OpenRead(file);
				// Each file is read whole into memory, so size and CRC can be set on the entry
				// before PutNextEntry.
				byte[] buffer = new byte[fs.Length];
				fs.Read(buffer, 0, buffer.Length);
				
				string parentPath = Request.PhysicalApplicationPath + "UserFiles\\" + lonm;
				// Entry names are relative to UserFiles\lonm, for example "img\a.png". This holds
				// even in recursive calls, because every zpath lies under that folder.
				ZipEntry entry = new ZipEntry(file.Substring(parentPath.Length + 1));
				//adjusting time
				entry.DateTime = DateTime.Now;
				entry.Size = fs.Length;
				fs.Close();
				crc.Reset();
				crc.Update(buffer);
				entry.Crc = crc.Value;
				//write to file
				zipStream.PutNextEntry(entry);
				zipStream.Write(buffer, 0, buffer.Length);
			}
			//scan subdirectories under zpath
			string [] subdirs = Directory.GetDirectories(zpath);
			foreach(string subdir in subdirs)
				createZipFile(subdir, lonm, zipStream);
				
			//return the created zip stream
			return zipStream;
		}
		
		//get the variant number of files inside changes.log
		//this method must be called before saveAsOldVariant,
		//because the session var is being increased in one
		private void getVariantNum(string loname)
		{
			//get log file path
			string logPath = Request.PhysicalApplicationPath + "variants\\" + loname + "\\changes.log";
			//if the file does not exist return, otherwise try to get the latest var num
			if(!File.Exists(logPath))
				return;
			else
			{
				string lastLine="";
				StreamReader sr=null;
				string currentlyLine=null;
				try
				{
					sr = new StreamReader(logPath);
					while((currentlyLine = sr.ReadLine()) != null)
						lastLine = currentlyLine;
				}
				catch(IOException ex)
				{
					throw ex;
				}
				finally
				{
					sr.Close();
				}
				//using split 
				char[] chars = new char[]{'\t'};
				// The last line must have at least three tab-separated fields, or index 2 throws.
				string [] stringLine = lastLine.Split(chars);
				//get the variant number
				Session["varNum"] = stringLine[2];
			}
		}
		
		//get the latest version num from changes.log
		private string getVersionNum(string loname)
		{
			//get log file path
			string logPath = Request.PhysicalApplicationPath + "variants\\" + loname + "\\changes.log";
			//if the file does not exist return empty-string, otherwise try to get the latest var num
			if(!File.Exists(logPath))
				return string.Empty;
			else
			{
				string lastLine="";
				StreamReader sr=null;
				string currentlyLine=null;
				try
				{
					sr = new StreamReader(logPath);
					while((currentlyLine = sr.ReadLine()) != null)
						lastLine = currentlyLine;
				}
				catch(IOException ex)
				{
					throw ex;
				}
				finally
				{
					sr.Close();
				}
				//using split 
				char[] chars = new char[]{'\t'};
				// The same rule as getVariantNum: the last line needs a third field.
				string [] stringLine = lastLine.Split(chars);
				//get the latest version number
				return stringLine[2];
			}
		}
		
		//this methods sets/update a lock file
		private void ImgBtnLock_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string lockfile = Request.PhysicalApplicationPath + "UserFiles\\" + Request["title"] + "\\currentlo.lock";
			if(!isInsideFolder(Request.PhysicalApplicationPath + "UserFiles\\", Request.PhysicalApplicationPath + "UserFiles\\" + Request["title"]))
				return;
			if(File.Exists(lockfile))	
			{
				//check if the user who set it was this ip
				StreamReader sr=null;
				string ip="";
				try
				{
					sr = new StreamReader(lockfile);
					ip = sr.ReadLine();
				}
				catch(IOException ex)
				{
					Response.Write(ex.ToString());
				}
				finally
				{
					if(sr != null)
						sr.Close();
				}
				//if it was set by this ip, update its datetime and return nothing
				if(ip.Equals(Request.UserHostAddress))
				{
					// Moves the last write 15 minutes into the future. isLocked then counts from
					// it, which gives the owner up to 30 minutes from this click.
					DateTime newTime = System.DateTime.Now.AddMinutes(15);
					File.SetLastWriteTime(lockfile, newTime);
					setTimer();
				}
				else
				{
					// This measures from the last write only, unlike isLocked. A future time set
					// by a renewal keeps dif negative until it passes.
					TimeSpan dif = DateTime.Now.Subtract(File.GetLastWriteTime(lockfile));
					//if it has taken more than 15 minutes, take over the lock
					if(dif.TotalMinutes>=15)
					{
						//set a new lock time
						StreamWriter swa=null;
						try
						{
							swa = new StreamWriter(lockfile, false);
							swa.WriteLine(Request.UserHostAddress);
						}
						catch(IOException ex)
						{
							throw ex;
						}
						finally
						{
							swa.Close();
						}
						//reset timer
						setTimer();
					}
					//if it was set by other ip that does not has passed 15 minutes, just warns him
					else
					{
						lblMsg.Text="This LO \"" + Request["title"] +"\" is being edited by somebody else. Please wait and try later";
						lblMsg.Visible=true;
						FCKeditor1.Visible=false;
						divSaveOption.Visible=false;
					}
				}
			}
			//create new file otherwise
			else
			{
				//write the ip address of the client who set the file lock
				StreamWriter sw=null;
				try
				{
					sw = new StreamWriter(lockfile, false);
					sw.WriteLine(Request.UserHostAddress);
				}
				catch(IOException ex)
				{
					throw ex;
				}
				finally
				{
					sw.Close();
				}
				//reset timer
				setTimer();
			}
		}
	}//end of LOedit class
}//end of namespace testEditor
