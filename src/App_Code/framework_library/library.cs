/*
 * Low-level helpers for the business layer and pages. utils wraps session checks, folder and file
 * I/O, character stripping, random codes and reflection-based {field} codes. exception logs
 * failures as oExceptions rows, encryption produces reversible Base64 text for a fixed key, and
 * communication sends HTML mail. BuildFieldCodeList and MergeHTMData work as a pair: the first
 * builds a code table from an object's public fields, and the second replaces each code in a
 * template. SendAnEmail reports failure by logging through HandleException and returning false
 * instead of throwing.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using framework_business;

namespace framework_library
{
    public static class utils
    {
        /// <summary>
        /// One generator is shared across the process. Random is not thread-safe, so RandomString
        /// holds a lock on it for each build.
        /// </summary>
        static readonly Random random = new Random();

        public static bool verifySession(string key)
        {
            return HttpContext.Current.Session != null && HttpContext.Current.Session[key] != null;
        }

        public static void validateFolder(string path)
        {
            // CreateDirectory does nothing when the folder exists and creates any missing parents,
            // so callers may call it before every write.
            Directory.CreateDirectory(path);
        }

        /// <summary>Keeps letters, digits and spaces.</summary>
        public static string stripCharacters(string value)
        {
            // Other characters are removed, not replaced: "O'Neil, J." becomes "ONeil J".
            return Regex.Replace(value, @"[^A-Za-z0-9 ]", "");
        }

        /// <summary>
        /// Only capital letters A to Z are drawn, and lowerCase folds the result. Size 3 might give
        /// "QXA" or "qxa"; size 0 gives an empty string.
        /// </summary>
        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder sb = new StringBuilder();
            lock (random)
                for (int i = 0; i < size; i++)
                    sb.Append((char)('A' + random.Next(26)));
            return lowerCase ? sb.ToString().ToLower() : sb.ToString();
        }

        public static void ConvertStringtoHTMLFile(string content, string path)
        {
            File.WriteAllText(path, content);
        }

        public static string ConvertHTMLFiletoString(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>"{member}" codes with the object's values, HTML-encoded when asked.</summary>
        public static Hashtable BuildFieldCodeList(object obj, bool htmlEncode)
        {
            Hashtable codes = new Hashtable();
            // Only public fields are read, not properties. A null field value becomes an empty
            // string, since Convert.ToString on null returns string.Empty.
            foreach (FieldInfo f in obj.GetType().GetFields())
            {
                string value = Convert.ToString(f.GetValue(obj));
                // With encoding on, a value such as "A&B" enters an HTML template as "A&amp;B";
                // pass false where the target is plain text.
                codes["{" + f.Name + "}"] = htmlEncode ? HttpUtility.HtmlEncode(value) : value;
            }
            return codes;
        }

        public static void MergeHTMData(ref string content, Hashtable codes)
        {
            // Replacements run in Hashtable order, which is unspecified, so a value that itself
            // contains another code may or may not be expanded.
            foreach (DictionaryEntry code in codes)
                content = content.Replace((string)code.Key, (string)code.Value);
        }
    }

    public static class exception
    {
        public static void HandleException(string module, string method, Exception ex, object user, bool log)
        {
            // Response.Redirect(url) and Response.End() end the page with a ThreadAbortException: no fault, so it goes on
            // unlogged, before the caller's Response.Redirect("/error", false) can replace the redirect already made.
            if (ex is ThreadAbortException)
                ExceptionDispatchInfo.Capture(ex).Throw();
            // With log false, any exception other than a thread abort is dropped here, and the
            // caller decides how to answer.
            if (!log)
                return;
            oExceptions e = new oExceptions();
            e.module = module;
            e.method = method;
            e.Exception = ex.ToString();
            // The user is taken as object so callers can pass Session["user"] directly; anything
            // that is not an oUser, null included, leaves userId at its default.
            if (user is oUser)
                e.userId = ((oUser)user).recId;
            // The row's module and method are what is later searched, for example module "Canvas:"
            // with method "SaveAudio".
            xData.SaveTyped("recId", typeof(oExceptions), e);
        }
    }

    /// <summary>Symmetric and deterministic for a key (AES, key and IV from the key's hashes), Base64 text.</summary>
    public class encryption
    {
        /// <summary>
        /// SHA-256 gives the 32-byte key for AES-256 and MD5 gives the 16-byte IV. Both depend only
        /// on the key string, so the same input always encrypts to the same text.
        /// </summary>
        readonly byte[] key, iv;

        public encryption(string key)
        {
            this.key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
            iv = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
        }

        public string encryptValue(string value)
        {
            using (Aes aes = Aes.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(value);
                // Aes.Create defaults to CBC with PKCS7 padding. A 5-byte value therefore pads to
                // one 16-byte block, which is 24 Base64 characters.
                return Convert.ToBase64String(aes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string decryptData(string value)
        {
            using (Aes aes = Aes.Create())
            {
                // Input that is not Base64 throws FormatException here, before any decryption.
                byte[] data = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(aes.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>URL-decodes and reads spaces back as the Base64 "+".</summary>
        public string DecodeUrlString(string value)
        {
            // UrlDecode reads "+" as a space, so a token placed unencoded in a query string loses
            // its pluses; putting them back restores Base64 that decryptData accepts.
            return HttpUtility.UrlDecode(value).Replace(" ", "+");
        }
    }

    public static class communication
    {
        /// <summary>Sends through System.Net.Mail, into the configured pickup folder when there is one; false (logged) when it cannot go.</summary>
        public static bool SendAnEmail(oEmail email, string senderName)
        {
            try
            {
                // A malformed from or to address makes MailAddress throw FormatException; the
                // catch below logs it and returns false.
                using (MailMessage message = new MailMessage(new MailAddress(email.fromAddress, senderName), new MailAddress(email.toAddress)))
                {
                    message.Subject = email.Subject;
                    message.Body = email.Body;
                    message.IsBodyHtml = true;
                    if (!string.IsNullOrEmpty(email.bccAddress))
                        message.Bcc.Add(email.bccAddress);

                    using (SmtpClient client = new SmtpClient())
                    {
                        // The mail settings are read from configuration so that a "~" pickup path
                        // can be mapped to a physical folder, which SmtpClient needs.
                        SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                        string pickup = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                        if (smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory && !string.IsNullOrEmpty(pickup))
                        {
                            client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                            // A path such as "~/mail" becomes the site's own mail folder, and any
                            // other path is used as given. The folder is then created so the first
                            // send does not fail on it.
                            client.PickupDirectoryLocation = pickup.StartsWith("~") ? HostingEnvironment.MapPath(pickup) : pickup;
                            utils.validateFolder(client.PickupDirectoryLocation);
                        }
                        client.Send(message);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Session is null in a request without session state, so the user is read only
                // when a session exists.
                exception.HandleException("communication:", "SendAnEmail", ex, HttpContext.Current.Session == null ? null : HttpContext.Current.Session["user"], true);
                return false;
            }
        }
    }
}
