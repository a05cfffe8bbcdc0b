/*
 * Talks to two HTTP endpoints with form-encoded POST requests and JSON replies. checkLicense posts
 * the email and the running file version to check.php on the license server and returns the parsed
 * reply, or a status/message dictionary on failure. getConfig posts the email with a Base64 init
 * code to get_data.php under dataUrl and returns the reply's data member, or built-in defaults
 * otherwise. Both can go through a proxy that uses the default Windows credentials.
 */
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

namespace Z_Notifier.Lib
{

    public static class ZConfig
    {
        /// <summary>
        /// Returns object because success yields whatever JavaScriptSerializer builds from the JSON
        /// (a Dictionary&lt;string, object&gt; for a JSON object), while failures yield an
        /// IDictionary&lt;string, string&gt;, so callers must handle both shapes.
        /// </summary>
        public static object checkLicense(string email, string proxyHost = "")
        {
            try
            {
                WebRequest req = WebRequest.Create(Properties.Settings.Default.licenseServer + "znotifier/check.php");
                // An empty proxyHost keeps the request's default proxy; the true argument makes
                // the given proxy bypass local addresses.
                if (proxyHost != "")
                {
                    var proxy = new WebProxy(proxyHost, true)
                    {
                        UseDefaultCredentials = true
                    };
                    req.Proxy = proxy;
                }
                req.Method = "POST";
                Assembly curAssembly = Assembly.GetExecutingAssembly();
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(curAssembly.Location);
                string version = versionInfo.FileVersion;
                string postData = "email=" + Uri.EscapeDataString(email ?? "") + "&current_version="+ version;
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = byteArray.Length;
                Stream dataStream = req.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = req.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                var serializer = new JavaScriptSerializer();
                object output = serializer.Deserialize<dynamic>(responseFromServer);
                reader.Close();
                dataStream.Close();
                response.Close();
                return output;
            }
            catch (WebException)
            {
                IDictionary<string, string> result = new Dictionary<string, string>();
                result["status"] = "waiting";
                result["message"] = "connectionError";
                return result;
            }
            catch (Exception)
            {
                IDictionary<string, string> result = new Dictionary<string, string>();
                result["status"] = "error";
                result["message"] = "unknownError";
                return result;
            }
        }

        public static object getConfig(string email, string dataUrl, string proxyHost = "")
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // These six defaults are what callers get whenever the reply does not have status
            // "success" or any step throws.
            IDictionary<string, string> output = new Dictionary<string, string>();
            output["check_update"] = "1";
            output["ssl"] = "1";
            output["host"] = "";
            output["port"] = "443";
            output["message_logo"] = "";
            output["alert_logo"] = "";
            try
            {
                WebRequest req = WebRequest.Create(dataUrl + "get_data.php");
                if (proxyHost != "")
                {
                    var proxy = new WebProxy(proxyHost, true)
                    {
                        UseDefaultCredentials = true
                    };
                    req.Proxy = proxy;
                }
                req.Method = "POST";
                // The init code is Base64 of the UTF-8 bytes of the fixed prefix followed by the
                // email; it is URL-escaped because Base64 can contain +, / and =, which form
                // decoding would otherwise alter.
                string init_code = Convert.ToBase64String(Encoding.UTF8.GetBytes("INIT_CODE_SALT_PLACEHOLDER" + email));
                string postData = "email=" + Uri.EscapeDataString(email ?? "") + "&init_code=" + Uri.EscapeDataString(init_code);
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = byteArray.Length;
                Stream dataStream = req.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse response = req.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
                var data = serializer.Deserialize<dynamic>(responseFromServer);
                // If the JSON lacks a "status" key or is not an object, this indexing throws, and
                // the catch turns that into the defaults.
                if (data["status"] == "success")
                {
                    // The data member is returned as deserialized, so its keys are whatever the
                    // server sends and need not match the defaults above.
                    return data["data"];
                }
                else
                {
                    return output;
                }
            }
            catch (Exception)
            {
                return output;
            }
        }
    }
}
