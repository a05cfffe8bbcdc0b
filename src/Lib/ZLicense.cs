/*
 * Checks a license by matching the email's domain against domain_name, posting the details and the
 * running assembly's file version as a form to the configured license server, and parsing the JSON
 * reply into a LicenseResponse. Network failures yield status waiting with networkError; any other
 * failure yields error with unknownError, so nothing is thrown to the caller.
 */
using Z_Notifier.Classes;
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Reflection;
using System.Diagnostics;

namespace Z_Notifier.Lib
{
    public static class ZLicense
    {
        public static LicenseResponse Check(string domain_name, string license_key, string email, string mail_host, string mail_port, string use_ssl, string proxyHost = "")
        {
            try
            {
                // The text after the first '@' must equal domain_name exactly, case included; for
                // a@b@c only b is compared, and an email with no '@' makes email_arr[1] throw,
                // ending in unknownError.
                string[] email_arr = email.Split('@');
                if (domain_name != email_arr[1])
                {
                    return new LicenseResponse("error", "invalidDomain");
                }

                WebRequest request = WebRequest.Create(Properties.Settings.Default.licenseServer + "app/license/check.php");

                // The empty default leaves the request's default proxy; otherwise the given host
                // is used, bypassed for local addresses, with the current user's credentials.
                if (proxyHost != "")
                {
                    WebProxy proxyObject = new WebProxy(proxyHost, true)
                    {
                        UseDefaultCredentials = true
                    };
                    request.Proxy = proxyObject;
                }

                request.Method = "POST";

                Assembly assembly = Assembly.GetExecutingAssembly();
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                string version = fvi.FileVersion;

                // Each value is URL-encoded so characters such as & or = inside it cannot split
                // the form fields.
                string postData = "domain_name=" + WebUtility.UrlEncode(domain_name) + "&license_key=" + WebUtility.UrlEncode(license_key) + "&current_version=" + WebUtility.UrlEncode(version) + "&email=" + WebUtility.UrlEncode(email) + "&mail_host=" + WebUtility.UrlEncode(mail_host) + "&mail_port=" + WebUtility.UrlEncode(mail_port) + "&use_ssl=" + WebUtility.UrlEncode(use_ssl);
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                // Error HTTP statuses and connection failures both surface here as WebException,
                // mapped below to networkError.
                WebResponse response = request.GetResponse();
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                Console.WriteLine(responseFromServer);
                JavaScriptSerializer jss = new JavaScriptSerializer();
                // The reply is read as one JSON object, so wrapping it in brackets makes a
                // one-element array; an empty reply gives an empty array and index 0 then throws,
                // ending in unknownError.
                LicenseResponse[] LicenseResponseArray = jss.Deserialize<LicenseResponse[]>("["+responseFromServer+"]");

                reader.Close();
                dataStream.Close();
                response.Close();

                return LicenseResponseArray[0];
            }
            catch (WebException e)
            {
                Console.WriteLine(e.Message);
                return new LicenseResponse("waiting", "networkError");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name);
                return new LicenseResponse("error", "unknownError");
            }
        }

    }
}
