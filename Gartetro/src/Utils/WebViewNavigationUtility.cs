/*
 * Classifies URLs for the web view. It checks whether a host belongs to the product's base
 * domains, its login hosts, its media hosts or a fixed list of identity-provider hosts, and
 * whether a page is the home or login page. These checks feed BackNavigationAllowed, which blocks
 * going back from home or login pages. They also feed GetNavigationType, which decides whether a
 * requested URL stays in the web view or opens externally. String overloads parse the URL with
 * HttpUtility.GetUri, and most checks return false for a null Uri. Most checks also catch
 * exceptions, report them to App Center and return false.
 */
using Microsoft.AppCenter.Crashes;
using Gartetro.Models;
using System;
using System.Linq;

namespace Gartetro.Utils
{
    public static class WebViewNavigationUtility
    {
        /// <summary>
        /// Base domains compared against a host's last two labels; the login hosts are these names
        /// with a "login." prefix.
        /// </summary>
        static readonly string[] _gartetroDomains = new string[] { "gartetrodev.example", "gartetrotest.example", "gartetroapp.example" };
        static readonly string[] _mediaDomains = new string[] { "blob.core.windows.net", "media.gartetroapp.example", "media.gartetrotest.example", "media.gartetrodev.example" };
        static readonly string[] _allowedExternalDomains = new string[]
        {
            "login.onmicrosoft.com",
            "login.microsoftonline.com",
            "passwordreset.microsoftonline.com",
            "sts.customer-a.example",
            "sts.customer-b.example",
            "sso.customer-c.example",
            "adfs.customer-d.example",
            "sts.customer-c.example",
            "adfs.customer-e.example",
            "sso.customer-f.example",
        };
        /// <summary>
        /// Host prefixes treated as the app itself, but only in development builds. They are
        /// matched with StartsWith, so any host beginning with the first prefix counts.
        /// </summary>
        static readonly string[] _localIps = new string[] { "192.168.", "127.0.0.1" };
        public static readonly string[] AllowedSchemes = new[] { "http", "https", "ftp", "ftps" };
        /// <summary>
        /// Query marker that forces a link to open outside the web view.
        /// </summary>
        const string ExternalLinkAttribute = "external=true";

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true in two cases. The first is an
        /// app-host URL whose fragment contains "#/login". The second is any URL on a login host,
        /// whatever its fragment.
        /// </summary>
        public static bool IsLoginPage(Uri uri)
        {
            var fragment = uri.Fragment.ToLower();
            return fragment.Contains("#/login") && IsGartetroAppDomain(uri) || IsGartetroLoginDomain(uri);
        }
        public static bool IsLogoutPage(string url)
        {
            var uri = HttpUtility.GetUri(url);
            if (uri != null) return IsLogoutPage(uri);
            return false;
        }
        public static bool IsLogoutPage(Uri uri)
        {
            return IsGartetroLoginDomain(uri) && uri.AbsolutePath.StartsWith("/account/logout");
        }
        // "Home/Start (WebClient)", "#/" and "#/?..."
        public static bool IsHomePage(Uri uri)
        {
            // Two cases count as home. The first is an app-host path ending in "/startpage" whose
            // fragment is empty or ends with "#/". The second is any app-host URL whose fragment
            // ends with "#/" or contains "#/?". For example, ".../#/?tab=1" is home, but
            // ".../#/orders" is not.
            var isGartetroAppDomain = IsGartetroAppDomain(uri);
            var absolutePath = uri.AbsolutePath.ToLower();
            var fragment = uri.Fragment.ToLower();
            bool nonWebClientHomePage = isGartetroAppDomain &&
                                        absolutePath.EndsWith("/startpage") &&
                                        (string.IsNullOrWhiteSpace(fragment) || fragment.EndsWith("#/"));
            bool webclientUrlWithSpaAndNoQueryParam = isGartetroAppDomain &&
                                                     (fragment.EndsWith("#/") || fragment.Contains("#/?"));
            return nonWebClientHomePage || webclientUrlWithSpaAndNoQueryParam;
        }

