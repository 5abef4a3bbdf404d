/*
 * Static helpers for JSON over HTTP, built on HttpWebRequest and Json.NET. GET reads a JSON array
 * or a single object into a list. The POST overloads serialize a value to UTF-8 JSON and send it
 * through Enviar. PostFileUpload also goes through Enviar, sending raw bytes, and Enviar returns
 * the response body as a string.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Mobile.SIS.Droid.WebReference
{
  public  class HttpProcess
    {
        /// <summary>
        /// Private, so the class cannot be instantiated, and every member is static.
        /// </summary>
        private HttpProcess()
        {

        }

        public static List<T> GET<T>(string URL)
        {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(URL));
            request.ContentType = "application/json";
            request.Method = "GET";

            // GetResponse throws a WebException on error statuses and network failures. Nothing
            // here catches it, so callers receive it.
            using (WebResponse response = request.GetResponse())
            {
                using (Stream dataStream = response.GetResponseStream())
                {

                    string responseString = new StreamReader(dataStream).ReadToEnd();
                  
                    List<T> items = new List<T>();
                    try
                    {
                        // A JSON array deserializes directly, while a single object makes this
                        // throw and falls through to the catch. Example: [{...},{...}] gives 2
                        // items, and {...} gives a one-item list.
                        items = JsonConvert.DeserializeObject<List<T>>(responseString);

                    }
                    catch
                    {
                        var item = JsonConvert.DeserializeObject<T>(responseString);
                        items.Add(item);
                    }

                    return items;
                }
            }


        }

        public static string POST<T>(string URL, T param)
        {
            return Enviar(URL, "application/json", System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(param)));
        }

        public static TResult POST<TResult, TParam>(string URL, TParam param)
        {
            string responseString = POST<TParam>(URL, param);
            // An empty response body gives default(TResult), which is null for reference types,
            // instead of a parse error.
            return string.IsNullOrEmpty(responseString) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(responseString);
        }

        public static string PostFileUpload(string URL, byte[] archivo)
        {
            return Enviar(URL, "application/octet-stream", archivo);
        }

        private static string Enviar(string URL, string contentType, byte[] body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(URL));
            request.ContentType = contentType;
            request.Method = "POST";

            // Disposing the request stream finishes the body before GetResponse sends the request
            // and waits for the reply.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }

            using (WebResponse response = request.GetResponse())
            {
                using (Stream dataStream = response.GetResponseStream())
                {
                    return new StreamReader(dataStream).ReadToEnd();
                }
            }
        }
    } 
}
