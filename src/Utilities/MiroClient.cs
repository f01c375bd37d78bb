using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace MiroConnect.Utilities
{
    /// <summary>
    /// Sends requests to the Miro REST API v2 with the token as a bearer token, and returns the
    /// response body as text. A status other than success throws, with the status code and the
    /// response body in the message, which the components show.
    /// </summary>
    public static class MiroClient
    {
        // One client for every request, as HttpClient is meant to be shared.
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// MIRO_API_URL, when set, replaces the base URL, so that a local service can stand in.
        /// </summary>
        private static string BaseUrl =>
            Environment.GetEnvironmentVariable("MIRO_API_URL") ?? "https://api.miro.com/v2";

        public static string Get(string token, string path) => Send(token, HttpMethod.Get, path, null);

        /// <summary>
        /// A null json sends the request with no body.
        /// </summary>
        public static string Post(string token, string path, string json) =>
            Send(token, HttpMethod.Post, path,
                json == null ? null : new StringContent(json, Encoding.UTF8, "application/json"));

        public static string Delete(string token, string path) => Send(token, HttpMethod.Delete, path, null);

        /// <summary>
        /// Sends the file as the multipart part "resource", and metaJson, when not null, as the
        /// part "data".
        /// </summary>
        public static string PostImageUpload(string token, string path, byte[] fileBytes, string mimeType,
            string metaJson)
        {
            var form = new MultipartFormDataContent();
            var file = new ByteArrayContent(fileBytes);
            file.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            form.Add(file, "resource", "image");
            if (metaJson != null)
                form.Add(new StringContent(metaJson, Encoding.UTF8, "application/json"), "data");

            return Send(token, HttpMethod.Post, path, form);
        }

        private static string Send(string token, HttpMethod method, string path, HttpContent content)
        {
            using (var request = new HttpRequestMessage(method, BaseUrl + path) { Content = content })
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using (var response = Http.SendAsync(request).GetAwaiter().GetResult())
                {
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException(
                            $"Miro API returned {(int)response.StatusCode} {response.ReasonPhrase}: {body}");
                    return body;
                }
            }
        }
    }
}
