using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Mobile.SIS.Droid.WebReference
{
  public  class HttpProcess
    {
        private HttpProcess()
        {

        }

        public static List<T> GET<T>(string URL)
        {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(URL));
            request.ContentType = "application/json";
            request.Method = "GET";

            using (WebResponse response = request.GetResponse())
            {
                using (Stream dataStream = response.GetResponseStream())
                {

                    string responseString = new StreamReader(dataStream).ReadToEnd();
                  
                    List<T> items = new List<T>();
                    try
                    {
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


    } 
}
