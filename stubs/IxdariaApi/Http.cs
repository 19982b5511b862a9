// Stand-in for the Ixdaria API: the request, response and route types of the HttpListener server.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxdariaApi
{
    public class ApiRequest
    {
        public string Method { get; }
        public string Path { get; }
        public NameValueCollection Query { get; }
        public NameValueCollection Headers { get; }
        public string Body { get; }
        public Match Route { get; set; }

        /// <summary>The user the credentials belong to (null on anonymous routes).</summary>
        public string User { get; set; }

        public ApiRequest(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            Path = request.Url.AbsolutePath;
            Query = request.QueryString;
            Headers = request.Headers;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                Body = reader.ReadToEnd();
            }
        }

        /// <summary>The route's regex group <paramref name="index"/>, unescaped.</summary>
        public string Param(int index) => Uri.UnescapeDataString(Route.Groups[index].Value);

        public JToken Json() => JToken.Parse(Body);

        /// <summary>The fields of a form-encoded body.</summary>
        public NameValueCollection Form() => HttpUtility.ParseQueryString(Body);
    }

    public class ApiResponse
    {
        public int Status { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }

        public static ApiResponse Json(int status, object body) =>
            new ApiResponse { Status = status, ContentType = "application/json; charset=utf-8", Body = JsonConvert.SerializeObject(body) };

        public static ApiResponse Html(int status, string html) =>
            new ApiResponse { Status = status, ContentType = "text/html; charset=utf-8", Body = html };

        public static ApiResponse Redirect(string location) =>
            new ApiResponse { Status = 302, ContentType = "text/html; charset=utf-8", Body = "", Location = location };

        /// <summary>{"message": text}, the error body the cerberus, copernic and recco clients read.</summary>
        public static ApiResponse Message(int status, string message) => Json(status, new { message });

        /// <summary>{"detail": text}, the error body the scenarios, addin and recco clients read.</summary>
        public static ApiResponse Problem(int status, string detail) => Json(status, new { detail });

        public void WriteTo(HttpListenerResponse response)
        {
            var bytes = Encoding.UTF8.GetBytes(Body);
            response.StatusCode = Status;
            response.ContentType = ContentType;
            if (Location != null)
            {
                response.RedirectLocation = Location;
            }

            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }

    public class Route
    {
        public string Method { get; set; }
        public Regex Pattern { get; set; }

        /// <summary>Served without the API key / bearer check (the sign-in endpoints).</summary>
        public bool Anonymous { get; set; }

        public Func<ApiRequest, ApiResponse> Handler { get; set; }
    }
}
