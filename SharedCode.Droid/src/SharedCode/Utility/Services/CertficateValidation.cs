/*
 * Forces TLS 1.2 and installs a process-wide certificate callback; Init has to be called for
 * either to take effect. A Local environment accepts every certificate. Requests whose address
 * contains the backend API path also need the issuer organization and subject common name to be on
 * an allow-list. All other requests pass only when the platform reports no policy errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Core.Utility;
using Core.Utility.Properties;
namespace SharedCode.Utility.Services
{
    public static class CertficateValidation
    {
        /// <summary>
        /// Keys are issuer organization values with their surrounding quotes kept, because the
        /// split below leaves quoted values intact. Each key maps to the subject common names
        /// accepted for that issuer.
        /// </summary>
        public static Dictionary<string, IList<string>> AllowedCertificate = new Dictionary<string, IList<string>>
        {
            { "\"CloudFlare, Inc.\"", new List<string>{"app-vendor.example","app-portal.example"}},
            { "\"Cloudflare, Inc.\"", new List<string>{"app-vendor.example","app-portal.example"}},
            { "\"GoDaddy.com, Inc.\"", new List<string>{"cloud-prod.app-vendor.example"}}
        };

        public static void Init()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = ValidateCertificate;
        }
        
        private static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if(AppProperties.Instance().Environment == "Local")
            {
                return true;
            }
            
            if ((sender as HttpWebRequest).Address?.ToString()?.Contains("/backend/api/") is true)
            {
                var editSubject = String.Empty;
                var editIssuer = String.Empty;
                if (certificate != null && certificate.Issuer != null)
                {
                    // The pattern splits on commas outside double quotes, so a quoted value that
                    // contains a comma stays one part. Each part is then split at '=' into a key
                    // and a value, and the O entry is taken.
                    editIssuer = Regex.Split(certificate.Issuer, @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))")
                        .Select(part => part.Split('='))
                        .Where(part => part.Length == 2)
                        .ToDictionary(sp => sp[0]?.Trim(), sp => sp[1]?.Trim())["O"];
                }

                if (editIssuer != null && certificate.Subject != null)
                {
                    editSubject = Regex.Split(certificate.Subject, @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))")
                        .Select(part => part.Split('='))
                        .Where(part => part.Length == 2)
                        .ToDictionary(sp => sp[0]?.Trim(), sp => sp[1]?.Trim())["CN"];
                }

                // A backend request passes only with no policy errors and an issuer and subject
                // pair found on the list; every other case returns false.
                if (sslPolicyErrors == SslPolicyErrors.None && AllowedCertificate.Keys.Contains(editIssuer) && AllowedCertificate[editIssuer].Contains(editSubject))
                {
                    return true;
                }
                
                return false;
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        
        public static string GetPubKey(string certFile)
        {
            X509Certificate cert = X509Certificate.CreateFromCertFile(certFile);
            return cert.GetPublicKeyString();
        }
    }
}