        /// <summary>
        /// Requires an exact host match against "login." plus one of the base domains; a null Uri
        /// gives false.
        /// </summary>
        public static bool IsGartetroLoginDomain(Uri uri)
        {
            if (uri != null)
            {
                try
                {
                    foreach (var domain in _gartetroDomains)
                    {
                        if (uri.Host == $"login.{domain}")
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return false;
        }

        public static bool IsGartetroDomain(string url)
        {
            return IsGartetroDomain(HttpUtility.GetUri(url));
        }
        public static bool IsGartetroDomain(Uri uri)
        {
            if (uri != null)
            {
                try
                {
                    // Compares only the last two labels and requires at least three labels. For
                    // example, "login.gartetroapp.example" splits into three parts and matches,
                    // while the bare "gartetroapp.example" has two and returns false.
                    var parts = uri.Host.Split('.');
                    string domainCompare = string.Empty;
                    if (parts.Length > 2)
                    {
                        domainCompare = $"{parts[^2]}.{parts.Last()}";
                        foreach (var domain in _gartetroDomains)
                        {
                            if (domainCompare == domain)
                                return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return false;
        }

        public static bool IsGartetroAppDomain(string url)
        {
            return IsGartetroAppDomain(HttpUtility.GetUri(url));
        }
        public static bool IsGartetroAppDomain(Uri uri)
        {
            if (uri != null)
            {
                try
                {
                    // In development apps, any host starting with a local prefix is accepted
                    // before the other checks run.
                    if (GartetroApplication.Current.ConfigurationInfo.IsDevelopmentApp)
                    {
                        foreach (var appUrl in _localIps)
                        {
                            if (uri.Host.StartsWith(appUrl))
                                return true;
                        }
                    }
                    // In a shared app, the default host never counts as the app, even when it
                    // would match the configured host below.
                    if (GartetroApplication.Current.ConfigurationInfo.IsSharedApp)
                    {
                        var defaultAppUrlHost = GartetroApplication.Current.ConfigurationInfo.DefaultUri.Host;
                        if (defaultAppUrlHost == uri.Host)
                            return false;
                    }

                    // A product-domain host counts as the app only when it equals the configured
                    // app host exactly. A different subdomain of the same base domain therefore
                    // returns false.
                    var gartetroDomain = IsGartetroDomain(uri);
                    if (gartetroDomain)
                    {
                        var confAppUrlHost = GartetroApplication.Current.ConfigurationInfo.Uri.Host;
                        return confAppUrlHost == uri.Host;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return false;
        }

        public static bool IsHttpsRequest(string url, bool allowNonSecure)
        {
            return IsHttpsRequest(HttpUtility.GetUri(url), allowNonSecure);
        }
        /// <summary>
        /// https always passes, and plain http passes only when allowNonSecure is set. Every other
        /// scheme, or a null Uri, fails.
        /// </summary>
        public static bool IsHttpsRequest(Uri uri, bool allowNonSecure)
        {
            if (uri == null)
                return false;
            if (uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (allowNonSecure && uri.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        public static bool IsAllowedExternalDomain(string url)
        {
            return IsAllowedExternalDomain(HttpUtility.GetUri(url));
        }
        public static bool IsAllowedExternalDomain(Uri uri)
        {
            if (uri != null)
            {
                try
                {
                    foreach (var domain in _allowedExternalDomains)
                    {
                        if (IsDomainOrSubdomain(uri.Host, domain))
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the domain itself or any subdomain. The leading dot is required, so
        /// "a.b.example" matches "b.example" but "ab.example" does not.
        /// </summary>
        static bool IsDomainOrSubdomain(string host, string domain)
        {
            return host == domain || host.EndsWith("." + domain);
        }

        /// <summary>
        /// Unlike the single-argument Uri overload, this string overload always applies the
        /// endpoint-type check.
        /// </summary>
        public static bool IsGartetroMediaDomain(string url, string endpointType)
        {
            return IsGartetroMediaDomain(HttpUtility.GetUri(url), endpointType);
        }
        public static bool IsGartetroMediaDomain(Uri uri)
        {
            if (uri != null)
            {
                try
                {
                    foreach (var domain in _mediaDomains)
                    {
                        if (IsDomainOrSubdomain(uri.Host, domain))
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return false;
        }
        /// <summary>
        /// Only the "download" endpoint type, in any case, is recognised, and it requires a path
        /// under "/download/". Other types, blank types and non-media hosts all return false.
        /// </summary>
        public static bool IsGartetroMediaDomain(Uri uri, string endpointType)
        {
            if (!IsGartetroMediaDomain(uri) || string.IsNullOrWhiteSpace(endpointType))
                return false;

            switch (endpointType.ToLower())
            {
                case "download":
                    return uri.AbsolutePath.StartsWith("/download/", StringComparison.InvariantCultureIgnoreCase);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares host and lower-cased path plus query; scheme, port and fragment are ignored.
        /// Null on either side gives false.
        /// </summary>
        public static bool IsUriEqual(Uri a, Uri b)
        {
            if (a != null && b != null)
            {
                return a.Host == b.Host && a.PathAndQuery.ToLower() == b.PathAndQuery.ToLower();
            }
            return false;
        }

        /// <summary>
        /// Any host difference counts, including two subdomains of the same base domain. Null on
        /// either side gives false.
        /// </summary>
        public static bool IsNavigationDomainChange(Uri previousUri, Uri targetUri)
        {
            if (previousUri != null && targetUri != null)
            {
                try
                {
                    return previousUri.Host != targetUri.Host;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// True only when moving from a non-app host onto the app host; null on either side gives
        /// false.
        /// </summary>
        public static bool IsNavigationToApp(Uri previousUri, Uri targetUri)
        {
            if (previousUri != null && targetUri != null)
            {
                return (!IsGartetroAppDomain(previousUri) && IsGartetroAppDomain(targetUri));
            }
            return false;
        }
        public static bool IsNavigationAwayFromApp(Uri previousUri, Uri targetUri)
        {
            if (previousUri != null && targetUri != null)
            {
                return (IsGartetroAppDomain(previousUri) && !IsGartetroAppDomain(targetUri));
            }
            return false;
        }
        /// <summary>
        /// targetUri is dereferenced directly, so callers must pass a non-null value. Returns true
        /// for the app host with an empty path or "/".
        /// </summary>
        public static bool IsAppRootNavigation(Uri targetUri)
        {
            var absolutepath = targetUri.AbsolutePath;
            return IsGartetroAppDomain(targetUri) && ((absolutepath == "" || absolutepath == "/"));
        }
        /// <summary>
        /// Going back is allowed only when the web view can go back and the current page is neither
        /// the home page nor a login page. A current URL that fails to parse leaves both flags
        /// false, so canGoBack alone decides. When the previous page was a login page on a
        /// different host, the current page is treated as a login page too.
        /// </summary>
        public static bool BackNavigationAllowed(bool canGoBack, string currentUrl, string previousUrl)
        {
            //Initialize variables
            var isHomepage = false;
            var isLoginPage = false;

            //Check for previous Web page
            if (canGoBack)
            {
                //Check if the current url is either home page or login page
                var currentUri = HttpUtility.GetUri(currentUrl);

                if (currentUri != null)
                {
                    isHomepage = IsHomePage(currentUri);
                    if (!isHomepage)
                    {
                        isLoginPage = IsLoginPage(currentUri);
                        if (!isLoginPage)
                        {
                            //Check the uri and previous uri host
                            var previousUri = HttpUtility.GetUri(previousUrl);
                            if (previousUri != null && previousUri.Host != currentUri.Host)
                            {
                                //when the previous uri host is not the same as the current nri host 
                                //and previous uri was pointing to a login page then we switched from 
                                //tanent and we should not go back if the current page is also a login page
                                //with no forms to fullfill
                                if (!isLoginPage && IsLoginPage(previousUri))
                                {
                                    isLoginPage = true;
                                }
                            }
                        }

                    }
                }
            }

            //Check to see if previous browsing history can be moved to (isn't login or actual home page, and not an external link / idp redirect)
            return canGoBack && isHomepage == false && isLoginPage == false;
        }
        /// <summary>
        /// Checks run in order and the first match wins. An unparsable URL, a scheme outside
        /// AllowedSchemes, or the external marker in the query opens externally. An explicit
        /// non-user action, a blank parentDomain, the same host as the current page, or a host
        /// under parentDomain, a product domain or an allowed identity provider stays in the web
        /// view. Everything else is External, for example a user tap on an unrelated https host
        /// when parentDomain is set.
        /// </summary>
        public static WebViewNavigationType GetNavigationType(string requestUrl, string currentUrl, bool? isUserAction, string parentDomain)
        {
            // parse url and get link

            var requestUri = HttpUtility.GetUri(requestUrl);
            if (requestUri == null)
            {
                return WebViewNavigationType.External;
            }

            if (!AllowedSchemes.Contains(requestUri.Scheme))
            {
                return WebViewNavigationType.External;
            }


            var queryString = requestUri.Query;
            // Contains is a substring test, so the marker counts anywhere in the query, even
            // inside a longer parameter.
            var isExplicitlyExternal = string.IsNullOrWhiteSpace(queryString) ? false : queryString.Contains(ExternalLinkAttribute);
            if (isExplicitlyExternal)
            {
                return WebViewNavigationType.External;
            }

            // non user actions should be able to navigate away regardless
            if (isUserAction.HasValue && !isUserAction.Value)
            {
                return WebViewNavigationType.Stay;
            }

            if (string.IsNullOrWhiteSpace(parentDomain))
            {
                return WebViewNavigationType.Stay;
            }

            var currentRequestUri = HttpUtility.GetUri(currentUrl);

            // same host: SPA navigation
            if (currentRequestUri?.Host == requestUri.Host)
            {
                return WebViewNavigationType.Stay;
            }

            // to gartetro subdomains or allowed external urls (idp logins)
            var isAllowed = (requestUri.Host == null || IsDomainOrSubdomain(requestUri.Host, parentDomain) || IsGartetroDomain(requestUri)) || IsAllowedExternalDomain(requestUri);
            if (isAllowed)
            {
                return WebViewNavigationType.Stay;
            }

            // otherwise: to any other https site
            return WebViewNavigationType.External;
        }
    }
}
