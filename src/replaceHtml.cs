/*
 * Rewrites resource paths inside HTML strings with regular expressions, in two directions.
 * getEditorHtml and getViewHtml put the given application path in front of relative img, param and
 * embed paths, and getViewHtml also does this for document links. getStdLOHtml removes that prefix
 * again and copies files found under the configured user files folders into a target folder,
 * reducing their paths to bare file names. It then adds an embed to swf objects that lack one and
 * wraps lone swf embeds in an object. The public methods store their arguments in per-thread
 * static fields that the private match evaluators read, so those fields must be set before each
 * Replace runs.
 */
using System;
using System.IO;
using System.Configuration;
using System.Text.RegularExpressions;

namespace testEditor
{
	/// <summary>
	/// Summary description for replaceHtml.
	/// </summary>
    public class replaceHtml
    {
        /// <summary>
        /// 默认图片开始路径为服务器根目录
        /// </summary>
        [ThreadStatic]
        protected static string appPath = "";
        /// <summary>
        /// 默认服务器根目录为空字符串
        /// </summary>
        [ThreadStatic]
        protected static string serverRoot = "";

        /// <summary>
        /// 默认的图片粘贴目标文件夹
        /// </summary>
        [ThreadStatic]
        protected static string copyPath = "";

        /// <summary>
        /// The start group keeps everything before src and the end group keeps the rest through
        /// '&gt;', so evaluators can rebuild the tag with only the path changed; because the start
        /// group is greedy, the last src= in the tag is the one captured.
        /// </summary>
        protected const string IMGPATTERN = "(?<starttag><img[^>]*)src\\s*=\\s*(?:\"|')?(?<imgsrc>[^\"']*)(?:\"|')?(?<endtag>[^>]*>)";
        /// <summary>
        /// Captures the value of a param tag when that value ends in swf, so only movie-like params
        /// are touched and other params pass through.
        /// </summary>
        protected const string FLASHPATTERN = "(?<starttag><param[^>]*)value\\s*=\\s*(?:\"|')?(?<flashsrc>[^\"']*.swf)(?:\"|')?(?<endtag>[^>]*>)";
        /// <summary>
        /// The opening group is named start here, not starttag, and the path stops at a quote,
        /// space or '&gt;' and must end in one of the listed document extensions.
        /// </summary>
        protected const string LINKPATTERN = "(?<start><a[^>]*)href\\s*=\\s*(?:\"|')?(?<linksrc>[^'\" >]+.(?:html|htm|doc|pdf|rtf|xls|ppt|txt))(?:\"|')?(?<endtag>[^>]*>)";
        /// <summary>
        /// Same shape as IMGPATTERN but for embed tags whose src ends in swf.
        /// </summary>
        protected const string EMBEDPATTERN = "(?<starttag><embed[^>]*)src\\s*=\\s*(?:\"|')?(?<embedsrc>[^\"']*.swf)(?:\"|')?(?<endtag>[^>]*>)";
        /// <summary>
        /// Matches an object whose body is one or more params mentioning swf followed by any other
        /// params and then directly &lt;/object&gt;; objstart and objbody are reused unchanged by
        /// resumeEmbed.
        /// </summary>
        protected const string OBJPATTERN = @"(?<objstart><object[^>]*?>\s*)(?<objbody>(?:<param[^>]*.swf[^>]*>\s*)+(?:<param[^>]*>\s*)*)</object>";

        /// <summary>
        /// Captures an swf embed with its &lt;/embed&gt; and trailing whitespace, plus up to ten
        /// further characters (stopping at a newline) as endpart; composeObj looks there for a
        /// &lt;/object&gt; to tell whether the embed is already wrapped.
        /// </summary>
        protected const string EMBEDONLYPATTERN = @"(?<embedpart><embed[^>]*src\s*=\s*(?:""|')?[^""']*.swf(?:""|')?[^>]*>\s*</embed>\s*)(?<endpart>.{0,10})";

        /// <summary>
        /// All members are static; an instance carries no state.
        /// </summary>
        public replaceHtml()
        {
        }
        /// <summary>
        /// 在编辑器中显示,将文件路径替换成正确的可下载的路径,图片和Flash是加上服务器名称放到页面相应的标签里,以便FCKeditor显示
        /// </summary>
        ///<param name="htmlSource">html源代码</param>
        /// <returns>可以用于预览的文件路径</returns>
        public static string getEditorHtml(string htmlSource, string apath)
        {
            // Stored in the thread's static field because the MatchEvaluator callbacks cannot take
            // extra arguments.
            appPath = apath;

            // Each Replace calls the evaluator once per match and splices in its return value;
            // links are left as they are here, unlike in getViewHtml.
            htmlSource = Regex.Replace(htmlSource, IMGPATTERN, new MatchEvaluator(addImgPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            htmlSource = Regex.Replace(htmlSource, FLASHPATTERN, new MatchEvaluator(addFlashPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            htmlSource = Regex.Replace(htmlSource, EMBEDPATTERN, new MatchEvaluator(addEmbedPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            return htmlSource;
        }
        /// <summary>
        /// 在浏览器中查看源代码
        /// </summary>
        /// <param name="htmlSource">html源代码</param>
        /// <returns>文件中读出代码</returns>
        public static string getViewHtml(string htmlSource, string apath)
        {
            // Same as getEditorHtml, except document links are rewritten too, before the other
            // tags.
            appPath = apath;
            htmlSource = Regex.Replace(htmlSource, LINKPATTERN, new MatchEvaluator(addLinkPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            htmlSource = Regex.Replace(htmlSource, IMGPATTERN, new MatchEvaluator(addImgPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            htmlSource = Regex.Replace(htmlSource, FLASHPATTERN, new MatchEvaluator(addFlashPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            htmlSource = Regex.Replace(htmlSource, EMBEDPATTERN, new MatchEvaluator(addEmbedPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            return htmlSource;
        }
        /// <summary>
        /// 在保存时用,替换图片路径,将服务器绝对路径替换成Standard LO文件标准路径
        /// </summary>
        /// <param name="sRoot">服务器根目录</param>
        /// <param name="cpath">文件所在Unit标准路径在服务器中的绝对目录</param>
        /// <param name="editorSource">Html源代码</param>
        /// <returns>Html源代码</returns>
        public static string getStdLOHtml(string editorSource, string apath, string sRoot, string cpath)
        {
            // These three fields feed the remove evaluators and copyFiles; serverRoot and copyPath
            // matter only when a file is copied.
            appPath = apath;
            serverRoot = sRoot;
            copyPath = cpath;
            editorSource = Regex.Replace(editorSource, IMGPATTERN, new MatchEvaluator(removeImgPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // This has to run before the object step below, so an embed built from movie params
            // already gets the stripped path.
            editorSource = Regex.Replace(editorSource, FLASHPATTERN, new MatchEvaluator(removeFlashPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            editorSource = Regex.Replace(editorSource, LINKPATTERN, new MatchEvaluator(removeLinkPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            // Embeds already present are stripped here; embeds created by resumeEmbed below are
            // built from params stripped on the flash step.
            editorSource = Regex.Replace(editorSource, EMBEDPATTERN, new MatchEvaluator(removeEmbedPath), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            // Must run before the next line: the embed it adds sits directly before </object>, so
            // composeObj finds "</object>" in its endpart and leaves that embed alone instead of
            // wrapping it again.
            editorSource = Regex.Replace(editorSource, OBJPATTERN, new MatchEvaluator(resumeEmbed), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            editorSource = Regex.Replace(editorSource, EMBEDONLYPATTERN, new MatchEvaluator(composeObj), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return editorSource;
        }
        /// <summary>
        /// 建立具有初始路径的图片标签
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>带具有初始路径的图片标签</returns>
        private static string addImgPath(Match m)
        {
            string addString = "";
            string resultStr = "";//需要预览时显示的部分

            //分两种情况处理，如果是绝对路径直接添加到图片的开始地址，如果是相对路径首先要判断一下是不是以斜扛结尾的
            int i = m.Groups["imgsrc"].Value.IndexOf("/");
            // No slash at all means a bare file name, e.g. "a.jpg" becomes appPath + "a.jpg"; an
            // empty src becomes appPath alone.
            if (i < 0)
            {
                addString = appPath + m.Groups["imgsrc"].Value;
            }
            else
            {
                int j = m.Groups["imgsrc"].Value.LastIndexOf("/");
                // thisString is the folder part before the last slash, e.g. "images" for
                // "images/a.jpg".
                string thisString = m.Groups["imgsrc"].Value.Substring(0, j);

                // Prefixed only when the folder part has no dot and doesn't start with a slash:
                // "images/a.jpg" gets appPath, while "/UserFiles/a.jpg" and "../img/a.jpg" are
                // kept as they are.
                if (thisString.IndexOf(".") < 0 && !thisString.StartsWith("/"))//相对路径
                {
                    addString = appPath + m.Groups["imgsrc"].Value;
                }
                else//绝对路径
                {
                    addString = m.Groups["imgsrc"].Value;
                }
            }
            // The src is always written back in double quotes, whatever quoting the source used.
            resultStr = m.Groups["starttag"].Value + "src=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 建立具有初始路径的链接标签
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>建立具有初始路径的链接标签</returns>
        private static string addLinkPath(Match m)
        {
            string addString = "";
            string resultStr = "";//需要预览时显示的部分

            //分两种情况处理，如果是绝对路径直接添加到图片的开始地址，如果是相对路径首先要判断一下是不是以斜扛结尾的
            int i = m.Groups["linksrc"].Value.IndexOf("/");
            // Same relative-path rules as addImgPath applied to the href: "docs/a.pdf" gets the
            // prefix, "/docs/a.pdf" does not.
            if (i < 0)
            {
                addString = appPath + m.Groups["linksrc"].Value;
            }
            else
            {
                int j = m.Groups["linksrc"].Value.LastIndexOf("/");
                string thisString = m.Groups["linksrc"].Value.Substring(0, j);

                if (thisString.IndexOf(".") < 0 && !thisString.StartsWith("/"))//相对路径
                {
                    addString = appPath + m.Groups["linksrc"].Value;
                }
                else//绝对路径
                {
                    addString = m.Groups["linksrc"].Value;
                }
            }
            // Uses the start group because LINKPATTERN names it that way.
            resultStr = m.Groups["start"].Value + "href=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 建立具有绝对路径的Flash标签
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>带具有绝对路径的Flash标签</returns>
        private static string addFlashPath(Match m)
        {
            string addString = "";
            string resultStr = "";//需要预览时显示的部分

            // Same relative-path test as addImgPath, applied to the param value.
            int i = m.Groups["flashsrc"].Value.IndexOf("/");
            if (i < 0)
            {
                addString = appPath + m.Groups["flashsrc"].Value;
            }
            else
            {
                int j = m.Groups["flashsrc"].Value.LastIndexOf("/");
                string thisString = m.Groups["flashsrc"].Value.Substring(0, j);
                if (thisString.IndexOf(".") < 0 && !thisString.StartsWith("/"))//相对路径
                {
                    addString = appPath + m.Groups["flashsrc"].Value;
                }
                else//绝对路径
                {
                    addString = m.Groups["flashsrc"].Value;
                }
            }
            // Rebuilds the param with a double-quoted value attribute.
            resultStr = m.Groups["starttag"].Value + "value=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 建立具有绝对路径的Embed标签
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>带具有绝对路径的Embed标签</returns>
        private static string addEmbedPath(Match m)
        {
            string addString = "";
            string resultStr = "";//需要预览时显示的部分

            // Same relative-path test as addImgPath, applied to the embed src.
            int i = m.Groups["embedsrc"].Value.IndexOf("/");
            if (i < 0)
            {
                addString = appPath + m.Groups["embedsrc"].Value;
            }
            else
            {
                int j = m.Groups["embedsrc"].Value.LastIndexOf("/");
                string thisString = m.Groups["embedsrc"].Value.Substring(0, j);

                if (thisString.IndexOf(".") < 0 && !thisString.StartsWith("/"))//相对路径
                {
                    addString = appPath + m.Groups["embedsrc"].Value;
                }
                else//绝对路径
                {
                    addString = m.Groups["embedsrc"].Value;
                }
            }

            resultStr = m.Groups["starttag"].Value + "src=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 去除服务器绝对路径,并将文件移至统一文件夹
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>不带有服务器绝对路径的图片标签</returns>
        private static string removeImgPath(Match m)
        {
            // Uploaded images are expected under the UserFilesPath app setting plus "Image/"; a
            // src starting with that is copied into copyPath.
            string serverFilePath = ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + "Image/";
            string addString = "";
            string resultStr = "";

            // Zero means src starts with appPath, as produced by addImgPath; an empty appPath also
            // gives zero and leaves src unchanged.
            int i = m.Groups["imgsrc"].Value.IndexOf(appPath);
            if (i != 0)
            {
                string linkStr = m.Groups["imgsrc"].Value;
                // Example with the setting "/UserFiles/": "/UserFiles/Image/a.jpg" is copied and
                // becomes "a.jpg".
                if (linkStr.StartsWith(serverFilePath))
                {
                    copyFiles(linkStr);
                    // The tag gets the bare file name whether or not copyFiles actually copied the
                    // file.
                    addString = linkStr.Substring(linkStr.LastIndexOf("/") + 1);
                }
                else
                {
                    // Any other path is kept as written.
                    addString = linkStr;
                }
            }
            else
            {
                // Removes the prefix: with appPath "/app/", "/app/images/a.jpg" becomes
                // "images/a.jpg", undoing addImgPath.
                string linkStr = m.Groups["imgsrc"].Value.Substring(appPath.Length);
                addString = linkStr;
            }
            resultStr = m.Groups["starttag"].Value + "src=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 拷贝图片文件
        /// </summary>
        /// <param name="currLink">原图片相对路径</param>
        private static void copyFiles(string currLink)
        {
            // Turns the URL path into a file path under serverRoot, e.g. "C:\web" and
            // "/UserFiles/Image/a.jpg" give "C:\web\UserFiles\Image\a.jpg".
            string oldPlace = serverRoot + currLink.Replace("/", "\\");
            string newPlace = serverRoot + copyPath.Replace("/", "\\") + currLink.Substring(currLink.LastIndexOf("/") + 1);
            //copy only files that lie inside the user files folder
            if (utilities.isInsideFolder(Path.GetFullPath(serverRoot + ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"].Replace("/", "\\")), oldPlace))
                File.Copy(oldPlace, newPlace, true);
        }

        /// <summary>
        /// 去除服务器绝对路径
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>不带有服务器绝对路径的Flash标签</returns>
        private static string removeFlashPath(Match m)
        {
            string addString = "";
            string resultStr = "";

            // Only strips the appPath prefix; swf params are never copied, unlike images, embeds
            // and links.
            int i = m.Groups["flashsrc"].Value.IndexOf(appPath);
            if (i != 0)
            {
                addString = m.Groups["flashsrc"].Value;
            }
            else
            {
                string linkStr = m.Groups["flashsrc"].Value.Substring(appPath.Length);
                addString = linkStr;
            }
            resultStr = m.Groups["starttag"].Value + "value=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }


        /// <summary>
        /// 去除服务器绝对路径
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>不带有服务器绝对路径的Embed标签</returns>
        private static string removeEmbedPath(Match m)
        {
            // Uploaded swf files are expected under UserFilesPath plus "Flash/" and are copied and
            // reduced to the file name, like images.
            string serverFilePath = ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + "Flash/";
            string addString = "";
            string resultStr = "";

            int i = m.Groups["embedsrc"].Value.IndexOf(appPath);
            if (i != 0)
            {
                string linkStr = m.Groups["embedsrc"].Value;
                if (linkStr.StartsWith(serverFilePath))
                {
                    copyFiles(linkStr);
                    addString = linkStr.Substring(linkStr.LastIndexOf("/") + 1);
                }
                else
                {
                    addString = linkStr;
                }
            }
            else
            {
                // With appPath "/app/", "/app/media/m.swf" becomes "media/m.swf".
                string linkStr = m.Groups["embedsrc"].Value.Substring(appPath.Length);
                addString = linkStr;
            }


            resultStr = m.Groups["starttag"].Value + "src=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 去除服务器绝对路径,并将文件移至统一文件夹,加到最附件显示内容相同
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>不带有服务器绝对路径的链接标签</returns>
        private static string removeLinkPath(Match m)
        {
            // Linked documents are expected under UserFilesPath plus "File/"; matching ones are
            // copied into copyPath like images.
            string serverFilePath = ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"] + "File/";
            string addString = "";
            string resultStr = "";

            int i = m.Groups["linksrc"].Value.IndexOf(appPath);
            if (i != 0)
            {
                string linkStr = m.Groups["linksrc"].Value;
                if (linkStr.StartsWith(serverFilePath))
                {
                    copyFiles(linkStr);
                    addString = linkStr.Substring(linkStr.LastIndexOf("/") + 1);
                }
                else
                {
                    addString = linkStr;
                }
            }
            else
            {
                // Removes the appPath prefix that addLinkPath added for viewing.
                string linkStr = m.Groups["linksrc"].Value.Substring(appPath.Length);
                addString = linkStr;
            }
            resultStr = m.Groups["start"].Value + "href=\"" + addString + "\"" + m.Groups["endtag"].Value;
            return resultStr;
        }

        /// <summary>
        /// 转换已经编辑过的含有Embed标签的object标签
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>符合Embed标签规范的东西</returns>
        private static string resumeEmbed(Match m)
        {
            string resultStr = "";
            string embedStr = "";

            // The whole object match is searched for an existing swf embed.
            string allStr = m.ToString();
            Match embedm = Regex.Match(allStr, EMBEDPATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            string objbody = m.Groups["objbody"].Value;

            // An embed is built from the params and object attributes only when none is found.
            if (!embedm.Success)
            {
                embedStr = composeEmbedTag(allStr, objbody);
            }

            // The object's start and params are kept as matched; the new embed, or nothing, goes
            // right before </object>.
            resultStr = m.Groups["objstart"].Value + m.Groups["objbody"].Value + embedStr + "</object>";
            return resultStr;
        }

        /// <summary>
        /// 在单独的embedtag上加上object标签
        /// </summary>
        /// <param name="m">正则匹配</param>
        /// <returns>加上object标签的Embed标签</returns>
        private static string composeObj(Match m)
        {
            // endpart holds the up to ten characters that followed the embed.
            string endStr = m.Groups["endpart"].Value;
            string pattern = @"\s*</object>\s*.*";
            // Regex.Match searches anywhere in endStr, so a </object> anywhere within those
            // characters counts as already wrapped.
            Match endm = Regex.Match(endStr, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // The match is returned unchanged, endpart included, so no text is lost.
            if (endm.Success)
                return m.Value;
            string resultStr = addObjTag(m.Groups["embedpart"].Value);
            // endpart was consumed by the match, so it is appended back after the new </object>.
            resultStr = resultStr + m.Groups["embedpart"].Value + "</object>" + endStr;
            return resultStr;
        }

        /// <summary>
        /// 转换已经编辑过的有object标签的Embed标签
        /// </summary>
        /// <param name="objStr">整个object标签,包含Embed模块</param>
        /// <param name="objbody">特定参数模块</param>
        /// <returns>符合Embed标签规范的Embed标签</returns>
        private static string composeEmbedTag(String objStr, string objbody)
        {
            // Matches params written name first, then value.
            string paramName = "<param[^>]*name\\s*=\\s*(?:\"|')?(?<name>[^\"']*)(?:\"|')?\\s*value\\s*=\\s*(?:\"|')?(?<value>[^\"']*)(?:\"|')?[^>]*>";
            // Matches params written value first, then name; each attribute order needs its own
            // pattern.
            string paramVal = "<param[^>]*value\\s*=\\s*(?:\"|')?(?<value>[^\"']*)(?:\"|')?\\s*name\\s*=\\s*(?:\"|')?(?<name>[^\"']*)(?:\"|')?[^>]*>";
            // This and the next two patterns read only the object's opening tag, since [^>]*
            // cannot pass its '>'.
            string objWidth = "<object[^>]*width\\s*=\\s*(?:\"|')?(?<width>[^\"']*)(?:\"|')?[^>]*>";
            string objHeight = "<object[^>]*height\\s*=\\s*(?:\"|')?(?<height>[^\"']*)(?:\"|')?[^>]*>";
            string objAlign = "<object[^>]*align\\s*=\\s*(?:\"|')?(?<align>[^\"']*)(?:\"|')?[^>]*>";
            string resultStr = "<embed";


            //本区域获取objbody中param配置
            MatchCollection nm = Regex.Matches(objbody, paramName, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (nm.Count > 0)
            {
                for (int i = 0; i < nm.Count; i++)
                {
                    string paramn = nm[i].Groups["name"].Value;
                    string paramv = nm[i].Groups["value"].Value;
                    // A param named exactly "movie" (case-sensitive) whose value contains swf
                    // becomes src: name="movie" value="a.swf" gives src="a.swf", while
                    // name="quality" value="high" gives quality="high".
                    if (paramn == "movie" && paramv.IndexOf("swf") >= 0)
                        resultStr = resultStr + " src=\"" + paramv + "\"";
                    else
                        resultStr = resultStr + " " + paramn + "=\"" + paramv + "\"";
                }
            }

            // Attributes from value-first params are appended after the name-first ones.
            MatchCollection vm = Regex.Matches(objbody, paramVal, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (vm.Count > 0)
            {
                for (int i = 0; i < vm.Count; i++)
                {
                    string paramn = vm[i].Groups["name"].Value;
                    string paramv = vm[i].Groups["value"].Value;
                    if (paramn == "movie" && paramv.IndexOf("swf") >= 0)
                        resultStr = resultStr + " src=\"" + paramv + "\"";
                    else
                        resultStr = resultStr + " " + paramn + "=\"" + paramv + "\"";
                }
            }



            // Example: an object with width="400" height="300" adds width="400" height="300" after
            // the param attributes.
            Match wm = Regex.Match(objStr, objWidth, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (wm.Success)
                resultStr = resultStr + " width=\"" + wm.Groups["width"].Value + "\"";

            Match hm = Regex.Match(objStr, objHeight, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (hm.Success)
                resultStr = resultStr + " height=\"" + hm.Groups["height"].Value + "\"";

            Match am = Regex.Match(objStr, objAlign, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (am.Success)
                resultStr = resultStr + " align=\"" + am.Groups["align"].Value + "\"";

            // Closes the tag with fixed pluginspage and type attributes and an explicit </embed>.
            resultStr = resultStr + " pluginspage=\"http://www.macromedia.com/go/getflashplayer\" type=\"application/x-shockwave-flash\"></embed>";
            return resultStr;
        }

        /// <summary>
        /// 在单独的Embed标签上加上object标签
        /// </summary>
        /// <param name="embedStr">独立的Embed标签</param>
        /// <returns>带有objec标签的Embed标签</returns>
        private static string addObjTag(string embedStr)
        {
            // Matches each key=value attribute, quoted or not.
            string paramStr = @"(?<key>\w*)\s*=\s*(?:""|')?(?<value>[^""']*)(?:""|')?";
            // Skips the six characters of "<embed" and takes the text up to the first '>', e.g.
            // src="a.swf" width="400" from <embed src="a.swf" width="400">.
            string objStr = embedStr.Substring(6, embedStr.IndexOf(">") - 6).Trim();
            MatchCollection m = Regex.Matches(objStr, paramStr, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // The object tag starts with a fixed codebase and classid; attributes found below are
            // appended to it.
            string resultStr = @"<object codebase=""http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,29,0"" classid=""clsid:D27CDB6E-AE6D-11cf-96B8-444553540000""";

            // Params are collected separately because they must follow the object tag's closing
            // '>'.
            System.Collections.ArrayList paramarray = new System.Collections.ArrayList();

            if (m.Count > 0)
            {
                for (int i = 0; i < m.Count; i++)
                {
                    string key = m[i].Groups["key"].Value;
                    string val = m[i].Groups["value"].Value;
                    string paramstr = "";

                    // Keys are compared in lower case but written with their original case.
                    switch (key.ToLower())
                    {
                        // Width, height and align move onto the object tag.
                        case "width": resultStr = resultStr + " " + key + "=\"" + val + "\""; break;
                        case "height": resultStr = resultStr + " " + key + "=\"" + val + "\""; break;
                        case "align": resultStr = resultStr + " " + key + "=\"" + val + "\""; break;
                        // src becomes the movie param.
                        case "src":
                            paramstr = "<param name=\"movie\" value=\"" + val + "\" />";
                            paramarray.Add(paramstr);
                            break;
                        // pluginspage and type are dropped here; the original embed, which
                        // composeObj appends unchanged, still carries them.
                        case "pluginspage": break;
                        case "type": break;
                        // Any other attribute, e.g. quality="high", becomes <param name="quality"
                        // value="high" />.
                        default:
                            paramstr = "<param name=\"" + key + "\" value=\"" + val + "\" />";
                            paramarray.Add(paramstr);
                            break;
                    }

                }
                // Example: <embed src="a.swf" width="400"> yields the object start with
                // width="400", then '>', then the movie param.
                resultStr = resultStr + ">";
                for (int i = 0; i < paramarray.Count; i++)
                    resultStr += paramarray[i].ToString();
            }
            return resultStr;
        }

        /// <summary>
        /// 以pth为appPath,返回其下test文件夹的路径
        /// </summary>
        public static string getNewText(string pth)
        {
            // Sets the calling thread's appPath, which changeTxt reads: "/app" gives "/app/test/".
            appPath = pth;
            return changeTxt();
        }

        /// <summary>
        /// 返回appPath下test文件夹的路径
        /// </summary>
        private static string changeTxt()
        {
            return appPath + @"/test/";
        }
    }
}
